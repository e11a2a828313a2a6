/*
 * Sends the current player's ship loadout changes for a captain to the server. Minibot counts go
 * through the command framework, and weapon shells go through NetworkCommandsProcessor as a single
 * request or a batch. Every request takes its base id from the captain's current position and sets
 * the shared ChangingShipEquipmentCommandInProcess flag before sending. Every response, success or
 * failure, goes through OnPayloadBoughtResponceResult, which clears the flag and then passes the
 * success value to the caller's optional callback. Removals are encoded as negative deltas, which
 * GetSetShipWeaponCommandData turns into an unset command with a positive quantity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Commands;
using AstroLords.Commands.Hangar;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using JetBrains.Annotations;
using UnityEngine;

namespace AstroLords.Generals
{
	public static class ShipHangarController
	{
		/// <summary>
		/// True from the moment an equipment request is sent until a response handler clears it.
		/// Anyone can read it, but only this class writes it.
		/// </summary>
		public static bool ChangingShipEquipmentCommandInProcess
		{
			get;
			private set;
		}
		
		/// <summary>
		/// count must be positive; the check goes through AppUtils.Assert. The request carries the
		/// captain id, the id of the base at the captain's current position, and the count. A
		/// response maps to success and an exception maps to failure.
		/// </summary>
		public static void AddMinibotsToShip(long captainId, int count, Action<bool> onResponse)
		{
			AppUtils.Assert(count > 0, "Cant add non-positive amount of minibots");
			long srcBaseId = PlayerModel.CurrPlayer.GetGeneralById(captainId).position.BaseId;

            ChangingShipEquipmentCommandInProcess = true;
			var hangarSetShipBotsCommand = Commands.Command.Execute(
				new HangarSetShipBotsCommand(captainId, srcBaseId, count));
			hangarSetShipBotsCommand.AddResponder(new Responder(
				response => OnPayloadBoughtResponceResult(true, onResponse), 
				Exception => OnPayloadBoughtResponceResult(false, onResponse)
				));
		}
		
		public static void RemoveMinibotsFromShip(long captainId, int count, Action<bool> onResponse)
		{
			AppUtils.Assert(count > 0, "Cant remove non-positive amount of minibots");
			long srcBaseId = PlayerModel.CurrPlayer.GetGeneralById(captainId).position.BaseId;

            ChangingShipEquipmentCommandInProcess = true;
			var hangarSetShipBotsCommand = Commands.Command.Execute(
				new HangarSetShipBotsCommand(captainId, srcBaseId, -count));
			hangarSetShipBotsCommand.AddResponder(new Responder(
				response => OnPayloadBoughtResponceResult(true, onResponse), 
				Exception => OnPayloadBoughtResponceResult(false, onResponse)
				));
		}

        /// <summary>
        /// Builds one weapon-slot request. The sign of deltaCount picks the command and its
        /// absolute value is the quantity: -3 gives HangarUnsetWeapon with quantity 3, while 0
        /// gives HangarSetWeapon with quantity 0.
        /// </summary>
        private static CommandData GetSetShipWeaponCommandData(long captainId, long baseId, int slotInd, EntityType shellType, int deltaCount)
        {
			CommandData cd = new CommandData(deltaCount >= 0 ? ServerCommand.HangarSetWeapon : ServerCommand.HangarUnsetWeapon);
            cd.SetLong("lordId", captainId);
			cd.SetLong("baseId", baseId);
			cd.SetInt("slotId", slotInd);
            cd.SetString("weaponType", Entity.EntityTypeToName(shellType));
            cd.SetInt("quantity", Mathf.Abs(deltaCount));
            return cd;
        }

		public static void AddShellsToShip(long captainId, int slotInd, EntityType shellType, int count, Action<bool> onResponse)
		{
			AppUtils.Assert(count > 0, "Cant add non-positive amount of shells");

			LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId);
			long srcBaseId = captain.position.BaseId;

			CommandData cd = GetSetShipWeaponCommandData(captainId, srcBaseId, slotInd, shellType, count);
			ChangingShipEquipmentCommandInProcess = true;
			NetworkCommandsProcessor.SendToServer(cd, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

        /// <summary>
        /// Each Trio is (slot, shell type, delta) and becomes its own command in one batched send.
        /// Unlike the single-slot overload there is no positivity check, so a negative delta yields
        /// an unset command.
        /// </summary>
        public static void AddShellsToShip(long captainId, List<Trio<int, EntityType, int>> shellsToLoad, Action<bool> onResponse)
        {
			LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId);
			long srcBaseId = captain.position.BaseId;

            ArrayList cmds = new ArrayList();
            foreach (var shellToLoad in shellsToLoad)
            {
                cmds.Add(GetSetShipWeaponCommandData(captainId, srcBaseId, shellToLoad.First, shellToLoad.Second, shellToLoad.Third));
            }

			ChangingShipEquipmentCommandInProcess = true;
			NetworkCommandsProcessor.SendToServer(cmds, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

		public static void RemoveShellsFromShip(long captainId, int slotInd, int count, Action<bool> onResponse)
		{
			AppUtils.Assert(count > 0, "Cant remove non-positive amount of shells");

			LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId);
			long srcBaseId = captain.position.BaseId;
            // The caller gives only the slot, so the shell type is read from what the ship
            // currently holds there.
            EntityType shellType = captain.ship.GetWeapon(slotInd).type;

            CommandData cd = GetSetShipWeaponCommandData(captainId, srcBaseId, slotInd, shellType, -count);
            ChangingShipEquipmentCommandInProcess = true;
			NetworkCommandsProcessor.SendToServer(cd, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
		}

        /// <summary>
        /// Each Pair is (slot, count to remove). Counts are negated so every entry becomes an unset
        /// command, and each type is read from the ship's slot.
        /// </summary>
        public static void RemoveShellsFromShip(long captainId, List<Pair<int, int>> shellsToUnload, Action<bool> onResponse)
        {
			LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId);
			long srcBaseId = captain.position.BaseId;

            ArrayList cmds = new ArrayList();
            foreach (var shellToUnload in shellsToUnload)
            {
                EntityType shellType = captain.ship.GetWeapon(shellToUnload.First).type;
                cmds.Add(GetSetShipWeaponCommandData(captainId, srcBaseId, shellToUnload.First, shellType, -shellToUnload.Second));
            }

            ChangingShipEquipmentCommandInProcess = true;
			NetworkCommandsProcessor.SendToServer(cmds, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

        /// <summary>
        /// Collects every slot holding a positive quantity and unloads all of it in one batch. For
        /// example, slots 0 and 2 holding 5 and 3 shells give two unset commands with quantities 5
        /// and 3. With nothing loaded, an empty batch is still sent.
        /// </summary>
        public static void RemoveAllShellsFromShip(long captainId, Action<bool> onCompleted)
        {
            LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId);
            List<Pair<int, int>> equippedWeapons = new List<Pair<int, int>>();
            for (int i = 0; i < HangarConstants.kShipWeaponSlotsCount; ++i)
            {
                int weaponQuantity = captain.ship.GetWeaponQuantity(i);
                if (weaponQuantity > 0)
                {
                    equippedWeapons.Add(new Pair<int, int>(i, weaponQuantity));
                }
            }

            RemoveShellsFromShip(captainId, equippedWeapons, success =>
                {
                    if (onCompleted != null) onCompleted(success);
                });
        }

		/// <summary>
		/// Shared completion point for every request. It clears the in-progress flag before
		/// invoking the callback, so the callback already sees the flag as false.
		/// </summary>
		private static void OnPayloadBoughtResponceResult(bool success, Action<bool> onResponse)
		{
            ChangingShipEquipmentCommandInProcess = false;
			if (onResponse != null)
			{
				onResponse(success);
			}
		}
	}
}
