/*
 * Drives building modification processes on the client. Each Send* method builds a server command.
 * Its response callback, once ShowErrorIfExists finds no error, updates the local BaseModel2 or
 * BuildingModel to match, notifies ConstructionLineController and subtracts the process price from
 * the player. Update is the per-building step: it advances the active conveyor and, once the
 * conveyor completes, passes the building to FinishCurrProcess, which applies the result for the
 * current ProcessType. Build, upgrade, branch change and salvage get their conveyor from the
 * response's "conveyer" block. Finish, pause/resume and cancel address that conveyor as a slot of
 * the main building.
 */
using System.Collections;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Player;
using AstroLords.Buffs;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Datatypes;
using UnityEngine;


namespace AstroLords.Base.Buildings
{
    public class BuildingModificationConveyorController
    {
        /// <summary>
        /// Returns without effect for implementations that are not a BuildingModel and for
        /// buildings with no conveyor. Completion is checked right after UpdatePoints, so the
        /// finishing step runs on the same call that reaches the end.
        /// </summary>
        public static void Update(IReadonlyBuildingModel buildingInterface)
        {
                BuildingModel building = buildingInterface as BuildingModel;
                if (building == null)
                {
                        return;
                }
                ConveyorModel buildingModificationConveyor = building.CurrProcessConveyor as ConveyorModel;
                if (buildingModificationConveyor == null)
                {
                        return;
                }
                buildingModificationConveyor.UpdatePoints();
                if (buildingModificationConveyor.IsCompleted)
                {
                        UnityEngine.Debug.Log("Process finished, conveyor = " + buildingModificationConveyor.ToString());
                        // The process result is applied before the construction line is told the
                        // conveyor is gone. Anticipated notifications are sent last.
                        FinishCurrProcess(building);
                        ConstructionLineController.OnBuildingModificationConveyorRemoved(building.Id, building.BaseId, building.PlayerId);
                        SyncCommand.SendAnticipateNotifications(null);
                }
        }
        
        public bool Salvaged { get; private set; }



        
        /// <summary>
        /// NORMAL returns first, so the error branch only logs for PIN_CONVEYOR or unrecognised
        /// types. Construction and upgrade share LevelUp. For example, a building at level 2 that
        /// finishes an upgrade becomes level 3 with no process.
        /// </summary>
        private static void FinishCurrProcess(BuildingModel building)
        {
                if (building.CurrentProcessType == ProcessType.NORMAL)
                {
                        return;
                }

                switch (building.CurrentProcessType)
                {
                        case ProcessType.CONSTRUCTION:
                        case ProcessType.UPGRADE:
                        
                                building.LevelUp();
                                // For a starbase, the current base's starBase info is rebuilt
                                // using the current player's id, not the building's player id.
                                if (building is IReadonlyStarbaseModel)
                                {
                                        BaseService<BasesService>.instance.CurrentBase.starBase = new StarBaseInfo(building.BaseId, PlayerModel.CurrPlayer.Id);
                                }
                                break;
                                
                        case ProcessType.CHANGE_BRANCH:
                                // ResultType is read as the argument before ChangeBranch clears
                                // the conveyor, so the target type is still available.
                                building.ChangeBranch(building.CurrProcessConveyor.ResultType);
                        if (building is IReadonlyStarbaseModel) 
                        {
                            BaseService<BasesService>.instance.CurrentBase.starBase = new StarBaseInfo(building.BaseId, PlayerModel.CurrPlayer.Id);
                        }
                                break;
                                
                        case ProcessType.SALVAGE:
                                // The payback uses the level and type the building has at
                                // completion. This case leaves the process type and conveyor in
                                // place and only flags the building as salvaged.
                                EntityContainer salvagePayback = BaseLogic.BuildingConfig.GetSalvagePayback(building.Level, building.BuildingType, building.Id, building.BaseId, building.PlayerId);
                                salvagePayback.AddToPlayer(building.BaseId, building.PlayerId);
                                building.SetSalvaged();
                                break;

                        case ProcessType.PIN_CONVEYOR:
                        case ProcessType.NORMAL:
                        default:
                                UnityEngine.Debug.LogError("building can't finish process of type" 
                                        + building.CurrentProcessType.ToString());
                                break;
                }
        }



        
        private static void BaseUpdateResponce(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
        {

        }

        /// <summary>
        /// Sends the type and hex footprint. The building id exists only in the server response, so
        /// the local building is created inside the callback.
        /// </summary>
        public static void SendBuildBuilding(long baseId, long playerId, EntityType buildingType, HexCoo[] positions)
        {
                CommandData commandData = new CommandData(ServerCommand.BuildBuilding);
                commandData.SetLong("baseId", baseId);
                commandData.SetInt("type", (int) buildingType);
                
                CommandData positionData = new CommandData();
                commandData.SetCommandData("position", positionData);
                
                ArrayList jsonArray = new ArrayList();
                positionData.SetArray("hexes", jsonArray);
                
                foreach (HexCoo hex in positions)
                {
                        jsonArray.Add(HexCooSerializer.Serialize(hex));
                }
                
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                return;
                        }
                        
                        // The base model is looked up again inside the callback by player and base
                        // id, so it reflects the state at response time.
                        BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;

                        
                        CommandData buildingData = responseData.GetCommandData("building");
                        long buildingId = buildingData.GetLong("id");

int mainBuildingLevel = baseModel.GetBuildingByType(EntityType.MainBuilding).Level;
int index = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;


                        CommandData conveyerDataResponce = responseData.GetCommandData("conveyer");

                        // Level 0 is passed because the building does not exist locally until
                        // StartBuilding runs.
                        ConveyorModel conveyor = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(
                                conveyerDataResponce, buildingId, baseId, index, playerId, buildingType, 0);
                        
                        
                        long serverTime = responseData.GetLong("servt");

                        baseModel.StartBuilding(buildingId, buildingData, conveyor, serverTime);
                        
                        ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);
                        
                        
                        // Buffs are refreshed for the new building id after the building is
                        // registered.
                        BuffsController.OnBuildingChanged(playerId, buildingId);

                        // The charge comes from the conveyor the server sent, not from local
                        // config.
                        EntityContainer itemsToSubtract = conveyor.Price;
                        itemsToSubtract.SubtractFromPlayer(baseModel.Id, playerId, false);
                });
        }
         
        
        /// <summary>
        /// The local move and price deduction happen only on success, but onResponse is called in
        /// both cases, so callers can react to errors.
        /// </summary>
        public static void SendMoveBuilding(long baseId, long playerId, long buildingId, HexCoo[] positions,
                NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {
                CommandData commandData = new CommandData(ServerCommand.MoveBuilding);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", buildingId);
                
                CommandData positionData = new CommandData();
                commandData.SetCommandData("newPosition", positionData);
                
                ArrayList jsonArray = new ArrayList();
                positionData.SetArray("hexes", jsonArray);
                
                foreach (HexCoo hex in positions)
                {
                        jsonArray.Add(HexCooSerializer.Serialize(hex));
                }
                
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                
                        }          
                        else
                        {

                                BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                                IReadonlyBuildingModel building = baseModel.GetBuildingById(buildingId);
                                building.Move(positions);
                                
                                // The moving price comes from the building's current level config
                                // and is charged after the move.
                                building.CurrLevelConfig.MovingPrice.SubtractFromPlayer(baseId, playerId, false);
                        }
                        
                        if (onResponse != null)
                        {
                                onResponse(responseData, requestData);
                        }
                });
        }
        
        
        
        /// <summary>
        /// The conveyor is built with the building's current level. The level rises later, in
        /// FinishCurrProcess, when the conveyor completes.
        /// </summary>
        public static void SendUpgradeBuilding(long buildingId, long baseId, long playerId, 
                NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
                CommandData commandData = new CommandData(ServerCommand.UpgradeBuilding);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", buildingId);
                
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                       if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                       {
                               BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                               

                               CommandData conveyerDataResponce = responseData.GetCommandData("conveyer");

                               int mainBuildingLevel = baseModel.GetBuildingByType(EntityType.MainBuilding).Level;
                               BuildingModel building = baseModel.GetBuildingById(buildingId) as BuildingModel;

                               int index = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;

                               ConveyorModel conveyorToAdd = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(
                                       conveyerDataResponce, buildingId, baseId, index, playerId, building.BuildingType, building.Level);

                               // StartUpgrading replaces any existing conveyor and notifies
                               // observers before the construction line hears of the start.
                               building.StartUpgrading(conveyorToAdd);
                               
                               ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);

                               
                               
                               // Read back through the building so that the charge matches the
                               // conveyor just attached.
                               EntityContainer itemsToSubtract = building.CurrProcessConveyor.Price;
                               itemsToSubtract.SubtractFromPlayer(baseId, playerId, false);
                        
                               
                               // Reports the level before the upgrade.
                               StatisticsTrackingController.OnBuildingUpgradeStarted(building.Level, building.BuildingType);
                       }

                       if (onResponse != null)
                               onResponse(responseData, requestData);
                });
        }
        
        /// <summary>
        /// Only the request carries selectedBranch. Locally the conveyor is built with the old type
        /// and level, and the new type is applied from its ResultType on completion. Statistics go
        /// through the same upgrade-start hook as a normal upgrade.
        /// </summary>
        public static void SendChangeBranch(long buildingId, long baseId, long playerId, EntityType selectedBranch,
                NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
                CommandData commandData = new CommandData(ServerCommand.ChangeBuildingBranch);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", buildingId);
                commandData.SetInt("type", (int) selectedBranch);
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;

                                CommandData conveyerDataResponce = responseData.GetCommandData("conveyer");

                                int mainBuildingLevel = baseModel.GetBuildingByType(EntityType.MainBuilding).Level;
                                BuildingModel building = baseModel.GetBuildingById(buildingId) as BuildingModel;

                                int index = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;

                                ConveyorModel conveyorToAdd = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(
                                        conveyerDataResponce, buildingId, baseId, index, playerId, building.BuildingType, building.Level);

                                building.StartChangingBranch(conveyorToAdd);


                                ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);

                                
                                EntityContainer itemsToSubtract = building.CurrProcessConveyor.Price;
                                itemsToSubtract.SubtractFromPlayer(baseId, playerId, false);
                                
                                StatisticsTrackingController.OnBuildingUpgradeStarted(building.Level, building.BuildingType);
                        }

                       if (onResponse != null)
                               onResponse(responseData, requestData);
                });
        }
        
        
        /// <summary>
        /// Issues exactly the same command and local update as SendUpgradeBuilding.
        /// </summary>
        public static void SendAddInQueuedUpgrade(long buildingId, long baseId, long playerId, 
                NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
                SendUpgradeBuilding(buildingId, baseId, playerId, onResponse);
        }
        
        
        
        /// <summary>
        /// The building, main building id, slot id and deuterium price are all captured before
        /// sending. The charge is therefore based on the remaining time at the moment of the
        /// request, even if the conveyor advances while the response is pending.
        /// </summary>
        public static void SendFinishBuildingInstantly(long buildingId, long baseId, long playerId, 
                NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {
                BuildingModel building = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId) as BuildingModel;
                long mainBuildingId = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingByType(EntityType.MainBuilding).Id;
                long slotId = building.CurrProcessConveyor.Id;
                
                CommandData commandData = new CommandData(ServerCommand.FinishBuilding);
                commandData.SetLong("baseId", baseId);
                // The command targets the main building, with the building's conveyor id as the
                // slot.
                commandData.SetLong("buildingId", mainBuildingId);
                commandData.SetLong("slotId", slotId);
                
                int price = BaseLogic.BuildingConfig.GetInstantCompletionPrice(building.CurrProcessConveyor.RemainingTime);
                
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                
                        }
                        else
                        {
                                // Deducts the price computed before the request, then finishes the
                                // process through the same path Update uses when a conveyor
                                // completes normally.
                                PlayerModel.GetPlayer(playerId).SubtractFromEntitiesCount(EntityType.Deuterium, price);
                                FinishCurrProcess(building);
                                ConstructionLineController.OnBuildingModificationConveyorRemoved(building.Id, building.BaseId, playerId);
                                
                                // The view hook runs only when a base view is shown and it has a
                                // view for this building.
                                if ((BaseView2.ShownBaseAsteroidModel != null))
                                {
                                        Building buildingView = BaseView2.ShownBaseAsteroidModel.GetBuildingView(building.Id);
                                        
                                        if (buildingView != null)
                                        {
                                                buildingView.OnProcessFinishedForDeuterium();
                                        }
                                }
                        }
                        if (onResponse != null)
                        {
                                onResponse(responseData, requestData);
                        }
                });
        }
        
        /// <summary>
        /// If conveyorId belongs to this building's modification conveyor, the request is
        /// redirected to the main building. Otherwise the given buildingId is sent unchanged.
        /// </summary>
        public static void SendPauseResumeConveyor(long conveyorId, long buildingId, long baseId, 
                long playerId, bool resume, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
                BuildingModel building = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId) as BuildingModel;
                ConveyorModel buildingModificationConveyor = building.CurrProcessConveyor as ConveyorModel;
                
                if (buildingModificationConveyor != null && buildingModificationConveyor.Id == conveyorId)
                {
                        buildingId = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingByType(EntityType.MainBuilding).Id;
                }

                
                CommandData commandData = new CommandData(ServerCommand.PauseResumeConveyor);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", buildingId);
                commandData.SetLong("slotId", conveyorId);
                commandData.SetBool("hasToWork", resume);
                
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        WaitingTimerPopup.Hide();
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                
                        }
                        else
                        {
                                
                                long serverTime = responseData.GetLong("servt");

                                // Local pause state changes only for the building's own conveyor,
                                // stamped with server time. A different conveyor id leaves local
                                // state untouched, while a building with no conveyor throws.
                                if (buildingModificationConveyor != null && buildingModificationConveyor.Id == conveyorId)
                                {
                                        if (resume)
                                        {
                                                buildingModificationConveyor.ManualUnPause(serverTime);
                                        }
                                        else
                                                buildingModificationConveyor.ManualPause(serverTime);
                                }
                                else if (buildingModificationConveyor == null)
                                {
                                        throw new UnityException("Pause/resume building modification conveyor can't find its target conveyor");
                                }
                        }
                        if (onResponse != null)
                        {
                                onResponse(responseData, requestData);
                        }
                });
                // Shown after the send call; the response callback hides it before doing anything
                // else.
                WaitingTimerPopup.Show();
        }
        
        /// <summary>
        /// The main building id is sent when the building has a modification conveyor; otherwise
        /// the building's own id is sent.
        /// </summary>
        public static void SendCancelConveyor(long conveyorId, long buildingId, long baseId, long playerId, 
                NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
                BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                BuildingModel building = baseModel.GetBuildingById(buildingId) as BuildingModel;
                ConveyorModel buildingModificationConveyor = building.CurrProcessConveyor as ConveyorModel;
                long mainBuildingId = buildingModificationConveyor != null 
                        ? baseModel.GetBuildingByType(EntityType.MainBuilding).Id 
                        : buildingId;
                

                CommandData commandData = new CommandData(ServerCommand.CancelConveyor);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", mainBuildingId);
                commandData.SetLong("slotId", conveyorId);

                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                
                        }
                        else
                        {
                                if (buildingModificationConveyor != null)
                                {
                                    // Cancelling a construction removes the building entirely. The
                                    // other processes revert the building to NORMAL with no
                                    // conveyor. The construction line is notified afterwards in
                                    // both cases.
                                    switch (building.CurrentProcessType)
                                    {
                                            case ProcessType.CONSTRUCTION:
                                                    baseModel.RemoveBuilding(building.Id);
                                                    break;
                                            case ProcessType.UPGRADE:
                                            case ProcessType.SALVAGE:
                                            case ProcessType.CHANGE_BRANCH:
                                                    building.CancelCurrProcess();
                                                    break;

                                            case ProcessType.PIN_CONVEYOR:
                                            case ProcessType.NORMAL:
                                            default:
                                                    throw new UnityException("Cancel conveyor error");
                                    }
                                        ConstructionLineController.OnBuildingModificationConveyorRemoved(building.Id, building.BaseId, playerId);
                                }
                                else
                                {
                                        throw new UnityException("cancel conveyor in factories not implemented");
                                }
                        }
                        if (onResponse != null)
                        {
                                onResponse(responseData, requestData);
                        }
                });
        }
        
        /// <summary>
        /// After success, removes the building locally and tells the construction line. No price or
        /// payback is handled here.
        /// </summary>
        public static void SendDestroyBuilding(long buildingId, long baseId, long playerId)
        {
                CommandData commandData = new CommandData(ServerCommand.DestroyBuilding);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", buildingId);
                
                
                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        WaitingTimerPopup.Hide();
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                
                        }
                        else
                        {
                                BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                                baseModel.RemoveBuilding(buildingId);
                                ConstructionLineController.OnBuildingModificationConveyorRemoved(buildingId, baseId, playerId);
                        }
                });
                
                WaitingTimerPopup.Show();
        }
        
        
        /// <summary>
        /// Starts a salvage conveyor. The payback is granted only later, in FinishCurrProcess, when
        /// the conveyor completes.
        /// </summary>
        public static void SendSalvageBuilding(long buildingId, long baseId, long playerId)
        {
                CommandData commandData = new CommandData(ServerCommand.SalvageBuilding);
                commandData.SetLong("baseId", baseId);
                commandData.SetLong("buildingId", buildingId);

                NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
                {
                        WaitingTimerPopup.Hide();
                        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                        {
                                return;
                        }

                        BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;

                        CommandData conveyerDataResponce = responseData.GetCommandData("conveyer");
                        

                        BuildingModel building = baseModel.GetBuildingById(buildingId) as BuildingModel;
                        int index = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;

                        // Built with the building's current type and level, which are also the
                        // values the salvage payback will use at completion.
                        ConveyorModel conveyorToAdd = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(
                                conveyerDataResponce, buildingId, baseId, index, playerId, building.BuildingType, building.Level);

                        building.StartSalvaging(conveyorToAdd);


                        ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);
                        

                        // The salvage conveyor's own price is charged when the process starts.
                        EntityContainer itemsToSubtract = building.CurrProcessConveyor.Price;
                        itemsToSubtract.SubtractFromPlayer(baseId, playerId, false);
                });
                WaitingTimerPopup.Show();
        }

    }
}
