/*
 * Shows the effect of two shells colliding. The constructor reads the integer x and y of the
 * collision point into a vector with zero depth, and Execute places a pooled collision effect
 * there and raises OnShellsCollided.
 */
using System;
using UnityEngine;
using Battle;
using Battle.BattleEvents;
using Battle.Weapons;
using Astrolords.Datatypes;

namespace Battle.BattleEvents
{
    public class EventShellsCollizion : BattleEvent
    {   
        private Vector3 _pos;

        public EventShellsCollizion(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            var posData = data.GetCommandData("position");
            _pos = Vector3.zero;
            // Coordinates are read as integers, so fractional positions are not carried.
            _pos.x = posData.GetInt("x");
            _pos.y = posData.GetInt("y");
        }

        public static event Action OnShellsCollided;

        public override void Execute()
        {
            PoolItem shellsHitEffect = BattleResourceContainer.Instance.CreateShellsCollizionEffect();
            shellsHitEffect.transform.position = _pos;
            if (OnShellsCollided != null)
            {
                OnShellsCollided();
            }
        }
    }
}
