using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// The fighting between the player and another one: attacks both ways, wins, defeats, loot
    /// won and lost, and spies on both sides.
    /// </summary>
    public class DiplomacyStatistics
    {
        public readonly int myAttackCount;
        public readonly int enemyAttackCount;
        public readonly int wins;
        public readonly int defeats;
        public readonly long loot;
        public readonly long lostedLoot;
        public readonly int enemySpies;
        public readonly int enemySpiesLost;
        public readonly int mySpiesLost;

        public DiplomacyStatistics(CommandData data)
        {
            myAttackCount = data.GetInt("myAttackCount", 0);
            enemyAttackCount = data.GetInt("enemyAttackCount", 0);
            wins = data.GetInt("wins", 0);
            defeats = data.GetInt("defeats", 0);
            loot = data.GetLong("loot", 0);
            lostedLoot = data.GetLong("lostedLoot", 0);
            enemySpies = data.GetInt("enemySpies", 0);
            enemySpiesLost = data.GetInt("enemySpiesLost", 0);
            mySpiesLost = data.GetInt("mySpiesLost", 0);
        }
    }
}
