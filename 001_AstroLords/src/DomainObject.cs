/*
 * Base of domain objects that a model may hold. A plain instance has no owner; the binding
 * subclasses override getParent and getPropertyName to report changes through their owner.
 */
public class DomainObject
{
    public virtual object getParent()
    {
        return null;
    }

    public virtual string getPropertyName()
    {
        return null;
    }
}
