/*
 * A model that a screen registers with DataBindingController for its observers.
 */
public interface IModelBindable
{
}
