/*
 * Adds a newly joined ship to the battle. The constructor keeps the weapons array, the ship data
 * and an optional initiator id (-1 when absent). Execute skips ships whose id is already present
 * and otherwise creates the ship through the ship manager. It then either attaches the ship as a
 * drone of the initiator or plays a subspace exit at its position, and finally raises OnJoin.
 */
using System.Collections;
using UnityEngine;
using System;
using Battle;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;


namespace Battle.BattleEvents
{
    public sealed class EventShipJoin : BattleEvent
    {
        public static event Action OnJoin;

        private ArrayList _configData;
        private CommandData _shipData;
        private int _initiatorShipId;

        public EventShipJoin(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            _configData = data.GetArray("weapons");
            _shipData = data.GetCommandData("ship");
            
            if (data.ContainsKey("initiatorShipId"))
            {
                _initiatorShipId = data.GetInt("initiatorShipId");
            }
            else
            {
                _initiatorShipId = -1;
            }
        }


        public override void Execute()
        {
            var shipId = _shipData.GetLong("id");
            // A duplicate is logged with its data as JSON, and the method returns before OnJoin is
            // raised.
            if (BattleInstance.Instance.shipManager.GetShip(shipId, false) != null)
            {
                Debug.Log("trying to add already existing ship : \n" + _shipData.ToJson());
                return;
            }
            var ship = BattleInstance.Instance.shipManager.DeserializeAndAddShip(_shipData);

            if (_initiatorShipId != -1)
            {
                var parentShip = BattleInstance.Instance.shipManager.GetShip(_initiatorShipId, false);
                if (parentShip != null)
                {
                    parentShip.AddDrone(ship.Id, ship.Type);
                }
            }
            else
            {
                // The portal runs 10000 server ticks from now. Shifting it by the offset from its
                // start point to the ship places that start point on the ship.
                var portal = SubspaceView.Create(AppGlobalVariables.ServerTick, AppGlobalVariables.ServerTick + 10000L, ship.transform.position, true);
                portal.transform.position += ship.transform.position - portal.PortalStart.position;
                ship.ShowExitSubspaceAnimation(portal.PortalEnd.position, portal.PortalStart.position);
            }
            
            if (OnJoin != null)
            {
                OnJoin();
            }
        }
        
    }
}
