/*
 * Keeps a base's construction line in step with the processes that the main building runs: a
 * started process joins the line or, when the server put it there, the queue; a finished or
 * cancelled one leaves them and the first waiting process takes its place in the line. Reordering
 * the queue is sent to the server (ChangeBuildingQueue, {"baseId", "oldPosition", "newPosition"}).
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Base
{
    public static class ConstructionLineController
    {
        /// <summary>
        /// Returns null when the player is unknown or the base is not a BaseModel2.
        /// </summary>
        private static BaseModel2 GetBase(long baseId, long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            return player == null ? null : player.GetBaseModel(baseId) as BaseModel2;
        }

        public static void OnBuildingModificationConveyorStarted(long buildingId, long baseId, long playerId)
        {
            BaseModel2 baseModel = GetBase(baseId, playerId);
            // An unknown base is ignored silently, while a building without a process is logged as
            // an error.
            if (baseModel == null)
            {
                return;
            }
            IReadonlyBuildingModel building = baseModel.GetBuildingById(buildingId);
            IReadonlyConveyorModel conveyor = building == null ? null : building.CurrProcessConveyor;
            if (conveyor == null)
            {
                Debug.LogError("Construction line: building " + buildingId + " has no process");
                return;
            }
            ConstructionLine line = baseModel.ConstructionLineModel;
            // The conveyor's own queue flag picks the list. AddToQueue and AddToLine drop any
            // earlier entry, so a repeated start only moves the id.
            if (conveyor.IsInQueue)
            {
                line.AddToQueue(buildingId);
            }
            else
            {
                line.AddToLine(buildingId);
            }
        }

        public static void OnBuildingModificationConveyorRemoved(long buildingId, long baseId, long playerId)
        {
            BaseModel2 baseModel = GetBase(baseId, playerId);
            if (baseModel == null)
            {
                return;
            }
            ConstructionLine line = baseModel.ConstructionLineModel;
            // The refill below runs even when the id was in neither list, so free places are still
            // filled.
            line.Remove(buildingId);
            // Fills every free place, not just one. For example, with capacity 2, line [a] and
            // queue [b, c], removing a moves b and then c. HasFreePlaceInLine re-reads the buffed
            // capacity on each pass.
            while (line.BuildingsInQueueCount > 0 && line.HasFreePlaceInLine)
            {
                long nextId = line.MoveFirstFromQueueToLine();
                IReadonlyBuildingModel next = baseModel.GetBuildingById(nextId);
                // LeaveQueue restarts the conveyor's clock at the current server tick, so time
                // spent waiting gives no points. If the building or conveyor is missing, the id
                // still moves into the line.
                ConveyorModel conveyor = next == null ? null : next.CurrProcessConveyor as ConveyorModel;
                if (conveyor != null)
                {
                    conveyor.LeaveQueue(AppGlobalVariables.ServerTick);
                }
            }
        }

        public static void SendSwapItemsInQueue(int oldPosition, int newPosition, long baseId, long playerId,
            NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            CommandData commandData = new CommandData(ServerCommand.ChangeBuildingQueue);
            commandData.SetLong("baseId", baseId);
            commandData.SetInt("oldPosition", oldPosition);
            commandData.SetInt("newPosition", newPosition);

            // The local queue changes only after a reply without an error, and onResponse is
            // called in every case, errors included.
            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = GetBase(baseId, playerId);
                    if (baseModel != null)
                    {
                        // The two positions are exchanged, not moved. Positions out of range on
                        // the local queue make SwapInQueue return false and change nothing.
                        baseModel.ConstructionLineModel.SwapInQueue(oldPosition, newPosition);
                    }
                }
                if (onResponse != null)
                {
                    onResponse(responseData, requestData);
                }
            });
        }
    }
}
