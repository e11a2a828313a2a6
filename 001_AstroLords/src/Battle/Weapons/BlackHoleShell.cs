/*
 * The black hole's shell: when it explodes a black hole of the deploy radius opens at the first
 * epicenter, in the shooter's team colour, for the deploy time (ms) the server sent.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.Weapons
{
    public class BlackHoleShell : ConstructionShell
    {
        private int _deployRadius = -1;
        private long _deployTime = -1;
        private Vector2 _center;
        private AppGlobalConstants.UserTeam _team = AppGlobalConstants.UserTeam.Error;

        public BlackHoleShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        public void SetDeployParams(int deployRadius, long deployTime, List<Vector2> epicenters, AppGlobalConstants.UserTeam team)
        {
            _deployRadius = deployRadius;
            _deployTime = deployTime;
            _center = epicenters != null && epicenters.Count > 0 ? epicenters[0] : Position;
            _team = team;
        }

        public override void Destroy(bool explode)
        {
            base.Destroy(explode);
            if (!explode || _deployRadius <= 0 || _deployTime <= 0 || Resources == null)
            {
                return;
            }
            BlackHoleView.Create(Id, _center, _deployRadius, AppGlobalVariables.ServerTick + _deployTime, true, _team);
        }
    }
}
