/*
 * Carries an asteroid's server description and, when executed, hands it to the scene's asteroid
 * manager with the command's creation server time.
 */
using Astrolords.Datatypes;
using Battle;
using Battle.BattleEvents;

namespace Battle.BattleEvents
{
    public class EventAsteroidCreate : BattleEvent
    {
        private readonly CommandData _asterdoidData;

        public EventAsteroidCreate(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            // The nested data stays unparsed here; the asteroid manager reads it.
            _asterdoidData = data.GetCommandData("asteroid");
        }
        public override void Execute()
        {
            BattleClient.Instance.asteroidManager.AddAsteroid(_asterdoidData, CreationServerTime);
        }
    }
}
