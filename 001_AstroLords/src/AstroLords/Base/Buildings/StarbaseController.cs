/*
 * Keeps a client-side starbase model in step with server time and sends starbase commands to the
 * server. Update is meant to be called repeatedly. It finishes repairs whose end time has passed,
 * completes an on/off switch once its end tick is behind, and removes expired durable cards,
 * handing expired officers back to the player. Each Send method builds a CommandData, sends it,
 * and only when the response carries no error applies the matching local change, such as cost
 * subtraction, card moves or switch timing. The optional callback runs in either case. Several of
 * them show WaitingTimerPopup after sending and hide it in the response handler.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Player;
using AstroLords.Buffs;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain.Config;
using AstroLords.Cards;


namespace AstroLords.Base.Buildings
{
    class StarbaseController
    {
        /// <summary>
        /// Runs the three time checks for one starbase against AppGlobalVariables.ServerTick.
        /// Nothing here advances the tick, so a call changes nothing unless some end time is
        /// already past.
        /// </summary>
        public static void Update(StarbaseModel starbase)
        {
            UpdateRepairing(starbase);
            UpdateSwitching(starbase);
            UpdateCardsExpiring(starbase);
        }

        static void UpdateCardsExpiring(StarbaseModel starbase)
        {
            // Expired cards are gathered first and removed in a second loop, so CardsHolder is not
            // modified while it is being enumerated. The list is created only when the first
            // expired card is found, so a call with nothing expired allocates nothing.
            List<DurableCardModel> cardsToRemove = null;

            foreach (CardModel card in starbase.CardsHolder)
            {
                DurableCardModel durableCard = card as DurableCardModel;
                // Expiry is inclusive: a card with EndTime 500 is removed at tick 500. Cards that
                // are not DurableCardModel never expire here.
                if (durableCard == null || durableCard.EndTime > AppGlobalVariables.ServerTick)
                    continue;
                
                if (cardsToRemove == null)
                    cardsToRemove = new List<DurableCardModel>();
                cardsToRemove.Add(durableCard);
            }

            if (cardsToRemove == null)
                return;

            foreach (DurableCardModel cardToRemove in cardsToRemove)
            {
                starbase.RemoveCard(cardToRemove.id, AppGlobalVariables.ServerTick);
                // Only officers go back into the player's card collection after removal from the
                // starbase. Other expired durable cards are simply dropped.
                if (cardToRemove is OfficerModel)
                    PlayerModel.GetPlayer(starbase.PlayerId).AddCard(cardToRemove);
            }
        }

        static void UpdateSwitching(StarbaseModel starbase)
        {
            // The comparison is strict, unlike card expiry: a switch ending at tick 1000 completes
            // at tick 1001, not 1000.
            if (starbase.Switch.Switching && starbase.Switch.SwitchingEndTime < AppGlobalVariables.ServerTick)
                starbase.CompleteSwitch();
        }

        static void UpdateRepairing(StarbaseModel starbase)
        {
            // One index walks cannons first, then radars. With 3 cannons and 2 radars, i = 0..2
            // reads cannons 0..2, and i = 3..4 reads radars 0..1 through i - CannonsCount.
            for (int i = 0; i < starbase.CannonsCount + starbase.RadarsCount; i++) {
                IReadonlyStarbaseEquipmentModel cannon = i < starbase.CannonsCount ? (IReadonlyStarbaseEquipmentModel)starbase.GetCannonByIndex(i) : starbase.GetRadarByIndex(i - starbase.CannonsCount);
                // The read-only interface is cast to the mutable model to read repairing and call
                // FinishRepairing. The as-cast yields null for any other implementation.
                StarbaseEquipmentModel starbaseEquipment = cannon as StarbaseEquipmentModel;
                if (starbaseEquipment.repairing)
                {
                    if (starbaseEquipment.GetEndRepairingTime < AppGlobalVariables.ServerTick)
                        starbaseEquipment.FinishRepairing();
                }
            }
        }

        /// <summary>
        /// Starts a timed repair of the cannon or radar at equipmentIndex. The index is written
        /// with SetLong here, whereas the instant-repair request writes it with SetInt.
        /// </summary>
        public static void SendRepairEqipment(bool isCannon, long baseId, long playerId, int equipmentIndex,
            NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {

            CommandData commandData =  new CommandData(isCannon ? ServerCommand.StarbaseRepairCannon : ServerCommand.StarbaseRepairRadar);
            commandData.SetLong("baseId", baseId);
            commandData.SetLong("index", equipmentIndex);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                WaitingTimerPopup.Hide();

                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    // On success the server returns a data object whose startDate and endDate
                    // become the repair window. UpdateRepairing later finishes the repair once
                    // ServerTick passes endDate.
                    CommandData details = responseData.GetCommandData("data");
                    long startDate = details.GetLong("startDate");
                    long endDate = details.GetLong("endDate");

                    // Player, base and starbase are looked up again by id inside the callback, so
                    // the change lands on whatever models exist when the response arrives.
                    PlayerModel player = PlayerModel.GetPlayer(playerId);
                    BaseModel2 baseModel = (BaseModel2)player.GetBaseModel(baseId);
                    StarbaseModel starbase = (StarbaseModel)baseModel.Starbase;

                    StarbaseEquipmentModel starbaseEquipment;
                    if (isCannon)
                        starbaseEquipment = starbase.GetCannonByIndex(equipmentIndex) as StarbaseEquipmentModel;
                    else
                        starbaseEquipment = starbase.GetRadarByIndex(equipmentIndex) as StarbaseEquipmentModel;
                    starbaseEquipment.StartRepairing(startDate, endDate);

                    // The credit and mineral costs come from the equipment's own
                    // repairRequirementInfo, not from the response, and are subtracted only after
                    // a successful reply.
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Credits, starbaseEquipment.repairRequirementInfo.credits);
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Minerals, starbaseEquipment.repairRequirementInfo.minerals);
                }

                // The callback also runs after an error, receiving the raw response and request.
                if (onResponse != null)
                    onResponse(responseData, requestData);

            });
            // The popup is shown after SendToServer returns and is hidden at the start of the
            // response handler.
            WaitingTimerPopup.Show();
        }

        /// <summary>
        /// Finishes a repair at once. The Deuterium cost is the price passed by the caller and is
        /// subtracted locally on success; the response is not read for any amount.
        /// </summary>
        public static void SendRepairEquipmentInstantly(bool isCannon, int equipmentInd, long baseId, long playerId, int price, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            CommandData commandData = new CommandData(isCannon ? ServerCommand.FinishRepairingCannonInstantly : ServerCommand.FinishRepairingRadarInstantly);
            commandData.SetLong("baseId", baseId);
            commandData.SetInt("index", equipmentInd);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                WaitingTimerPopup.Hide();

                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    BaseModel2 baseModel = (BaseModel2)PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
                    StarbaseModel starbase = (StarbaseModel)baseModel.Starbase;
                    // These are direct casts, so equipment that is not a StarbaseEquipmentModel
                    // throws InvalidCastException here instead of yielding null.
                    StarbaseEquipmentModel starbaseEquipment = isCannon ? (StarbaseEquipmentModel)starbase.GetCannonByIndex(equipmentInd) : (StarbaseEquipmentModel)starbase.GetRadarByIndex(equipmentInd);
                    starbaseEquipment.FinishRepairing();

                    baseModel.SubtractEntitiesCountOnBase(EntityType.Deuterium, price);
                }

                if (onResponse != null)
                {
                    onResponse(responseData, requestData);
                }
            });

            WaitingTimerPopup.Show();
        }

        /// <summary>
        /// Requests turning the starbase on or off. The accelerated flag is always sent as false,
        /// because acceleration goes through SendStarbaseAccelerateSwitchingState. No waiting popup
        /// is shown.
        /// </summary>
        public static void SendStarbaseSwitchState(long baseId, long playerId, bool enable, Action<bool> onResponse = null)
        {
            CommandData commandData = new CommandData(ServerCommand.StarbaseSwitchState);
            commandData.SetLong("baseId", baseId);
            commandData.SetBool("enable", enable);
            commandData.SetBool("accelerated", false);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                // Success is read before the error check, and the callback receives this flag
                // whether or not an error was shown.
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    long serverTick = responseData.GetLong("servt");
                    // The switch end tick is the server tick from the response plus the configured
                    // duration. For example, servt 10000 with enablingTime 300 gives Begin(10300),
                    // and UpdateSwitching completes the switch once the tick exceeds 10300.
                    long busyTime = enable ? StarbaseConfig.Instance.enablingTime : StarbaseConfig.Instance.disablingTime;

                    PlayerModel player = PlayerModel.GetPlayer(playerId);
                    StarbaseSwitch starbaseSwitch = (StarbaseSwitch)((StarbaseModel)player.GetBaseModel(baseId).Starbase).Switch;
                    starbaseSwitch.Begin(serverTick + busyTime);
                }

                if (onResponse != null)
                    onResponse(success);
            });
        }

        /// <summary>
        /// Acceleration always uses acceleratedDisablingTime and the Deuterium part of
        /// disablingAccelerationPrice, whichever direction the switch is going.
        /// </summary>
        public static void SendStarbaseAccelerateSwitchingState(long baseId, long playerId, Action<bool> onResponse = null)
        {
            CommandData commandData = new CommandData(ServerCommand.StarbaseAccelerateSwitchState);
            commandData.SetLong("baseId", baseId);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    long acceleratedBusyTime = StarbaseConfig.Instance.acceleratedDisablingTime;
                    int instantActionPrice = StarbaseConfig.Instance.disablingAccelerationPrice.Deuterium;

                    BaseModel2 baseModel = (BaseModel2)PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Deuterium, instantActionPrice);

                    long serverTick = responseData.GetLong("servt");
                    StarbaseSwitch starbaseSwitch = (StarbaseSwitch)baseModel.Starbase.Switch;
                    // The new end tick is servt plus the accelerated duration. It is passed to
                    // Accelerate rather than Begin, so the switch already in progress is
                    // shortened.
                    starbaseSwitch.Accelerate(serverTick + acceleratedBusyTime);
                }

                if (onResponse != null)
                    onResponse(success);
            });
        }

        public static void SendSetCard(long cardId, long baseId, long playerId, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            // The card is read from the player's collection before sending, because its
            // EnhancementCardType goes into the request. If the card is not there, this line fails
            // before any request is made.
            CardModel card = PlayerModel.GetPlayer(playerId).GetCard(cardId);
            CommandData commandData = new CommandData(ServerCommand.StarbaseSetCard);
            commandData.SetLong("baseId", baseId);
            commandData.SetLong("cardId", cardId);
            commandData.SetInt("type", (int)card.EnhancementCardType);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    long serverTick = responseData.GetLong("servt");
                    // On success the card moves from the player's collection onto the starbase,
                    // stamped with the server tick. Its buffs are registered under
                    // BaseView2.ShownPlayer.Id, not under the playerId argument.
                    PlayerModel.GetPlayer(playerId).RemoveCard(cardId);

                    IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
                    StarbaseModel starbase = (StarbaseModel)baseModel.Starbase;
                    starbase.AddCard(card, serverTick);
                    BuffsController.AddCardBuffsOnStarbase(card, starbase, BaseView2.ShownPlayer.Id);
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        public static void SendUnsetCard(long cardId, long baseId, long playerId, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            // The base model is fetched before sending and captured by the callback, unlike
            // SendSetCard, which looks it up again inside its callback.
            IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
            CardModel card = baseModel.Starbase.CardsHolder.GetCard(cardId);

            CommandData commandData = new CommandData(ServerCommand.StarbaseUnsetCard);
            commandData.SetLong("baseId", baseId);
            commandData.SetLong("cardId", cardId);
            commandData.SetInt("type", (int)card.EnhancementCardType);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    long serverTick = responseData.GetLong("servt");
                    StarbaseModel starbase = (StarbaseModel)baseModel.Starbase;
                    starbase.RemoveCard(cardId, serverTick);
                    // Buffs are removed by shown player id and card id before the card object
                    // captured above is returned to the player's collection.
                    BuffsController.RemoveCardBuffsFromStarbase(BaseView2.ShownPlayer.Id, cardId);
                    PlayerModel.GetPlayer(playerId).AddCard(card);
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        public static void SendApplyContract(long officerId, long contractId, long baseId, long playerId, long generalId = -1, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            // The officer's location decides the command. Found in the hangar gives
            // HangarApplyContractStore. Found on the starbase gives StarbaseApplyContract, which
            // wins even if the officer is also in the hangar because that check is applied last.
            // Found in neither is treated as assigned to a general and gives
            // HangarApplyContractLord.
            bool officerIsInHangar = PlayerModel.GetPlayer(playerId).GetCard(officerId) != null;
            bool officerIsOnStarbase = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase.CardsHolder.GetCard(officerId) != null;
            bool officerIsOnGeneral = !(officerIsInHangar || officerIsOnStarbase);
            
            ServerCommand serverCommand = ServerCommand.HangarApplyContractStore;
            if (officerIsOnGeneral) serverCommand = ServerCommand.HangarApplyContractLord;
            if (officerIsOnStarbase) serverCommand = ServerCommand.StarbaseApplyContract;

            CommandData commandData = new CommandData(serverCommand);
            // Requests for an officer on a general carry lordId, which is generalId with a default
            // of -1; all other requests carry baseId.
            if (officerIsOnGeneral) commandData.SetLong("lordId", generalId);
            else                    commandData.SetLong("baseId", baseId);
            commandData.SetLong("contractId", contractId);
            commandData.SetLong("officerId", officerId);

            NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
            {
                WaitingTimerPopup.Hide();

                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                {
                    // On success the officer is looked up again in the same location chosen before
                    // sending. The contract card is then taken from the player's collection,
                    // applied to the officer and removed from the player's cards.
                    OfficerModel card;
                    if(officerIsOnGeneral)
                        card = PlayerModel.GetPlayer(playerId).GetGeneralById(generalId, false).GetCard(officerId) as OfficerModel;
                    else if (officerIsOnStarbase)
                        card = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase.CardsHolder.GetCard(officerId) as OfficerModel;
                    else
                        card = PlayerModel.GetPlayer(playerId).GetCard(officerId) as OfficerModel;

                    ContractModel contract = PlayerModel.GetPlayer(playerId).GetCard(contractId) as ContractModel;
                    card.ApplyContract(contract);
                    PlayerModel.GetPlayer(playerId).RemoveCard(contractId);
                    if(officerIsOnStarbase)
                        BindingHangarModel.Instance.CurrentStarBase = BindingHangarModel.Instance.CurrentStarBase;
                }

                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
            WaitingTimerPopup.Show();
        }
    }
}
