/*
 * Keeps the current player's generals in step with the server and with game time. End-of-fight
 * data raises a general's experience and level, and the per-frame Update advances training,
 * microchip consumption and the expiry of durable cards. Each command method sends a request
 * through NetworkCommandsProcessor. Only when the response carries no error does it apply the
 * matching local change (subtract a price, add or rename a general, request a sync) and, where
 * given, report the outcome to a callback. The state lives in PlayerModel.CurrPlayer and the
 * config classes; the class itself holds only a lazily created instance.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Cards;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using Arena;
using Assets.Scripts.Common;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords;

namespace AstroLords.Generals
{
    public class GeneralController
    {
        /// <summary>
        /// Created on first access to Instance; every other member is static and does not touch it.
        /// </summary>
        private static GeneralController _instance;

        public GeneralController()
        {
        }

        public static GeneralController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GeneralController();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns without any change when the command has no lordId or its lordId is -1; otherwise
        /// passes the gained and total experience on.
        /// </summary>
        public static void AddExperianceFromEndOfFightCommand(CommandData data)
        {
            if (!data.ContainsKey("lordId"))
            {
                return;
            }
            if (data.GetInt("lordId") == -1)
            {
                return;
            }
            int exp = data.GetInt("exp");
            // The id is read with GetInt and widened to long to match LordInfo.Id.
            long lordId = data.GetInt("lordId");
            int newExp = data.GetInt("currentExp");
            AddExperiance(lordId, exp, newExp);
        }

        /// <summary>
        /// Looks the lord up by Id among the player's own lords and returns silently when there is
        /// no match. The new level is the key of the last config entry enumerated whose
        /// TotalExperience is at most expAfterAdding. For example, with levels 1:0, 2:100 and 3:250
        /// and a total of 180, the level is 2. When no entry qualifies, the level stays 0.
        /// </summary>
        public static void AddExperiance(long lordId, int addedExperiance, int expAfterAdding)
        {
            LordInfo lord = null;
            foreach (LordInfo l in PlayerModel.CurrPlayer.OwnLordsArray)
            {
                if (l.Id == lordId)
                {
                    lord = l;
                    break;
                }
            }
            if (lord == null)
            {
                return;
            }
            int prevLvl = lord.level;
            int newLvl = 0;
            foreach (KeyValuePair<int, LevelConfig> info in ConfigLord.LevelDictionary)
            {
                if (info.Value.Requirements.TotalExperience <= expAfterAdding)
                {
                    newLvl = info.Key;
                }
            }
            lord.AddExperiance(addedExperiance, newLvl);
            // Analytics and the popup fire only when the level rose from a non-zero level, so a
            // lord at level 0 gets no level-up notice. The inner check repeats the outer one.
            if (prevLvl < newLvl && prevLvl != 0)
            {
                FlurryController.Instance.LogGeneralLevelUp(newLvl);
                GoogleAnalytics.Instance.SendGeneralLevelUp(newLvl);
                if (newLvl > prevLvl)
                {
                    GeneralLevelUpPopup.Show(lord);
                }
            }
        }

        /// <summary>
        /// Runs once a lord's consumption progress reaches 1. If the lord's base is a BaseModel2
        /// with at least one microchip, one microchip is taken and the progress reset. Otherwise,
        /// including when the base lookup fails, the lord's skills get their hungry status updated
        /// instead.
        /// </summary>
        private static void TryConsumeMicrochips(LordInfo lord)
        {
            if (lord.ConsumesMicrochips)
            {
                BaseModel2 baseHolder = PlayerModel.CurrPlayer.GetBaseModel(lord.position.BaseId) as BaseModel2;
                if (baseHolder != null && baseHolder.EntitiesCountOnBase(EntityType.Microchip) > 0)
                {
                    baseHolder.SubtractEntitiesCountOnBase(EntityType.Microchip, 1);
                    lord.ResetMicrochipsConsumption();
                }
                else
                {
                    lord.UpdateHungryStatusForSkills();
                }
            }
        }

        /// <summary>
        /// Adds deltaTime times ConsumptionPerSecond to each consuming lord's progress every frame.
        /// At 0.5 per second the progress reaches 1 after about two seconds, whatever the frame
        /// rate.
        /// </summary>
        private static void UpdateMicrochipsConsuming()
        {
            foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLordsArray)
            {
                if (lord.ConsumesMicrochips)
                {
                    float delta = Time.deltaTime * lord.ConsumptionPerSecond;
                    lord.UpdateMicrochipsConsumption(delta);
                    if (lord.microchipConsumptionProgress >= 1)
                    {
                        TryConsumeMicrochips(lord);
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame entry point. Debug switch 20 stops training, microchip consumption and card
        /// expiry together, in that order.
        /// </summary>
        public static void Update()
        {
            if (DebugPanel.GetSwitchEnabled(20))
            {
                return;
            }
            GeneralTrainingController.Instance.Update();
            UpdateMicrochipsConsuming();
            UpdateCardsExpiring();
        }

        /// <summary>
        /// Debug switch 19 stops only card expiry, leaving training and microchips running.
        /// </summary>
        private static void UpdateCardsExpiring()
        {
            if (DebugPanel.GetSwitchEnabled(19))
            {
                return;
            }
            foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLords)
            {
                UpdateCardsExpiring(lord);
            }
        }

        /// <summary>
        /// Only lords located at a base lose cards. A durable card counts as expired once its
        /// EndTime is at or before the server tick. Expired cards are collected first and removed
        /// afterwards, so the holder is never changed while it is being indexed. The list is
        /// created only on the first expired card, so a frame with nothing expired allocates
        /// nothing. An expired OfficerModel is added back to the player's own cards.
        /// </summary>
        private static void UpdateCardsExpiring(LordInfo lord)
        {
            if (lord.position.Type != BaseLordLocation.LordsPositionType.BASE)
            {
                return;
            }
            List<DurableCardModel> cardsToRemove = null;
            for (int i = 0; i < lord.CardsHolder.Count; i++)
            {
                CardModel card = lord.CardsHolder.GetCardByInd(i);
                DurableCardModel durableCard = card as DurableCardModel;
                if (durableCard == null || durableCard.EndTime > AppGlobalVariables.ServerTick)
                {
                    continue;
                }
                if (cardsToRemove == null)
                {
                    cardsToRemove = new List<DurableCardModel>();
                }
                cardsToRemove.Add(durableCard);
            }
            if (cardsToRemove == null)
            {
                return;
            }
            foreach (DurableCardModel card in cardsToRemove)
            {
                lord.RemoveCard(card, AppGlobalVariables.ServerTick);
                if (card is OfficerModel)
                {
                    PlayerModel.GetPlayer(PlayerModel.CurrPlayer.Id).AddCard(card);
                }
            }
        }

        /// <summary>
        /// A reset is sent only for a lord found at a base; otherwise an error is logged and
        /// nothing is sent. On success, all of the player's skill buffs are removed and the reset
        /// price for the lord's level is taken from that base. The level is read when the response
        /// arrives. A generals sync is then requested.
        /// </summary>
        public static void ResetSkills(long lordId)
        {
            long baseId = -1;
            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId, false);
            if (lord != null && lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
            {
                baseId = lord.position.BaseId;
            }
            if (baseId == -1)
            {
                Debug.LogError("ResetSkills cant find general's baseid");
                return;
            }
            CommandData data = new CommandData(ServerCommand.ResetGeneralSkills);
            data.SetLong("lordId", lordId);
            NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData)
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    return;
                }
                BuffsController.RemoveAllSkillBuffs(PlayerModel.CurrPlayer.Id);
                SkillConfig.GetResetSkillsPrice(lord.level).SubtractFromPlayer(baseId, PlayerModel.CurrPlayer.Id, false);
                SyncCommand.SendUpdateGenerals(null);
            });
        }

        /// <summary>
        /// As in ResetSkills, a lord not at a base gets an error log, no request and no callback. A
        /// server error reports false. Success takes FirePrice from the lord's base, requests both
        /// a generals sync and a general sync, then reports true.
        /// </summary>
        public static void DismissCaptain(long lordId, Action<bool> OnDismissResponse)
        {
            long baseId = -1;
            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId, false);
            if (lord != null && lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
            {
                baseId = lord.position.BaseId;
            }
            if (baseId == -1)
            {
                Debug.LogError("General is not on base, firing can't be performed");
                return;
            }
            CommandData commandData = new CommandData(ServerCommand.FireGeneral);
            commandData.SetLong("lordId", lordId);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (OnDismissResponse != null)
                    {
                        OnDismissResponse(false);
                    }
                    return;
                }
                ConfigLord.FirePrice.SubtractFromPlayer(baseId, PlayerModel.CurrPlayer.Id, false);
                SyncCommand.SendUpdateGenerals(null);
                SyncCommand.Send(null);
                if (OnDismissResponse != null)
                {
                    OnDismissResponse(true);
                }
            });
        }

        /// <summary>
        /// The hire request always names the player's first base (index 0). On success the new
        /// general is built from the response's "lord" data and added locally. No price is
        /// subtracted here.
        /// </summary>
        public static void SendHireNewCaptain(EntityType capType, string name, Action<bool> onResponse)
        {
            CommandData commandData = new CommandData(ServerCommand.HireGeneral);
            commandData.SetInt("lordType", (int)capType);
            commandData.SetLong("baseId", PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
            commandData.SetString("lordName", name);
            NetworkCommandsProcessor.SendToServer(commandData, delegate(CommandData responseData, CommandData requestData)
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    return;
                }
                CommandData lord = responseData.GetCommandData("lord");
                LordInfo captain = new LordInfo(lord, PlayerModel.CurrPlayer.Id);
                PlayerModel.CurrPlayer.AddGeneral(captain);
                if (onResponse != null)
                {
                    onResponse(true);
                }
            });
        }

        /// <summary>
        /// Refuses with an alert while the fight scene cannot be loaded yet. The general is set in
        /// the arena controller before the request is sent, so it is already set when the response
        /// arrives.
        /// </summary>
        public static void EnterCaptainsFight(long capId)
        {
            if (!DLC.IsSceneLoadingAvailable("fight"))
            {
                PopUpController.Instance.showAlertWithMessageKey("GAME_SCENE_IS_STILL_LOADING");
                return;
            }
            ArenaController.SetGeneralForBattle(capId);
            CommandData data = new CommandData(ServerCommand.EnterGeneralsBattle);
            data.SetLong("lordId", capId);
            NetworkCommandsProcessor.SendToServer(data, OnEnterGeneralsBattleResponse);
        }

        /// <summary>
        /// Handles only the error case: it shows the error key as an alert, and for NOT_IN_BATTLE
        /// it also requests the hangar lords list.
        /// </summary>
        private static void OnEnterGeneralsBattleResponse(CommandData responseData, CommandData requestData)
        {
            string error = NetworkCommandsProcessor.GetError(responseData);
            if (!string.IsNullOrEmpty(error))
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                if (error == "NOT_IN_BATTLE")
                {
                    NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.HangarGetLords));
                }
            }
        }

        /// <summary>
        /// On success the rename price is charged from the first base (index 0), then the local
        /// lord gets the new name. The price is chosen when the response arrives.
        /// </summary>
        public static void ChangeName(long capId, string newName, Action<bool> onResponse)
        {
            CommandData data = new CommandData(ServerCommand.HangarChangeLordname);
            data.SetLong("lordId", capId);
            data.SetString("name", newName);
            NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData)
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }
                    return;
                }
                EntityContainer changeGeneralNamePrice = GetChangeGeneralNamePrice();
                changeGeneralNamePrice.SubtractFromPlayer(PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id, false);
                LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(capId, false);
                lord.ChangeName(newName);
                if (onResponse != null)
                {
                    onResponse(true);
                }
            });
        }

        /// <summary>
        /// Charges PriceWithScience when all of ChangeNameConfig's science requirements are
        /// studied, and PriceWithoutScience otherwise.
        /// </summary>
        public static EntityContainer GetChangeGeneralNamePrice()
        {
            return (!ScienceService.AreSciencesStudied(ConfigLord.ChangeNameConfig.ScienceRequirements)) ? ConfigLord.ChangeNameConfig.PriceWithoutScience : ConfigLord.ChangeNameConfig.PriceWithScience;
        }
    }
}
