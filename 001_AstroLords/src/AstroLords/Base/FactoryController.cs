/*
 * Runs factory production on the client. Update takes a building, advances every assigned conveyor
 * of a factory and, when one completes, credits the produced entities to the base and clears the
 * conveyor through FinishFactoryConveyor. The Send methods wrap server commands for starting,
 * instantly completing, pausing and resuming production. Each applies its local change only inside
 * the server callback, and only when ShowErrorIfExists finds no error.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.Base;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using CommandData = Astrolords.Datatypes.CommandData;

namespace AstroLords.Base {
	public class FactoryController {
		/// <summary>
		/// Non-factory buildings give null at the cast and are ignored. Conveyors with no
		/// assignment are skipped, and IsCompleted is read only after UpdatePoints has run on this
		/// call.
		/// </summary>
		public static void Update(IReadonlyBuildingModel buildingInterface){
			FactoryBuildingModel building = buildingInterface as FactoryBuildingModel;
			if (building == null)
				return;
			for (int conveyorsInd = 0; conveyorsInd < building.ConveyorsCount; conveyorsInd++){
				ConveyorModel conveyor = building.GetProducingConveyorByInd(conveyorsInd);
				if (!conveyor.IsAssigned)
					continue;
				conveyor.UpdatePoints();
				if (conveyor.IsCompleted){
					Debug.Log("Factory process finished, conveyor = " + conveyor);
					SoundController.Instance.FinishFactoryConveyorSound();
					// This is the same routine the instant-complete path uses, so local counts and
					// the building view change the same way on both paths.
					FinishFactoryConveyor(building, conveyor.Id);
					SyncCommand.SendAnticipateNotifications(null);
				}
			}
		}
		/// <summary>
		/// ResultType and OrderedCount are read before OnProducingFinished receives the conveyor's
		/// id. The base then gains OrderedCount units of ResultType, so an order of 5 adds 5. The
		/// building view is touched only when a base is shown and that base has a view for this
		/// factory id.
		/// </summary>
		private static void FinishFactoryConveyor(FactoryBuildingModel factory, long conveyorId){
			IReadonlyConveyorModel conveyor = factory.GetProducingConveyor(conveyorId);
			BaseModel2 baseModel = PlayerModel.GetPlayer(factory.PlayerId).GetBaseModel(factory.BaseId) as BaseModel2;
			baseModel.AddToEntitiesCountOnBase(conveyor.ResultType, conveyor.OrderedCount);
			factory.OnProducingFinished(conveyor.Id);

			if (AstroLords.Player.BaseView2.ShownBaseAsteroidModel != null) {
				Assets.Scripts.Base.Building building = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(factory.Id);
				if (building != null) {
					building.OnProcessFinishedForDeuterium();
				}
			}
		}

		/// <summary>
		/// Sends the Produce order. baseInd is not sent; it only goes to the conveyor deserializer.
		/// On success the returned conveyor starts on the building and the cost is deducted locally
		/// without notification. OnProduceResponse goes to SendToServer as a separate argument from
		/// the local handler.
		/// </summary>
		public static void SendProduce(long buildingId, long baseId, int baseInd, long playerId, EntityType type, int count, bool premium=false, NetworkCommandsProcessor.SendToServerResponseDelegate OnProduceResponse = null){
			CommandData requestData = new CommandData(ServerCommand.Produce);
			requestData.SetLong("buildingId", buildingId);
			requestData.SetLong("baseId", baseId);
			requestData.SetInt("type", (int)type);
			requestData.SetInt("quantity", count);
			requestData.SetBool("premiumSlot", premium);
			NetworkCommandsProcessor.SendToServer(requestData, (CommandData responseData, CommandData requestData_) => {
				if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
					return;
				
				var serverT = responseData.GetLong("servt");
				BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
				CommandData responseConveyor = responseData.GetCommandData("conveyer");
				
				FactoryBuildingModel building = baseModel.GetBuildingById(buildingId) as FactoryBuildingModel;
				ConveyorModel conveyor = ConveyorModelDeserializer.GetFactoryConveyorOfType(type, responseConveyor, buildingId, baseId, baseInd, playerId, building.BuildingType, building.Level);
				building.StartProducing(conveyor.Id, conveyor.LastUpdateTime, conveyor.OrderedCount, type);
			
				// Cost is the slot's per-unit price times count, worked on the Clone() result
				// rather than on the config's own Price. For example, 20 minerals per unit and a
				// count of 3 give 60 minerals, and a premium slot adds
				// PriceForStartSecondConveyour's deuterium on top.
				EntityContainer calculatedPrice = building.CurrLevelConfig.ConveyorSlots[type].Product.Price.Clone();
				calculatedPrice.Multiply(count, false);
				if(premium){
					calculatedPrice.SetQuantityInEntityType(EntityType.Deuterium, calculatedPrice.Deuterium + Assets.Scripts.AstroLords.Config.AppGlobalVariables.PriceForStartSecondConveyour.Deuterium);
				}
				calculatedPrice.SubtractFromPlayer(baseId, playerId, /*notify*/ false);
			}, OnProduceResponse);
		}
		
		/// <summary>
		/// Asks the server to finish one conveyor at once. On success the deuterium charge comes
		/// from the time that was left: completion at 5000 and servt 2000 give
		/// GetInstantCompletionPrice(3000). The caller's callback runs after the local update,
		/// whether or not the server reported an error.
		/// </summary>
		public static void SendCompleteOneProduction(long buildingId, long baseId, long playerId, long conveyorId, NetworkCommandsProcessor.SendToServerResponseDelegate onCompleteOneProductionResponse){
			CommandData requestData = new CommandData(Astrolords.Datatypes.ServerCommand.CompleteOneProduction);
			requestData.SetLong("baseId", baseId);
			requestData.SetLong("buildingId", buildingId);
			requestData.SetLong("slotId", conveyorId);
			NetworkCommandsProcessor.SendToServer(requestData, (CommandData responseData, CommandData requestData_) => {
				if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData)){
					BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
					FactoryBuildingModel factory = baseModel.GetBuildingById(buildingId) as FactoryBuildingModel;
					// Read before FinishFactoryConveyor runs, since that call hands the conveyor
					// to OnProducingFinished.
					long conveyorCompleteTime = factory.GetProducingConveyor(conveyorId).EstimatedCompletionTime;
					long serverTime = responseData.GetLong("servt");
					FinishFactoryConveyor(factory, conveyorId);
					int price = BaseLogic.BuildingConfig.GetInstantCompletionPrice(conveyorCompleteTime - serverTime);
					baseModel.SubtractEntitiesCountOnBase(EntityType.Deuterium, price);
				}
				if (onCompleteOneProductionResponse != null)
					onCompleteOneProductionResponse(responseData, requestData_);
			});
		}

		/// <summary>
		/// The conveyor is looked up before the request is sent, and the callback acts on that
		/// captured instance. A failed lookup surfaces as an exception only once a successful
		/// response arrives. hasToWork carries resume, so true resumes and false pauses.
		/// </summary>
		public static void SendPauseResumeConveyor(long conveyorId, long buildingId, long baseId, long playerId, bool resume, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null){
			FactoryBuildingModel factory = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId) as FactoryBuildingModel;
			ConveyorModel conveyor = factory.GetProducingConveyor(conveyorId) as ConveyorModel;
			CommandData requestData = new CommandData(Astrolords.Datatypes.ServerCommand.PauseResumeConveyor);
			requestData.SetLong("baseId", baseId);
			requestData.SetLong("buildingId", buildingId);
			requestData.SetLong("slotId", conveyorId);
			requestData.SetBool("hasToWork", resume);
			NetworkCommandsProcessor.SendToServer(requestData, (CommandData responseData, CommandData requestData_) => {
				if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
					long serverTime = responseData.GetLong("servt");
					if (conveyor != null) {
						if (resume) {
							conveyor.ManualUnPause(serverTime);
						}
						else {
							conveyor.ManualPause(serverTime);
						}
					}
					else {
						throw new UnityException("Pause/resume in factories cant find factory conveyor");
					}
				}
				if (onResponse != null) {
					onResponse(responseData, requestData_);
				}
			});
		}
	}
}
