/*
 * Something that lets go of what it holds when its owner is done with it: models, views and
 * behaviours of the scene controllers.
 */
public interface IDealloc
{
    void Dealloc();
}
