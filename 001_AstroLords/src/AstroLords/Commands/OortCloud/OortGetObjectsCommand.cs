/*
 * Parameterless request for the objects in the cloud map, relying wholly on TimeoutCommand.
 */
namespace AstroLords.Commands.OortCloud
{
    public class OortGetObjectsCommand : TimeoutCommand
    {
        public OortGetObjectsCommand()
            : base((int)Astrolords.Datatypes.ServerCommand.OortGetObjects)
        {
        }
    }
}
