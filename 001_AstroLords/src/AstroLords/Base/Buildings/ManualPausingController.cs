/*
 * Sends the server a pause or resume for a switchable building. Only after a response without
 * error does it mirror the change in the local model and let BuffsController re-evaluate.
 */
using AstroLords.Buffs;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

namespace AstroLords.Base.Buildings {
	public static class ManualPausingController {
		public static void SendPauseResumeBuilding(long baseId, long buildingId, long playerId, bool notPaused, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null){
			// Buildings that aren't switchable give null here, so the request is never sent for
			// them.
			SwitchableBuildingModel building = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId) as SwitchableBuildingModel;
			if (building == null)
			{
				Debug.LogError("SendPauseResumeBuilding cant find required building.");
				return;
			}

			Astrolords.Datatypes.CommandData requestData = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.PauseResumeBuilding);
			requestData.SetLong("baseId", building.BaseId);
			requestData.SetLong("buildingId", building.Id);
			requestData.SetBool("hasToWork", notPaused);
			NetworkCommandsProcessor.SendToServer(requestData, (Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData_) => {
				if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					// notPaused is sent as hasToWork, so ManualPaused is stored as its inverse.
					building.ManualPaused = !notPaused;
					BuffsController.OnBuildingChanged(playerId, buildingId);
				}
			}, onResponse);
		}
	}
}
