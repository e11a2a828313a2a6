/*
 * Removes a deployed construction. The constructor fills the id from the "constructionId" key by
 * attribute, and Execute hands it to the battle's construction manager to destroy.
 */
using Astrolords.Datatypes;
using AstroLords.Battle;
using global::Battle;
using Battle.BattleEvents;

namespace Battle.BattleEvents
{
    public class EventConstructionDestroyed : BattleEvent
    {
        [CommandDeserializable("constructionId")]
        private int _constructionId;

        public EventConstructionDestroyed(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
        }

        public override void Execute()
        {
            BattleInstance.Instance.constructionManager.DestroyConstruction(_constructionId);
        }
    }
}
