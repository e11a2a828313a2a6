/*
 * A ship picked up the surprise of a surprise asteroid: {"shipId": n, "surpriseType": EntityType,
 * "quantity": n}. Execute shows what was found over the ship; shells found are added to the
 * ship's loaded weapon of that type. It raises OnSurprizePicked.
 */
using System;
using Astrolords.Datatypes;
using Battle.Weapons;

namespace Battle.BattleEvents
{
    public class EventTakeSurprize : BattleEvent
    {
        [CommandDeserializable("shipId")]
        private int _shipId;
        [CommandDeserializable("quantity")]
        private int _quantity;
        private readonly EntityType _surpriseType;

        public EventTakeSurprize(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
            _surpriseType = (EntityType)data.GetInt("surpriseType", (int)EntityType.None);
        }

        public static event Action OnSurprizePicked;

        public override void Execute()
        {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId, false);
            if (ship == null)
            {
                return;
            }

            Weapon weapon = ship.WeaponManager.GetWeapon(_surpriseType);
            if (weapon != null && weapon.Ammo >= 0 && _quantity > 0)
            {
                weapon.Ammo += _quantity;
            }

            if (_surpriseType != EntityType.None && BattleGUIView.Instance != null)
            {
                SurpriseNotificationView.Create(_surpriseType, _quantity, ship.transform.position);
            }

            if (OnSurprizePicked != null)
            {
                OnSurprizePicked();
            }
        }
    }
}
