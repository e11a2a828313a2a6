/*
 * Starts a nuke blast of one of three kinds at an epicenter. The constructor reads speed, radius,
 * value, delay, epicenter and kind. It defaults the main-shell flag to true and the initiator to
 * -1 when they are absent, and throws on any other kind. Execute picks the matching pooled nuke
 * object, lets the initiating ship register a center nuke use, initializes the blast and shows the
 * weapon usage message.
 */
namespace Battle.BattleEvents
{
    using UnityEngine;
    using Astrolords.Datatypes;
    using Battle.BattleEvents;
    using global::Battle;

    public class EventMegaOrCenterNuke : Battle.BattleEvents.BattleEvent
    {
        private float _speed;
        private int _radius;
        private int _value;
        private int _delay;
        private Vector2 _epiCenter;
        private EntityType _nukeType;
        private int _initiatorShipId;
        private bool _isMainShell;

        public EventMegaOrCenterNuke(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _speed = data.GetFloat("speed");
            _radius = data.GetInt("radius");
            _value = data.GetInt("value");
            _delay = data.GetInt("delay");
            _epiCenter = data.GetVector2("epicenter");
            // Any number passes this cast to EntityType; only the switch below filters it.
            _nukeType = (EntityType)data.GetInt("shellType");
            if (data.ContainsKey("isMain"))
            {
                _isMainShell = data.GetBool("isMain");
            }
            else
            {
                _isMainShell = true;
            }
            
            if (data.ContainsKey("initiatorShipId"))
            {
                _initiatorShipId = data.GetInt("initiatorShipId");
            }
            else
            {
                _initiatorShipId = -1;
            }

            switch (_nukeType)
            {
                case EntityType.MegaNuke:
                case EntityType.Nuke:
                case EntityType.CenterNuke:
                    break;
                default:
                    // Throwing here stops construction, so Execute only ever sees the three listed
                    // kinds.
                    throw new System.InvalidOperationException("invalid shell type: "+_nukeType);
            }
            
        }

        public override void Execute()
        {
            Nuke nuke = null;
            switch (_nukeType)
            {
                case EntityType.MegaNuke:
                    nuke = BattleResourceContainer.Instance.GetMegaNukeGameObject();
                    break;                
                case EntityType.Nuke:
                    // The Nuke and CenterNuke kinds share the same pooled object.
                    nuke = BattleResourceContainer.Instance.GetMiniMegaNukeGameObject();
                    break;
                case EntityType.CenterNuke:
                    nuke = BattleResourceContainer.Instance.GetMiniMegaNukeGameObject();
                    // Only a main shell with a known initiator records the use. Secondary shells,
                    // a missing initiator, or an initiator no longer in the scene all skip it.
                    if (_isMainShell && _initiatorShipId != -1)
                    {
                        var ship = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId, false);
                        if (ship != null)
                        {
                            ship.OnWeaponUsed(EntityType.CenterNuke);
                        }
                    }
                    break;
                default:
                    return;
            }

            nuke.Init(_epiCenter, _radius, _speed, _value, _delay);
            BattleMessages.Instance.ShowWeaponUsageMessageIfNeeded("NONAME", _nukeType);
        }
    }
}
