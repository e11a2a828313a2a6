/*
 * Holds one player's end-of-battle figures, filled from the command keys named by the
 * CommandDeserializable attributes, with a ToString that prints all six fields.
 */
using Assets.Scripts.Utilities;

namespace Battle
{
    public class GameOverPlayer
    {
        [CommandDeserializable("playerId")]
        public int id;
        [CommandDeserializable("frags")]
        public int frags;
        [CommandDeserializable("credits")]
        public int credits;
        [CommandDeserializable("microchips")]
        public int microchips;
        /// <summary>
        /// Unlike the other fields, tks has no CommandDeserializable key.
        /// </summary>
        public int tks;
        [CommandDeserializable("isWinner")]
        public bool isWinner;

        public override string ToString()
        {
            return "[" + GetType() + "]" +
                   "{id=" + id +
                   "; frags=" + frags +
                   "; isWinner=" + isWinner +
                   "; tks=" + tks +
                   "; microchips=" + microchips +
                   "; credits=" + credits +
                   "}";
        }
    }
}
