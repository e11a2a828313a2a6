/*
 * Restores hit points and shield on one ship and shows a healing effect at its position. Each
 * value is optional: -1 marks a value the command did not carry, and Execute skips that part.
 * Equals compares ship id and both values, so two identical heal commands count as equal.
 */
using Astrolords.Datatypes;
using Battle;
using Battle.BattleEvents;

using UnityEngine;

namespace Battle.BattleEvents
{
    public class EventHeal : BattleEvent
    {
        private int _shipId;
        private int _hp = -1;
        private int _shiled = -1;

        public EventHeal(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            if (data.ContainsKey("shipId"))
            {
                // Without "shipId" the id stays 0.
                _shipId = data.GetInt("shipId");          
            }
            if (data.ContainsKey("hp"))
            {
                _hp = data.GetInt("hp");
            }
            if (data.ContainsKey("shield"))
            {
                _shiled = data.GetInt("shield");
            }
        }

        public override void Execute()
        {
            var ship = BattleInstance.Instance.shipManager.GetShip(_shipId, false);
            if (ship == null)
            {
                // An unknown ship is logged and skipped, so no effect is spawned.
                Debug.Log(string.Format("cant heal ship with id={0}, it does not exist", _shipId));
                return;
            }

            // Example: hp 120 with no shield calls only HealHP(120).
            if (_hp != -1)
                ship.HealHP(_hp);

            if (_shiled != -1)
                ship.HealShield(_shiled);

            // The effect appears even when neither value was present.
            PoolItem effect = BattleResourceContainer.Instance.CreateHealingEffect();
            effect.transform.position = ship.gameObject.transform.position;
        }
        public override bool Equals(BattleEvent inEvent)
        {
            if (!(inEvent is EventHeal))
                return false;
            
            EventHeal ev = (EventHeal)inEvent;
            
            if (ev._shipId != _shipId)
                return false;

            if (ev._hp != _hp)
                return false;
            
            if (ev._shiled != _shiled)
                return false;

            
            return true;
        }
    }
}
