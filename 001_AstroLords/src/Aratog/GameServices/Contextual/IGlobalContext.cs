namespace Aratog.GameServices.Contextual
{
    /// <summary>
    /// The services of a running application.
    /// </summary>
    public interface IGlobalContext
    {
        void Init();

        void Unload();
    }
}
