/*
 * A class that Binding.init may make through its binding subclass.
 */
public interface IBindable
{
}
