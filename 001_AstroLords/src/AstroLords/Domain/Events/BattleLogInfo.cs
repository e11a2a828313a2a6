using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    /// <summary>
    /// The fight log of an espionage against the player, kept as the server sent it.
    /// </summary>
    public class BattleLogInfo
    {
        public readonly CommandData data;

        public BattleLogInfo(CommandData data)
        {
            this.data = data;
        }
    }
}
