/*
 * An object held by a model that reports its own changes through the owner: getParent is the
 * owner, getPropertyName the owner's property that holds it. Binding.setParentReference sets both.
 */
public interface IChangedParentBindable
{
    object getParent();

    string getPropertyName();
}
