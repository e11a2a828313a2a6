/*
 * Restores a ship's shield on server command. The constructor fills the ship and device ids by
 * attribute. For a ship still known to the manager, Execute records a shield weapon use and
 * refills the shield. It then raises the shared shell created event with the Shield type and shows
 * the usage message.
 */
using AstroLords.Battle;
using Battle;
using Battle.BattleEvents;
using Battle.Weapons;
using Astrolords.Datatypes;

namespace Battle.BattleEvents
{
    public class EventShieldReload : BattleEvent
    {
        [CommandDeserializable("shipId")]
        private readonly int _shipId;
        [CommandDeserializable("deviceId")] protected readonly int _deviceId;


        public EventShieldReload(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
        }

        public override void Execute()
        {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, true);

            if (ship == null)
            {
                return;
            }


            ship.OnWeaponUsed(EntityType.Shield);
            ship.RestoreShield();
            EventShellCreate.OnShieldRestored();
            BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded(ship.UserNameOfShip, EntityType.Shield);
        }

        public override void ImmediateExecute()
        {
        }
    }
}
