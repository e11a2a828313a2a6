/*
 * Removes one asteroid from the scene. The id is filled from the command's "asteroidId" key by
 * attribute, and Execute asks the asteroid manager to destroy that asteroid.
 */
using Astrolords.Datatypes;
using Battle;
using Battle.BattleEvents;

namespace Battle.BattleEvents
{
    public class EventAsteroidExplode : BattleEvent
    {
        [CommandDeserializable("asteroidId")]
        private int _asteroidId;

        public EventAsteroidExplode(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
        }
        public override void Execute()
        {
            BattleClient.Instance.asteroidManager.DestroyAsteroid(_asteroidId);
        }
    }
}
