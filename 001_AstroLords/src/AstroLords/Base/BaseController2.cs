/*
 * The per-base tick, run for each base of the current player every frame by
 * PlayerController.Update: it finishes building processes and factory orders, completes starbase
 * repairs, switches and card expiries, ends manoeuvres, credits mined minerals, spoils what lies
 * over capacity and pauses what the base cannot feed. It also sends the base-wide requests:
 * extending a secondary asteroid's life, rejecting an asteroid and inspecting another player.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace AstroLords.Base
{
    public class BaseController2
    {
        public static void Update(IReadonlyBaseModel baseModelReadonly)
        {
            BaseModel2 baseModel = baseModelReadonly as BaseModel2;
            if (baseModel == null)
            {
                return;
            }
            foreach (IReadonlyBuildingModel building in baseModel.Buildings)
            {
                if (!baseModel.ContainsBuilding(building.Id))
                {
                    continue;
                }
                BuildingModificationConveyorController.Update(building);
                if (building.IsSalvaged)
                {
                    baseModel.RemoveBuilding(building.Id);
                    continue;
                }
                FactoryController.Update(building);
            }
            StarbaseModel starbase = baseModel.Starbase as StarbaseModel;
            if (starbase != null)
            {
                StarbaseController.Update(starbase);
            }
            MovementController.Update(baseModel);
            MineralsIncomeController.Update(baseModel);
            SpoilingController.Update(baseModel);
            AutoPausingController.Update(baseModel);
        }

        /// <summary>
        /// Extends the asteroid's life by the configured time for the configured price
        /// (BaseExtendLifeTime, {"baseId"}); the reply may name the new "expireAt".
        /// </summary>
        public static void ExtendLifeTime(long baseId, Action<bool> onResponse)
        {
            long playerId = PlayerModel.CurrPlayer.Id;
            CommandData commandData = new CommandData(ServerCommand.BaseExtendLifeTime);
            commandData.SetLong("baseId", baseId);
            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                bool success = !NetworkCommandsProcessor.ShowErrorIfExists(responseData);
                if (success)
                {
                    BasesConfig.Instance.ExtendedLifeTimePrice.SubtractFromPlayer(baseId, playerId);
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    if (baseModel != null)
                    {
                        long from = Math.Max(baseModel.ExpirationTime, responseData.GetLong("servt", AppGlobalVariables.ServerTick));
                        baseModel.ChangeExpirationTime(ExpireAt(responseData, from + BasesConfig.Instance.ExtendedLifeTime));
                    }
                }
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        /// <summary>
        /// Rejects the asteroid (BaseRejectAction, {"baseId"}): it lives the configured time more,
        /// for the configured price; the reply may name the new "expireAt".
        /// </summary>
        public static void SendDestroyAsteroid(long baseId, Action<bool> onResponse)
        {
            long playerId = PlayerModel.CurrPlayer.Id;
            CommandData commandData = new CommandData(ServerCommand.BaseRejectAction);
            commandData.SetLong("baseId", baseId);
            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                bool success = !NetworkCommandsProcessor.ShowErrorIfExists(responseData);
                if (success)
                {
                    BasesConfig.Instance.RejectAsteroidPrice.SubtractFromPlayer(baseId, playerId);
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    if (baseModel != null)
                    {
                        long servt = responseData.GetLong("servt", AppGlobalVariables.ServerTick);
                        long expireAt = ExpireAt(responseData, servt + BasesConfig.Instance.RejectedAsteroidLifeTime);
                        baseModel.ChangeExpirationTime(Math.Min(baseModel.ExpirationTime, expireAt));
                    }
                }
                if (onResponse != null)
                {
                    onResponse(success);
                }
            });
        }

        private static long ExpireAt(CommandData responseData, long defaultValue)
        {
            CommandData details = responseData.GetCommandDataOrNull("data");
            if (details != null && details.ContainsKey("expireAt"))
            {
                return details.GetLong("expireAt");
            }
            return responseData.GetLong("expireAt", defaultValue);
        }

        /// <summary>
        /// Loads what the current player may see of another player's bases
        /// (DiplomacyGetInspectionData, or DiplomacyGetAlienInspectionData for an alien) into that
        /// player's model; onLoaded runs only when it arrived.
        /// </summary>
        public static void SendInspectBase(string playerName, bool isAlien, Action onLoaded)
        {
            CommandData commandData = new CommandData(isAlien ? ServerCommand.DiplomacyGetAlienInspectionData : ServerCommand.DiplomacyGetInspectionData);
            commandData.SetString("interactingUserName", playerName);
            if (isAlien)
            {
                commandData.SetString("playerName", playerName);
            }
            WaitingTimerPopup.Show();
            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                WaitingTimerPopup.Hide();
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    return;
                }
                PlayerModelDeserializer.CreateOrUpdateAnotherPlayer(responseData, playerName.ToUpper());
                if (onLoaded != null)
                {
                    onLoaded();
                }
            });
        }
    }
}
