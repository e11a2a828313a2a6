/*
 * The record of a battle attached to an event (an espionage fight): {"battleConfig": JSON,
 * "battleData": packed data, "commands": [packed commands]}, the parts a replay is played from.
 */
using System.Collections;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class BattleLogInfo
    {
        public readonly string battleConfig;
        public readonly string battleData;
        public readonly ArrayList commands;

        public BattleLogInfo(CommandData data)
        {
            if (data == null)
            {
                commands = new ArrayList();
                return;
            }
            battleConfig = data.GetString("battleConfig", null);
            battleData = data.GetString("battleData", null);
            commands = data.GetArray("commands", new ArrayList());
        }
    }
}
