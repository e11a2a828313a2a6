/*
 * Handles per-update movement for a base, plus the server query that prices a manoeuvre to a
 * chosen point. Update closes a manoeuvre once the server tick passes its end time, which leaves
 * the base drifting at the manoeuvre's end values.
 */
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.Base;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using System;
using Astrolords.Datatypes;
using CommandData = Astrolords.Datatypes.CommandData;

namespace AstroLords.Base {
	class MovementController {
		public MovementController (){
		}
		
		public static void Update(BaseModel2 baseModel){
			UpdateFinishingManeur(baseModel);
		}
		
		private static void UpdateFinishingManeur(BaseModel2 baseModel){
			IReadonlyManeurModel maneur = baseModel.Movement.CurrManeur;
			if (maneur == null)
				return;
			// Strictly after EndTime, so the tick equal to EndTime is still inside the manoeuvre.
			if (AppGlobalVariables.ServerTick > maneur.EndTime){
				// FinishManeur sits on the writable model, which is reached through this cast from
				// the read-only interface.
				MovementModel movement = baseModel.Movement as MovementModel;
				movement.FinishManeur ();
			}
		}

        /// <summary>
        /// The callback runs whenever one is given, with null on failure. Duration is the server's
        /// end time minus servt, so endTime 90000 and servt 30000 give 60000.
        /// </summary>
        public static void SendGetManeurToPointPrice(long baseId, float longitude, float latitude, Action<ManeurModel.ManeurToSpecificPointPrice> onPriceReceived)
        {
            CommandData requestData = new CommandData(Astrolords.Datatypes.ServerCommand.GetTimeForManeuverToSpecificPoint);
            requestData.SetLong("baseId", baseId);
            requestData.SetFloat("lat", latitude);
            requestData.SetFloat("lng", longitude);

            NetworkCommandsProcessor.SendToServer(requestData, (CommandData response, CommandData _requestData) => {
                ManeurModel.ManeurToSpecificPointPrice maneurPrice = null;
                if (NetworkCommandsProcessor.GetSuccess(response))
                {
                    var serverTime = response.GetLong("servt");
                    var maneurData = response.GetCommandData("data");
                    long endTime = maneurData.GetLong("endTime");
                    long duration = endTime - serverTime;
                    int energy = maneurData.GetInt("energy");
                    int minerals = maneurData.GetInt("minerals");
                    maneurPrice = new ManeurModel.ManeurToSpecificPointPrice(duration, energy, minerals);
                }

                if (onPriceReceived != null)
                {
                    onPriceReceived(maneurPrice);
                }
            });
        }
	}
}
