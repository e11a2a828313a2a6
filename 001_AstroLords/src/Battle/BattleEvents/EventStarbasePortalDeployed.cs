/*
 * Opens the starbase's portal: {"constructionId": n, "pos": {x, y}, "radius": n, "endTime": server
 * ms (optional, open for good without it)}. Execute places the portal view in the starbase
 * team's colour, lets the battle client hide ships of the other team that enter it, and raises
 * OnStarbasePortalCreated.
 */
using System;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle.BattleEvents
{
    public class EventStarbasePortalDeployed : BattleEvent
    {
        [CommandDeserializable("constructionId")]
        private int _constructionId;
        [CommandDeserializable("radius")]
        private int _radius;
        [CommandDeserializable("endTime")]
        private long _endTime = long.MaxValue;
        private readonly Vector2 _position;

        public EventStarbasePortalDeployed(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);
            _position = data.ContainsKey("pos") ? data.GetVector2("pos") : Vector2.zero;
        }

        public static event Action OnStarbasePortalCreated;

        public override void Execute()
        {
            BlackHoleView.Create(_constructionId, _position, _radius, _endTime, false, BattleClient.Instance.StarbaseTeam);
            BattleClient.Instance.OnCreateStarbasePortal(_position, _radius);

            if (OnStarbasePortalCreated != null)
            {
                OnStarbasePortalCreated();
            }
        }
    }
}
