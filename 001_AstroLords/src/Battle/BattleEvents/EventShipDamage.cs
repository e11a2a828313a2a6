/*
 * Applies the server's hit points and shield to a ship after a hit, and handles its destruction.
 * The command carries the values left after the hit, so Execute first subtracts them from the
 * ship's current values to get the damage shown in the floating notification. A destroying hit
 * removes the ship, may end the game for the player, credits a frag to the damager and shows a
 * kill message. A surviving hit may show a weapon usage message and raises an HP or shield damage
 * event. Equals compares damager, ship, both values and epicenter.
 */
using System;
using Battle;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.BattleEvents
{
    public class EventShipDamage : BattleEvent
    {
        [CommandDeserializable("shipId")]
        private int _shipId;
        [CommandDeserializable("hp")]
        private int _hp;
        [CommandDeserializable("shield")]
        private int _shield;
        [CommandDeserializable("destroy")]
        private bool _destroy;
        private int _initiatorShipId;
        private EntityType _shellType;
        private bool _canBeRespawned;
        [CommandDeserializable("epicenter")]
        private Vector2 _center = Vector2.zero;
        /// <summary>
        /// -1 means the kill had no damager ship; Execute then credits asteroids in the kill
        /// message.
        /// </summary>
        private int _damagerId = -1;

        public EventShipDamage(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
            if (data.ContainsKey("damagerId"))
            {
                _damagerId = data.GetInt("damagerId");
            }
            if (data.ContainsKey("canBeRespawned"))
            {
                _canBeRespawned = data.GetBool("canBeRespawned");
            }
            // Initiator and shell type are read only as a pair; if either is missing, both fall
            // back to none, which suppresses the weapon usage message.
            if (data.ContainsKey("initiatorShipId") && data.ContainsKey("shellType"))
            {
                _initiatorShipId = data.GetInt("initiatorShipId");
                _shellType = (EntityType)data.GetInt("shellType");
            }
            else
            {
                _shellType = EntityType.None;
                _initiatorShipId = -1;
            }
        }

        public static event Action OnShipHPDamaged;
        public static event Action OnShipShieldDamaged;
        public static event Action<AstroLords.Domain.ShipType> OnShipExploded;

        public int DamagerId
        {
            get { return _damagerId; }
        }

        public int ShipId
        {
            get { return _shipId; }
        }

        public int Hp
        {
            get { return _hp; }
        }

        public int Shield
        {
            get { return _shield; }
        }

        public Vector2 Center
        {
            get { return _center; }
        }

        public override void Execute()
        {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(ShipId, false);
            if (ship == null)
            {
                return;
            }

            PoolItem explosion = BattleResourceContainer.Instance.GetExplosionGameObject(EntityType.None);
            if (explosion != null)
            {
                explosion.transform.position = Center;
            }

            // These differences must be taken before the new values are applied below. Example: a
            // ship at 500 HP and 200 shield that receives hp 450 and shield 0 shows 200 shield
            // damage and 50 HP damage.
            int shieldDamage = ship.CurrShieldHP - Shield;
            int hpDamage = ship.CurrHP - Hp;
            ship.DamageHP(Hp);
            ship.DamageShield(Shield);
            DamageNotificationView.Create(shieldDamage, hpDamage, ship.transform.position);

            if (_destroy)
            {
                if (OnShipExploded != null)
                {
                    OnShipExploded(ship.Type);
                }

                ship.RemoveShip(_canBeRespawned, true);

                // Only a final loss of the controlled ship, one that cannot respawn, triggers the
                // defeat screen.
                if (!_canBeRespawned && ship.IsCurrent && BattleGUI.Instance != null)
                {
                    BattleGUI.Instance.OnPlayerLoose();
                }

                if (_damagerId != -1)
                {
                    ShipBase damager = BattleInstance.Instance.shipManager.GetShip(_damagerId, true);
                    if (damager != null)
                    {
                        // Destroying a drone still shows the kill message but adds no frag.
                        if (!ShipBase.IsDrone(ship.Type))
                        {
                            damager.FragsCount++;
                        }
                        BattleMessages.Instance.ShowKillMessage(damager.UserNameOfShip, ship.UserNameOfShip);
                    }
                }
                else
                {
                    BattleMessages.Instance.ShowKillMessage(AstroLordsLocalization.getValue("BATTLE_MESSAGE_ASTEROIDS"), ship.UserNameOfShip);
                }
            }
            else
            {
                ShipBase initiator = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId, false);
                // High density beam hits, and hits without a known initiator or shell type, show
                // no message.
                if (initiator != null && _shellType != EntityType.None && _shellType != EntityType.HighDensityBeam)
                {
                    BattleMessages.Instance.ShowWeaponUsageWithVictimMessageIfNeeded(initiator.UserNameOfShip, _shellType, ship.UserNameOfShip);
                }

                // The event choice uses the shield after the update: zero raises the HP damage
                // event, anything else raises the shield damage event.
                if (ship.CurrShieldHP == 0)
                {
                    if (OnShipHPDamaged != null)
                    {
                        OnShipHPDamaged();
                    }
                }
                else if (OnShipShieldDamaged != null)
                {
                    OnShipShieldDamaged();
                }
            }
        }

        /// <summary>
        /// Destroy, respawn, initiator and shell type are left out, so events that differ only
        /// there compare equal.
        /// </summary>
        public override bool Equals(BattleEvent inEvent)
        {
            if (!(inEvent is EventShipDamage))
                return false;

            EventShipDamage ev = (EventShipDamage)inEvent;

            if (ev.DamagerId != DamagerId)
                return false;

            if (ev.ShipId != ShipId)
                return false;

            if (ev.Hp != Hp)
                return false;

            if (ev.Shield != Shield)
                return false;

            if (ev.Center != Center)
                return false;

            return true;
        }
    }
}
