/*
 * Sends hangar and starbase requests to the server and applies the replies to one shared hangar
 * model. Captain card changes are built as command data and sent through NetworkCommandsProcessor.
 * On success, the player model is updated using the server time in "servt". On failure, an alert
 * shows the error key, and the caller's callback gets the success flag in both cases. Starbase
 * actions use the base and player that BaseView2 is showing, and their handlers call UpdateStabase
 * so bound views redraw. Each base load reruns GetStarBase to choose which starbase the model
 * holds.
 */
namespace AstroLords.Services
{
    using AstroLords.Base.Buildings;
    using AstroLords.Base.Buildings.Starbase;
    using AstroLords.Cards;
    using AstroLords.Commands;
    using AstroLords.Commands.Hangar;
    using AstroLords.Domain;
    using AstroLords.Domain.Base;
    using AstroLords.Domain.Hangar.Starbase;
    using AstroLords.Player;
    using AstroLords.UI;
    using AstroLords.UI.Hangar;
    using Assets.Scripts.AstroLords.Config;
    using Assets.Scripts.AstroLords.Net;
    using Assets.Scripts.Base.Logic;
    using Astrolords.Datatypes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Used as a process-wide singleton; the constructor subscribes to base loading, so Dealloc is
    /// what detaches it.
    /// </summary>
    public class HangarService : BaseAppService
    {
        public HangarService()
        {
            // Binds to the shared hangar model instance, so every reader of Model sees the same
            // object this service mutates.
            this._model = BindingHangarModel.Instance;
            // Every base load triggers OnBaseLoad, which reruns GetStarBase; Dealloc removes this
            // handler.
            BaseModel.OnLoadBases += this.OnBaseLoad;
        }

        public override void Dealloc()
        {
            BaseModel.OnLoadBases -= this.OnBaseLoad;
            base.Dealloc();
        }

        /// <summary>
        /// Coroutine that waits for the end of the current frame before rebuilding the store; it
        /// only runs if started through a MonoBehaviour's StartCoroutine.
        /// </summary>
        private IEnumerator WaitingAndGetStore()
        {
            yield return new WaitForEndOfFrame();
            this.UpdateStore();
        }

        /// <summary>
        /// The static initializer builds the instance when the type is first used, which also runs
        /// the constructor's event subscription.
        /// </summary>
        static readonly HangarService SingletonInstance = new HangarService();
        /// <summary>
        /// Raised by UpdateGeneral after the hangar info has been rebuilt from the shown player.
        /// </summary>
        public static event Action OnGetHangarResponseHandler;
        public static HangarService Instance
        {
            get
            {
                return SingletonInstance;
            }
        }

        public ExtendedHangarModel Model
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Picks both the server command and the id key from the card kind. For example, an Officer
        /// card with inApply false gives HangarUnsetOfficer with "officerId" set to card.id. Any
        /// kind other than Improve or Officer is treated as an artifact. "lordId" is set in every
        /// case.
        /// </summary>
        private static CommandData GetChangeCardCommandData(LordInfo inLord, CardModel card, bool inApply)
        {
            ServerCommand serverCommand;
            if (card.EnhancementCardType == EntityType.Improve)
            {
                serverCommand = inApply ? ServerCommand.HangarSetImprove : ServerCommand.HangarUnsetImprove;
            }
            else if (card.EnhancementCardType == EntityType.Officer)
            {
                serverCommand = inApply ? ServerCommand.HangarSetOfficer : ServerCommand.HangarUnsetOfficer;
            }
            else
            {
                serverCommand = inApply ? ServerCommand.HangarSetArtifact : ServerCommand.HangarUnsetArtifact;
            }

            CommandData commandData = new CommandData(serverCommand);
            commandData.SetLong("lordId", inLord.Id);
            if (card.EnhancementCardType == EntityType.Improve)
            {
                commandData.SetInt("impId", card.id);
            }
            else if (card.EnhancementCardType == EntityType.Officer)
            {
                commandData.SetInt("officerId", card.id);
            }
            else
            {
                commandData.SetInt("artId", card.id);
            }
            return commandData;
        }

        /// <summary>
        /// Sends one set or unset command; the reply goes to OnGeneralControllerEnhancementChanged,
        /// which updates the player model and then calls onResponse.
        /// </summary>
        public AsyncToken ApplyCardOnCaptain(LordInfo inLord, CardModel card, bool inApply, Action<bool> onResponse = null)
        {
            return NetworkCommandsProcessor.SendToServer(GetChangeCardCommandData(inLord, card, inApply), delegate(CommandData responseData, CommandData requestData)
            {
                OnGeneralControllerEnhancementChanged(responseData, card, inLord, inApply, onResponse);
            }
            );
        }

        /// <summary>
        /// Builds one command per card and sends them together as a single array.
        /// </summary>
        public AsyncToken ApplyCardsOnCaptain(LordInfo inLord, List<CardModel> cards, bool inApply, Action<bool> onResponse = null)
        {
            ArrayList commandArray = new ArrayList();
            foreach (CardModel card in cards)
            {
               commandArray.Add(GetChangeCardCommandData(inLord, card, inApply));
            }
            return NetworkCommandsProcessor.SendToServer(commandArray, delegate(CommandData responseData, CommandData requestData)
            {
                // One success flag covers the whole batch. On success, every card in the list is
                // set or unset on the lord using the same server time. On failure, no card is
                // changed and one alert is shown.
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (success)
                {
                    long lordChangedDate = responseData.GetLong("servt");
                    foreach (CardModel card in cards)
                    {
                        if (inApply)
                        {
                            PlayerModel.SetCardOnGeneral(card.id, inLord.Id, lordChangedDate);
                        }
                        else
                        {
                            PlayerModel.UnsetCardFromGeneral(card, inLord.Id, lordChangedDate);
                        }
                    }
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }
                if (onResponse != null)
                {
                    onResponse(success);
                }
            }
            );
        }

        /// <summary>
        /// Handles the reply for a single card change; onResponse, when given, runs on both success
        /// and failure.
        /// </summary>
        private static void OnGeneralControllerEnhancementChanged(CommandData responseData, CardModel card, LordInfo inLord, bool inApply, Action<bool> onResponse)
        {
            bool success = NetworkCommandsProcessor.GetSuccess(responseData);
            if (success)
            {
                long lordChangedDate = responseData.GetLong("servt");

				// A slot wrapping an enhancement is unwrapped, so the player model receives the id
				// of the held enhancement rather than the slot.
				if (card is EnhancementSlot)
				{
					card = (card as EnhancementSlot).enhancement;
				}

                if (inApply)
                {
                    PlayerModel.SetCardOnGeneral(card.id, inLord.Id, lordChangedDate);
                }
                else
                {
                    PlayerModel.UnsetCardFromGeneral(card, inLord.Id, lordChangedDate);
                }
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
            }
            if (onResponse != null)
            {
                onResponse(success);
            }
        }

        /// <summary>
        /// Executes the learn command and, when it responds, OnSkillLearned refreshes the starbase
        /// model.
        /// </summary>
        public virtual AsyncToken hangarLearnLordSkill(LordInfo inLord, SkillInfo inSkill)
        {
            return (Command.Execute(new HangarLearnLordSkill(inLord, inSkill))).AddResponder(new Responder(OnSkillLearned));
        }

        private void OnSkillLearned(Response response)
        {
            HangarService.Instance.UpdateStabase();
        }

        public virtual AsyncToken hangarBuyPremiumShip(LordInfo inLord)
        {
            CommandData commandData = new CommandData(ServerCommand.BuyPremiumShip);
            commandData.SetLong("lordId", inLord.Id);
            // The response handler reads "lordId" back from this request to find which lord bought
            // the ship.
            return NetworkCommandsProcessor.SendToServer(commandData, OnPremiumShipBought);
        }

        private void OnPremiumShipBought(CommandData responseData, CommandData requestData)
        {
            string error = NetworkCommandsProcessor.GetError(responseData);
            // Any error other than ErrorCodes.None shows an alert and stops here, so no deuterium
            // is deducted and the ship stays unchanged.
            if (error != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                return;
            }

            int lordId = requestData.GetInt("lordId");

            // Finds the buyer by id among the lords listed on the base in the model.
            LordInfo lord = null;
            foreach (LordInfo lordOnBase in _model.lordsOnBase)
            {
                if (lordOnBase.Id == lordId)
                {
                    lord = lordOnBase;
                    break;
                }
            }

            // Deducts the premium price locally from the player's deuterium; the price comes from
            // the ship config of the lord's best piloting skill.
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, lord.BestPilotingSkill.ShipConfig.PremiumShipPrice.Deuterium);

            lord.MakeShipPremium();
            // After marking the ship premium, requests a generals sync whose callback refreshes
            // the captain in the hangar UI.
            SyncCommand.SendUpdateGenerals(HangarUiController.UpdateCaptainInOldHangar);
        }

        public void DamageCannon(int cannonIndex)
        {
            Command.Execute(new StarbaseDamageCannonCommand(BaseView2.ShownBaseId, cannonIndex));
        }

        public void DamageRadar(int radarIndex)
        {
            Command.Execute(new StarbaseDmageRadarCommand(BaseView2.ShownBaseId, radarIndex));
        }

        private void OnBaseLoad()
        {
            this.GetStarBase();
        }

        /// <summary>
        /// isApply on the slot selects set or unset; the request targets the base and player
        /// currently shown.
        /// </summary>
        public void StarbaseChangeCard(EnhancementSlot enhancementSlot, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            if (enhancementSlot.isApply)
            {
                StarbaseController.SendSetCard(enhancementSlot.id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, onResponse);
            }
            else
            {
                StarbaseController.SendUnsetCard(enhancementSlot.id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, onResponse);
            }
        }

        public void OnUpgradeStarbaseClick()
        {
            BuildingModificationConveyorController.SendUpgradeBuilding(_model.CurrentStarBase.id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, null);
        }

        /// <summary>
        /// When accelerate is true, enable is ignored and an accelerate-switching request is sent
        /// instead of a plain state switch.
        /// </summary>
        public void OnHideClick(bool enable, bool accelerate, Action<bool> onResponse)
        {
            if (!accelerate)
            {
                StarbaseController.SendStarbaseSwitchState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, enable, onResponse);
            }
            else
            {
                StarbaseController.SendStarbaseAccelerateSwitchingState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, onResponse);
            }
        }



        /// <summary>
        /// The sign of quantity selects the command. A value of 0 or more sets weaponType with that
        /// quantity. A negative value, such as -3, sends StarbaseUnSetWeaponCommand with -3 and no
        /// weapon type.
        /// </summary>
        public AsyncToken SetStarbaseWeapon(long baseId, int index, EntityType weaponType, int quantity)
        {
            if (quantity >= 0)
            {
                return Command.Execute(new StarbaseSetWeaponCommand(baseId, index, weaponType, quantity)
                    ).AddResponderWithCommand<StarbaseSetWeaponCommand>(OnStarbaseSetWeaponResponse);
            }
            else
            {
                return Command.Execute(new StarbaseUnSetWeaponCommand(baseId, index, quantity))
                    .AddResponderWithCommand<StarbaseUnSetWeaponCommand>(OnStarbaseUnSetWeaponResponse);
            }
        }

        public void RepairRadar(long baseId, int index)
        {
            // The first argument is false for radars and true for cannons; the same convention
            // holds for instant repairs.
            StarbaseController.SendRepairEqipment(false, baseId, BaseView2.ShownPlayer.Id, index, OnRepairRadarResponse);
        }

        public void RepairCannon(long baseId, int index)
        {
            StarbaseController.SendRepairEqipment(true, baseId, BaseView2.ShownPlayer.Id, index, OnRepairCannonResponse);
        }

        public void RepairCannonInstantly(int cannonInd, long baseId, int price)
        {
            StarbaseController.SendRepairEquipmentInstantly(
                true, cannonInd, baseId, BaseView2.ShownPlayer.Id, price, OnInstantRepairCannonResponse);
        }
        private void OnInstantRepairCannonResponse(CommandData responseData, CommandData requestData)
        {
            OnInstantRepairEquipmentResponse(true, responseData, requestData);
        }

        public void RepairRadarInstantly(int radarInd, long baseId, int price)
        {
            StarbaseController.SendRepairEquipmentInstantly(
                false, radarInd, baseId, BaseView2.ShownPlayer.Id, price, OnInstantRepairRadarResponse);
        }
        private void OnInstantRepairRadarResponse(CommandData responseData, CommandData requestData)
        {
            OnInstantRepairEquipmentResponse(false, responseData, requestData);
        }

        /// <summary>
        /// Hides the waiting timer popup first, so it closes on error too. Any non-empty error is
        /// shown as an alert, and the starbase is left untouched. Otherwise the starbase model is
        /// rebuilt and views are notified.
        /// </summary>
        private void OnInstantRepairEquipmentResponse(bool isCannon, CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (!String.IsNullOrEmpty(NetworkCommandsProcessor.GetError(responseData)))
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                return;
            }
            int baseId = requestData.GetInt("baseId");
            int index = requestData.GetInt("index");
            UpdateStabase();
        }

        /// <summary>
        /// Replaces CurrentStarBase with a new StarBaseInfo built from the shown base and player
        /// ids. Code still holding the previous object does not see the new one.
        /// </summary>
        public void UpdateMeliorsStarbaseModelFromNormalModel()
        {
            _model.CurrentStarBase = new StarBaseInfo(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
        }

        /// <summary>
        /// Destroys any previously built alien starbase, so only one such copy is held at a time.
        /// </summary>
        public void GetStarBase()
        {
            if (_aliensStarbase != null)
            {
                _aliensStarbase.Destroy();
                _aliensStarbase = null;
            }

            // For an alien base view, the starbase and base info are built from BaseView2's shown
            // base; otherwise they come from BasesService's current base.
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
            {
                this.UpdateMeliorsStarbaseModelFromNormalModel();
                _model.CurrentBaseInfo = new BaseInfo(
                    BaseView2.ShownBaseId,
                    BaseView2.ShownBase.Index,
                    BaseView2.ShownBase.Name,
                    BaseView2.ShownBase.Type,
                    new BaseLocationInfo(BaseView2.ShownBase.Location.Longitude,
                                         BaseView2.ShownBase.Location.Latitude));
                // Keeps the built starbase so the next GetStarBase call can destroy it.
                _aliensStarbase = _model.CurrentStarBase;

            }
            else
            {
                _model.CurrentStarBase = BasesService.instance.CurrentStarBase;
                _model.CurrentBaseInfo = BasesService.instance.CurrentBase;
            }

            // Buffs are refreshed only when a hangar controller exists.
            if (HangarFacade.controller != null)
            {
                _model.CurrentStarBase.RefreshStarbaseBuffs();
                this.Model.CurrentStarBase = _model.CurrentStarBase;
            }
        }

        /// <summary>
        /// Reads the cannon from BaseView2's shown base. If it already holds the same weapon type,
        /// the quantities add up; otherwise the load is replaced. For example, 5 of type A plus a
        /// set of 3 A gives 8, while a set of 3 B gives 3 B.
        /// </summary>
        private void OnStarbaseSetWeaponResponse(StarbaseSetWeaponCommand command)
        {
            StarbaseCannonModel cannon = BaseView2.ShownBase.Starbase.GetCannonByIndex(command.index) as StarbaseCannonModel;
            cannon.SetWeapon(command.weaponType, cannon.weaponType == command.weaponType ? cannon.quantity + command.quantity : command.quantity);
            UpdateStabase();
        }

        /// <summary>
        /// Keeps the cannon's current weapon type and subtracts the command's quantity from its
        /// count.
        /// </summary>
        private void OnStarbaseUnSetWeaponResponse(StarbaseUnSetWeaponCommand command)
        {
            StarbaseCannonModel cannon = BaseView2.ShownBase.Starbase.GetCannonByIndex(command.index) as StarbaseCannonModel;
            cannon.SetWeapon(cannon.weaponType, cannon.quantity - command.quantity);
            UpdateStabase();
        }

        private void OnRepairCannonResponse(CommandData responseData, CommandData requestData)
        {
            // Errors are detected by the presence of an "error" key and shown as a server error
            // message; the cannon is then left unchanged.
            if (responseData.ContainsKey("error"))
            {
                PopUpController.Instance.showAlertWithServerErrorMessage(responseData.GetString("error"));
                return;
            }
            int index = requestData.GetInt("index");
            CommandData data = responseData.GetCommandData("data");
            // The repair window comes from the response's "data" block and is applied to the
            // cannon at the index sent in the request.
            long startDate = data.GetLong("startDate");
            long endDate = data.GetLong("endDate");
            StarbaseCannonModel cannonModel = _model.CurrentStarBase.GetCannonByIndex(index) as StarbaseCannonModel;
            cannonModel.StartRepairing(startDate, endDate);
            UpdateStabase();
        }

        private void OnRepairRadarResponse(CommandData responseData, CommandData requestData)
        {
            // Returns early when ShowErrorIfExists reports an error, so a failed request never
            // starts a repair timer.
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            int index = requestData.GetInt("index");
            CommandData data = responseData.GetCommandData("data");
            long startDate = data.GetLong("startDate");
            long endDate = data.GetLong("endDate");
            StarbaseRadarModel radarModel = _model.CurrentStarBase.GetRadarByIndex(index) as StarbaseRadarModel;
            radarModel.StartRepairing(startDate, endDate);
            UpdateStabase();
        }

        /// <summary>
        /// Rebuilds the starbase model before notifying views. The null checks guard only the
        /// dataChanged notification.
        /// </summary>
        public void UpdateStabase()
        {
            UpdateMeliorsStarbaseModelFromNormalModel();
            if (_model != null && _model.currentStarBaseProperty != null)
            {
                _model.currentStarBaseProperty.dataChanged();
            }
        }

        private void resultResponse(Response response)
        {
            this.GetStarBase();
        }

        /// <summary>
        /// Refreshes the active hangar popup when a UI controller exists, and does nothing
        /// otherwise.
        /// </summary>
        public static void OnShipBotsChanged(int inAddedToShipMinibots)
        {
            if (HangarFacade.uiController != null)
            {
                HangarFacade.uiController.updateActivePopUp();
            }
        }

        public static void OnShipBotsChangedFail(ServiceException inException)
        {
            UnityEngine.Debug.Log("Ship minibots changing failed");
        }

        /// <summary>
        /// The contract's officer counts as deployed when the current lord already has that
        /// officer. In that case the lord's id is sent; otherwise -1 is sent, including when no
        /// lord is selected.
        /// </summary>
        public virtual void applyContract(ContractSlot inCntract, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {

            OfficerModel officer = inCntract.officerSlot.enhancement as OfficerModel;
            bool isOfficerDeployed = (_model.currentLord != null ? _model.currentLord.GetOfficer(officer.id) != null : false);
            // The base id here comes from BasesService's current base, not from BaseView2.
            StarbaseController.SendApplyContract(officer.id, inCntract.id, BasesService.instance.CurrentBase.id, BaseView2.ShownPlayer.Id,
                isOfficerDeployed ? _model.currentLord.Id : -1, onResponse);
        }

        public virtual void hangarChangeLordName(string inName)
        {
            // Both outcomes end in UpdateGeneralName on the same singleton instance, so the name
            // shown is refreshed either way.
            CaptainPopup.ChangeCaptainName(_model.currentLord.Id, delegate(bool success)
            {
                if (!success)
                {
                    HangarService.Instance.UpdateGeneralName();
                }
                else
                {
                    this.UpdateGeneralName();
                }
            });
        }

        public void UpdateGeneralName()
        {
            // Assigns currentLord to itself; any effect comes from the setter of currentLord.
            _model.currentLord = _model.currentLord;
        }

        public void UpdateStore()
        {
            // storeInfo must be assigned first, because the storage struct is generated from it.
            _model.storeInfo = new StoreInfo(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
            _model.storageStruct = HangarFactory.Instance.generateStorageStructFromStore(_model.storeInfo);

            if (HangarFacade.uiController != null)
            {
                HangarFacade.uiController.updateActivePopUp();
            }
        }

        /// <summary>
        /// Domain update requests refresh only the hangar and lord, not the store.
        /// </summary>
        public override void updateDomainRequest()
        {
            Debug.Log("updateDomainRequest()");
            UpdateGeneral();
        }

        public void updateHangarAndStore()
        {
            UpdateGeneral();
            UpdateStore();
        }

        public void UpdateGeneral()
        {
            // Rebuilds hangar info for the shown player, notifies lord bindings, then updates the
            // ship and the hangar view, in that order.
            _model.hangarInfo = HangarInfo.CreateFromPlayer(BaseView2.ShownPlayer.Id);
            _model.currentLordProperty.dataChanged();
            HangarFacade.uiController.updateShip();
            HangarView.Init();

            // The null check avoids invoking the event when nothing has subscribed.
            if (HangarService.OnGetHangarResponseHandler != null)
            {
                HangarService.OnGetHangarResponseHandler();
                
            }
			hangarProtectionButtons.Instance.Init ();
        }

        private void OnGetStoreFail(ServiceException exception)
        {
            this.OnFail(exception);
        }

        /// <summary>
        /// Starbase built for an alien base view; held only so GetStarBase can destroy it before
        /// building the next one.
        /// </summary>
        private StarBaseInfo _aliensStarbase;
        private readonly ExtendedHangarModel _model;

        private string _newGeneralName;
    }
 }
