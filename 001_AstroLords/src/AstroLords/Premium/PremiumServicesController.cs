/*
 * Coordinates client-side premium services between the server and the local model. Each user
 * action builds a CommandData, sends it with a response handler and shows a waiting popup. Each
 * handler hides that popup, stops on an error, and only then writes the change to
 * BaseModel.PremiumServices; paid actions also subtract deuterium locally. Update is polled to
 * find one expired service and hands it to OnPremiumServiceTimeDrained, which suspends, prolongs
 * or removes it. As a resource observer, the controller tracks per-base pilot counts and requests
 * a sync when an auto-exploration threshold is reached.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using AstroLords.Base;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium.Controller;

namespace AstroLords.Premium
{
    public class PremiumServicesController : IObserver
    {
        /// <summary>
        /// Created on first read of Instance; the public constructor still allows separate
        /// instances that share none of its state.
        /// </summary>
        private static PremiumServicesController _instance;
        /// <summary>
        /// Pilot and spy counts per base id as last observed. Both stay null until
        /// InitAutoExplorationEspionageObserver runs, and the resource handlers read them once a
        /// matching service is found, so that call must come first.
        /// </summary>
        private Dictionary<long, int> _prevUpdatePilots;
        private Dictionary<long, int> _prevUpdateSpies;

        public PremiumServicesController()
        {
        }
    
        public static PremiumServicesController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PremiumServicesController();
                }
                return _instance;
            }
        }

        private static IPremiumServiceModelControllable Model
        {
            get { return BaseModel.PremiumServices;  }
        }

        public void LoadBasesData()
        {
            // Only sends the sync command; nothing in this class waits for its result.
            SyncCommand.Send();
        }

        private PremiumServicesConfig.PremiumServiceConfig GetConfig(int id)
        {
            // Resolves the id to a name through the model, then the name through Configs. The
            // indexer has no fallback for an unknown name.
            return PremiumServicesConfig.Instance.Configs[Model.GetService(id).Name];
        }

        private PremiumServicesConfig.PremiumServiceConfig GetConfig(string name)
        {
            return PremiumServicesConfig.Instance.Configs[name];
        }

        private int GetActivatePrice(string name, string intervalName)
        {
            var config = GetConfig(name);
            // A null or empty interval means the flat Price; otherwise the per-interval price
            // applies. The buy-more path activates with no interval, so it charges Config.Price.
            if (string.IsNullOrEmpty(intervalName))
            {
                return config.Price;
            }
            return config.GetPricePerInterval(intervalName);
        }

        private int GetActivatePrice(int id, string intervalName)
        {
            return GetActivatePrice(Model.GetService(id).Name, intervalName);
        }

        private bool CheckDeuterium(string name, string intervalName)
        {
            int price = GetActivatePrice(name, intervalName);
            // A balance equal to the price is enough. When the balance is short, the
            // not-enough-deuterium alert is shown and the caller sends nothing.
            if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < price)
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The model is not touched here; the handler applies the id and flag read back from the
        /// request once the server accepts.
        /// </summary>
        public void ChangeAutoProlongState(int id, bool autoprolong)
        {
            var requestCommand = new CommandData(ServerCommand.ChangePremiumServiceAutoprolongState);
            requestCommand.SetInt("id", id);
            requestCommand.SetString("name", Model.GetService(id).Name);
            requestCommand.SetBool("autoprolong", autoprolong);
            NetworkCommandsProcessor.SendToServer(requestCommand, OnChangeAutoProlongStateResponse);
            WaitingTimerPopup.Show();
        }

        public void OnChangeAutoProlongStateResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            var id = requestData.GetInt("id");
            var autoprolong = requestData.GetBool("autoprolong");
            Model.SetAutoProlong(id, autoprolong);
        }

        /// <summary>
        /// Decides what happens when a service runs out. Non-durable services are ignored, and the
        /// subscription is suspended once rather than removed. Any other durable service is
        /// prolonged on the client when auto-prolong is on, and removed otherwise.
        /// </summary>
        public void OnPremiumServiceTimeDrained(int id)
        {
            var service = Model.GetService(id);
            var durableService = service as DurablePremiumService;
            if (durableService == null)
            {
                return;
            }
            if (durableService.Name == PremiumServicesConfig.PremiumSubscriptionServiceName)
            {
                if (!durableService.IsSuspended)
                {
                    Model.SetSuspended(durableService.Id, true);
                }
                return;
            }
            if (durableService.IsAutoProlong)
            {
                AutoProlongOnClient(id);
            }
            else
            {
                Model.RemoveService(id);
            }
        }

        /// <summary>
        /// Checks the balance against the auto-prolong interval's price and prolongs from the
        /// current server tick; this method subtracts no deuterium itself. With too little
        /// deuterium, the service is removed instead.
        /// </summary>
        private void AutoProlongOnClient(int id)
        {
            var config = GetConfig(id);
            var intervalName = config.AutoProlongIntervalName;
            int price = config.GetPricePerInterval(intervalName);
            if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) >= price)
            {
                Model.Prolong(id, intervalName, AppGlobalVariables.ServerTick);
            }
            else
            {
                Model.RemoveService(id);
            }
        }
    
        public void GetFromServer()
        {
            var requestCommand = new CommandData(ServerCommand.GetPremiumServices);
            // Full refresh: the response replaces the model's services and may show the
            // subscription popup.
            NetworkCommandsProcessor.SendToServer(requestCommand, OnGetFromServerResponse);
            WaitingTimerPopup.Show();        
        }

        public void OnGetFromServerResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            Deserialize(responseData, false);
        }

        public void OnCreatePremiumServiceNotificationReceived(CommandData data)
        {
            // A pushed notification adds the listed services to the existing ones instead of
            // replacing them.
            Deserialize(data, true);
        }
        
        public void Initialize(CommandData data)
        {
            Deserialize(data, false);
        }
    
        private void Deserialize(CommandData data, bool append)
        {
            // Both paths read the same premiumServices array. Only a full load, never an appended
            // notification, rechecks whether the subscription popup is needed.
            var array = data.GetArray("premiumServices");
            if (append)
            {
                Model.AddServices(array);
            }
            else
            {
                Model.InitServices(array);
            }
            if (!append)
            {
                ShowBuySubscriptionPopupIfNeeded();                
            }
        }
    
        /// <summary>
        /// Defaults of -1 leave that field out of the request, while intervalName and autoprolong
        /// are always written. The result is false only when the deuterium check fails; true means
        /// the request was sent, not that the server accepted it. onResponse is handed to the
        /// network layer alongside the internal handler.
        /// </summary>
        public bool Activate(string name, 
                             string intervalName = null, 
                             long baseId = -1, 
                             long lordId = -1, 
                             int spies = -1, 
                             int pilots = -1,
                             bool autoprolong = false, 
                             NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            if (!CheckDeuterium(name, intervalName)) return false;

            var requestCommand = new CommandData(ServerCommand.ActivatePremiumService);
            requestCommand.SetString("name", name);
            requestCommand.SetString("intervalName", intervalName);
            if (baseId != -1) requestCommand.SetLong("baseId", baseId);
            if (lordId != -1) requestCommand.SetLong("lordId", lordId);
            if (spies != -1) requestCommand.SetInt("spies", spies);
            if (pilots != -1) requestCommand.SetInt("pilots", pilots);
            requestCommand.SetBool("autoprolong", autoprolong);
            NetworkCommandsProcessor.SendToServer(requestCommand, OnActivateResponse, onResponse);
            WaitingTimerPopup.Show();
            return true;
        }

        private void OnActivateResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            // The charged price is recomputed from the request's interval name rather than read
            // from the response. A request with no interval key gives the flat price.
            var data = responseData.GetCommandData("premiumService");
            string intervalName = null;
            if (requestData.ContainsKey("intervalName"))
            {
                intervalName = requestData.GetString("intervalName");
            }
            var service = Model.AddService(data);
            // AddService must run first, because GetActivatePrice resolves the name through the
            // model by the new service's id.
            int price = GetActivatePrice(service.Id, intervalName);
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);
        }

        public bool Prolong(int id, string intervalName, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
        {
            var service = Model.GetService(id);
            if (!CheckDeuterium(service.Name, intervalName)) return false;
            
            var requestCommand = new CommandData(ServerCommand.ProlongPremiumService);
            requestCommand.SetInt("id", id);
            requestCommand.SetString("intervalName", intervalName);
            requestCommand.SetString("name", service.Name);
            NetworkCommandsProcessor.SendToServer(requestCommand, OnProlongResponse, onResponse);
            WaitingTimerPopup.Show();
            return true;
        }

        private void OnProlongResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            var id = requestData.GetInt("id");
            var interval = requestData.GetString("intervalName");
            // Prolongation uses the server time from the response, whereas AutoProlongOnClient
            // uses the local copy of the server tick.
            var servt = responseData.GetLong("servt");
            Model.Prolong(id, interval, servt);
            var config = GetConfig(id);
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, config.GetPricePerInterval(interval));
            // Paying for the subscription also lifts its suspension, undoing what
            // OnPremiumServiceTimeDrained does when the subscription runs out.
            var service = Model.GetService(id) as DurablePremiumService;
            if (service != null && service.Name == PremiumServicesConfig.PremiumSubscriptionServiceName)
            {
                if (service.IsSuspended)
                {
                    Model.SetSuspended(id, false);
                }            
            }
        }

        /// <summary>
        /// Changes the spy count of an auto-espionage service. The model takes the value from the
        /// request after the server accepts, and no deuterium is checked or charged.
        /// </summary>
        public void SetSpies(int id, int spies)
        {
            var service = Model.GetService(id);
            var requestCommand = new CommandData(ServerCommand.PremiumAutoEspionageSpiesChange);
            requestCommand.SetInt("id", id);
            requestCommand.SetString("name", service.Name);
            requestCommand.SetInt("spies", spies);
            NetworkCommandsProcessor.SendToServer(requestCommand, OnSetSpiesResponse);
            WaitingTimerPopup.Show();        
        }

        private void OnSetSpiesResponse(CommandData responseData, CommandData requestData)
        {            
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            var id = requestData.GetInt("id");
            var spies = requestData.GetInt("spies");
            Model.SetSpies(id, spies);
        }

        /// <summary>
        /// Same pattern as SetSpies, for the pilot count of an auto-exploration service.
        /// </summary>
        public void SetPilots(int id, int pilots)
        {
            var service = Model.GetService(id);
            var requestCommand = new CommandData(ServerCommand.PremiumAutoExplorationPilotsChange);
            requestCommand.SetInt("id", id);
            requestCommand.SetString("name", service.Name);
            requestCommand.SetInt("pilots", pilots);
            NetworkCommandsProcessor.SendToServer(requestCommand, OnSetPilotsResponse);
            WaitingTimerPopup.Show();        
        }

        private void OnSetPilotsResponse(CommandData responseData, CommandData requestData)
        {            
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            var id = requestData.GetInt("id");
            var pilots = requestData.GetInt("pilots");
            Model.SetPilots(id, pilots);
        }

        public void ChangeSuspendState(int id, bool suspend, System.Action<bool> onResponse)
        {
            var requestCommand = new CommandData(ServerCommand.ChangePremiumServiceSuspendState);
            requestCommand.SetInt("id", id);
            requestCommand.SetBool("suspend", suspend);
            requestCommand.SetString("name", Model.GetService(id).Name);
            // This extra callback reports the server's success flag to the caller, in addition to
            // the model update done by OnChangeSuspendStateResponse.
            NetworkCommandsProcessor.SendToServer(requestCommand, OnChangeSuspendStateResponse, (CommandData responseData, CommandData r) =>
                {
                    if (onResponse != null)
                    {
                        onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                    }
                });
            WaitingTimerPopup.Show();
        }

        private void OnChangeSuspendStateResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            var id = requestData.GetInt("id");
            var suspend = requestData.GetBool("suspend");
            Model.SetSuspended(id, suspend);
        }

        public void Remove(long id)
        {
            var requestCommand = new CommandData(ServerCommand.RemovePremiumService);
            requestCommand.SetLong("id", id);
            // The name comes from the model, so the id must belong to a service the model knows.
            requestCommand.SetString("name", Model.GetService(id).Name);
            NetworkCommandsProcessor.SendToServer(requestCommand, OnRemoveResponse);
            WaitingTimerPopup.Show();   
        }

        private void OnRemoveResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                return;
            }
            var id = requestData.GetInt("id");
            Model.RemoveService(id);
        }

        public void Update()
        {
            // A debug switch turns off all expiry handling.
            if (DebugPanel.GetSwitchEnabled(SwitchID.PremiumServicesDisable))
                return;

            // At most one expired service is handled per call. The priority is the expired premium
            // account, then an expired subscription that is not suspended, then the first expired
            // durable service in Services order. Any others wait for later calls.
            DurablePremiumService queueServiceToRemove = null;
        
            var accountService = BaseModel.PremiumServices.GetPremiumAccountService();
            if (accountService != null && accountService.Expired)
            {
                queueServiceToRemove = accountService;
            }
            else
            {
                //remove subscription service
                var subscriptionService = BaseModel.PremiumServices.GetPremiumSubscriptionService();
                if (subscriptionService != null && subscriptionService.Expired && !subscriptionService.IsSuspended)
                {
                    queueServiceToRemove = subscriptionService;
                }
                else
                {
                    //remove the first expired service if it's the case
                    foreach (var service in BaseModel.PremiumServices.Services.Values)
                    {
                        var durServ = service as DurablePremiumService;
                        if (durServ == null)
                        {
                            continue;
                        }
                        if (durServ.Expired)
                        {
                            queueServiceToRemove = durServ;
                            break;
                        }
                    }
                }                
            }

            if (queueServiceToRemove == null)
                return;

            OnPremiumServiceTimeDrained(queueServiceToRemove.Id);
        
        }

        public void ApplyPromocode(string code)
        {
            var requestCommand = new CommandData(ServerCommand.PromocodeActivate);
            // Whitespace around the code is trimmed before sending.
            requestCommand.SetString("code", code.Trim());
            NetworkCommandsProcessor.SendToServer(requestCommand, OnPromocodeActivateResponse);
            WaitingTimerPopup.Show();
        }

        private void OnPromocodeActivateResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
            // Unlike the other handlers, the error key itself is shown as the alert. Success only
            // shows a message and changes no model state.
            var error = NetworkCommandsProcessor.GetError(responseData);
            if (!string.IsNullOrEmpty(error))
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                return;
            }
            PopUpController.Instance.showAlertWithMessageKey("PREMIUM_PROMOCODE_ACTIVATED");
        }

        public void ShowBuySubscriptionPopupIfNeeded()
        {
            // Only on servers with subscription and outside the promo period, the popup is shown
            // in two cases: there is no subscription and the buy-subscription quest is unfinished,
            // or the subscription has expired. The popup waits until popups are initialised.
            if (!PremiumServicesConfig.ServerWithSubscription)
            {
                return;
            }
            var subscriptionService = BaseModel.PremiumServices.GetPremiumSubscriptionService();
            if (!BaseModel.PremiumServices.IsPromoPeriod)
            {
                if ((subscriptionService == null && !BuySubscriptionPopup.BuySubscriptionQuest.IsFinished) ||
                    (subscriptionService != null && subscriptionService.Expired))
                {
                    GameController.Instance.WaitForPopupsInitedAndCall(() =>
                        {
                            PopUpController.Instance.showPopUp("Premium/BuySubscriptionPopup");
                        });
                }
            }
        }

        public void InitAutoExplorationEspionageObserver()
        {
            // Rebuilds both snapshots from scratch with each base's current pilot and spy counts.
            // Add throws on a repeated base id.
            _prevUpdatePilots = new Dictionary<long, int>();
            _prevUpdateSpies = new Dictionary<long, int>();
            foreach (var baseModel in PlayerModel.CurrPlayer.Bases)
            {
                _prevUpdatePilots.Add(baseModel.Id, baseModel.EntitiesCountOnBase(EntityType.Pilot));
                _prevUpdateSpies.Add(baseModel.Id, baseModel.EntitiesCountOnBase(EntityType.Spy));
            }
        }

        private void SendSyncForAutoExplorationNotification(OneResourceObservable resourceObservable)
        {
            if (resourceObservable.Type != EntityType.Pilot)
            {
                return;
            }
            var autoexploration = BaseModel.PremiumServices.GetServiceForBase(PremiumServicesConfig.AutoExplorationServiceName, resourceObservable.BaseId) as AutoexplorationModel;
            // A missing or suspended service returns before the snapshot is updated, so that base
            // keeps its older count.
            if (autoexploration == null || autoexploration.IsSuspended)
            {
                return;
            }
            var base1 = PlayerModel.CurrPlayer.GetBaseModel(resourceObservable.BaseId);
            int newValue = base1.EntitiesCountOnBase(EntityType.Pilot);
            int oldValue;
            if (_prevUpdatePilots.ContainsKey(resourceObservable.BaseId))
            {
                oldValue = _prevUpdatePilots[resourceObservable.BaseId];
            }
            else
            {
                // A base absent from the snapshot, such as one added after initialisation, counts
                // as having had zero.
                oldValue = 0;
            }
            _prevUpdatePilots[resourceObservable.BaseId] = newValue;
            // Sync fires only when the count crosses up to the service's threshold. With Pilots 5,
            // going from 3 to 5 triggers it; going from 5 to 7 or from 6 to 4 does not.
            if (oldValue < autoexploration.Pilots && autoexploration.Pilots <= newValue)
            {
                SyncCommand.SendAnticipateNotifications();
            }
        }

        private void SendSyncForAutoEspionageNotification(OneResourceObservable resourceObservable)
        {
            if (resourceObservable.Type != EntityType.Spy)
            {
                return;
            }
            var autoespionage = BaseModel.PremiumServices.GetServiceForBase(PremiumServicesConfig.AutoEspionageServiceName, resourceObservable.BaseId) as AutoespionageModel;
            if (autoespionage == null || autoespionage.IsSuspended)
            {
                return;
            }
            var base1 = PlayerModel.CurrPlayer.GetBaseModel(resourceObservable.BaseId);
            int newValue = base1.EntitiesCountOnBase(EntityType.Spy);
            int oldValue;
            if (_prevUpdateSpies.ContainsKey(resourceObservable.BaseId))
            {
                oldValue = _prevUpdateSpies[resourceObservable.BaseId];
            }
            else
            {
                oldValue = 0;
            }
            _prevUpdateSpies[resourceObservable.BaseId] = newValue;
            // Same crossing rule for spies against the service's Spies threshold, with the same
            // zero default for unknown bases.
            if (oldValue < autoespionage.Spies && autoespionage.Spies <= newValue)
            {
                SyncCommand.SendAnticipateNotifications();
            }
        }

        void IObserver.UpdateData(IObservable data)
        {
            // Only OneResourceObservable changes are handled, and they are routed to the pilot
            // check.
            var observable = data as OneResourceObservable;
            if (observable == null)
            {
                return;
            }
            SendSyncForAutoExplorationNotification(observable);
        }
    }
}
