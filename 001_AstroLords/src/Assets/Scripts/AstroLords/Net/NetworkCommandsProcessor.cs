/*
 * Routes server messages to C# events and builds the messages the client sends back to the server.
 * ProcessServerCommand takes each incoming CommandData through a fixed sequence: it may switch
 * servers on a missing-module error, forwards any next-update time, shows error popups, raises
 * OnDataReceived, and finally runs the handler that _eventHandlers maps to the command. Most
 * handlers re-raise the payload on a matching public event, or log a warning when nobody is
 * subscribed. On the outgoing side, static Get...Command builders return a filled CommandData for
 * the caller to send, and Send... methods fill one in and pass it to a SendToServer overload. The
 * simplest overload puts the command in the NetworkClient queue and notifies onCommandSent. The
 * delegate-based overloads run a SendDataCommand and attach responders to its AsyncToken. All
 * callers share one instance through Instance, along with static state in AppGlobalVariables,
 * BattleClient and BattleView2.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using LinqTools;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Client;
using Shop;
using Battle;


namespace Assets.Scripts.AstroLords.Net 
{
    /// <summary>
    /// Sealed singleton with a private constructor, so the only instance is the one behind
    /// Instance, and subscribers must attach to that instance. Events declared here are field-like,
    /// so the class can invoke them and can also null them out in RemoveAllEventHandlers.
    /// </summary>
    public sealed class NetworkCommandsProcessor
    {
        /// <summary>
        /// Maps each incoming ServerCommand to the private handler that unpacks it. A command with
        /// no entry here still passes through the shared steps of ProcessServerCommand, but nothing
        /// command-specific runs. Several keys can share one handler, as the three rating commands
        /// do.
        /// </summary>
        private readonly Dictionary<ServerCommand, Action<CommandData>> _eventHandlers;
        /// <summary>
        /// Created eagerly when the type is first touched, so the constructor builds the handler
        /// map exactly once per process.
        /// </summary>
        private static readonly NetworkCommandsProcessor SingletonInstance = new NetworkCommandsProcessor();

        /// <summary>
        /// The only access point. There is no lazy creation or locking here because the static
        /// readonly field is already set during type initialization.
        /// </summary>
        public static NetworkCommandsProcessor Instance
        {
            get { return SingletonInstance; }
        }

        /// <summary>
        /// Static public delegate field rather than an event, so any assignment with = replaces
        /// every earlier listener. It is raised only by the single-argument SendToServer overload,
        /// after the command has been queued. Commands sent through the AsyncToken overloads never
        /// reach it.
        /// </summary>
        public static Action<CommandData> onCommandSent;

#region Events
        /// <summary>
        /// Shared by every login-style handler: plain login, Facebook, Twitter, device id, both
        /// game-master switch-user commands, web session and launcher. A subscriber sees all of
        /// them as one event and must tell them apart from the payload.
        /// </summary>
        public event Action<CommandData> OnLogin;
        /// <summary>
        /// Raised only for LoginBasedOnWebSessionId replies, and always after OnLogin has already
        /// been given the same payload.
        /// </summary>
        public event Action<CommandData> OnLoginWiaWeb;

        public event Action<CommandData> OnRegister;
        public event Action<CommandData> OnSetOnceFacebookId;
        public event Action<CommandData> OnResetExternalIdLink;
        public event Action<CommandData> OnPushSubscription;

        public event Action<CommandData> OnServerReady;

        public event Action<CommandData> OnSaveExternalInvite;
        public event Action<CommandData> OnActivateExternalInviteAward;

        public event Action<CommandData> OnGetConfig;
        public event Action<CommandData> OnGetData;
        public event Action<CommandData> OnBattleEvent;
        public event Action<CommandData> OnStartBattle;
        /// <summary>
        /// Takes no arguments: DisbandTeam drops the incoming payload, so subscribers learn only
        /// that the disband happened.
        /// </summary>
        public event Action DisbandTeamAction;
        /// <summary>
        /// Parameterless, like DisbandTeamAction. OnReloadConfigurationHandler raises it without
        /// passing the server data on.
        /// </summary>
        public event Action OnReloadConfigurationEvent;

        public event Action<CommandData> OnLoadSnapshotEvent;


        public event Action<CommandData> OnHireGeneralEvent;
        public event Action<CommandData> OnDismissGeneralEvent;

        public event Action<CommandData> OnSetShip;
        public event Action<CommandData> OnGetShip;
        public event Action<CommandData> OnGetGenerals;
        public event Action<CommandData> OnGeneralChangeNotification;
        public event Action<CommandData> OnBasesLocationChangeNotification;
        public event Action<CommandData> OnGetMiniBots;
        public event Action<CommandData> OnSetMiniBots;

        public event Action<CommandData> OnGetBattleList;

        public event Action<CommandData> OnGetUserResources;

        public event Action<CommandData> OnLoadBaseData;

        public event Action<CommandData> OnBuildResponse;
        public event Action<CommandData> OnProduceResponse;
        public event Action<CommandData> OnCompleteOneProductionResponse;
        public event Action<CommandData> OnPauseResumeConveyor;
        public event Action<CommandData> OnUpgradeResponse;
        public event Action<CommandData> OnDestroyResponse;
        public event Action<CommandData> OnSalvageResponse;
        public event Action<CommandData> OnPauseResumeBuildingResponse;
        public event Action<CommandData> OnPlayerBaseError;

        public event Action<CommandData> OnGetBattleUsersResponse;
        public event Action<CommandData> OnGetBattleUsersTeamResponse;
        public event Action<CommandData> OnGetBattleSingleUsersResponse;
        public event Action<CommandData> OnGetDataWithUserList;

        public event Action AllUsersReady;
        public event Action<CommandData> OnLeaveBattle;
        public event Action<CommandData> OnJoinNewUser;

        /// <summary>
        /// Receives the "nextUpdateTime" value and a controller name, or an empty string when the
        /// message has no name. It is raised from ProcessServerCommand before any command-specific
        /// handler runs, for any command type.
        /// </summary>
        public event Action<long, string> OnNextUpdateTimeReceived;

        public event Action<CommandData> FinishBattleResponse;

        public event Action<CommandData> OnConverTritiumToDeuteriumResponse;
        public event Action<CommandData> OnFinishBuildingResponse;

        public event Action<CommandData> GetGeneralsResponse;

        public event Action<CommandData> OnBattleAwaken;

        public event Action<CommandData> OnEventNotification;
        public event Action<CommandData> OnQuestStateChanged;
        public event Action<CommandData> OnAutoEspionagePerformed;
        /// <summary>
        /// Unlike most events here, subscribers get a Shop object constructed from the "shop"
        /// sub-object of the payload, not the raw CommandData.
        /// </summary>
        public event Action<Shop.Shop> OnGetShop;
        public event Action<CommandData> OnAutoExplorationPerformed;
        /// <summary>
        /// Catch-all raised for every processed message that is not diverted into a reconnect. It
        /// fires before the specific handler and also for commands that have no entry in
        /// _eventHandlers.
        /// </summary>
        public event Action<CommandData> OnDataReceived;

        public event Action<CommandData> OnGetRatingPageResponse;

        public event Action<CommandData> OnGetDailyBonusRerollResponse;
        public event Action<CommandData> OnGetDailyBonusCollectResponse;
        public event Action<CommandData> OnGetDailyBonusActivateNextDayResponse;
        public event Action<CommandData> OnGetDailyBonusAddDaysDebugResponse;

        /// <summary>
        /// Приватный конструктор
        ///  Инициализирует обработчики серверных команд
        /// </summary>
        private NetworkCommandsProcessor()
        {
            // Collection initializer for the dispatch map. It uses Dictionary.Add, so listing the
            // same ServerCommand twice throws ArgumentException here. Because the constructor runs
            // from the static field initializer, that surfaces as a TypeInitializationException
            // the first time the class is used.
            _eventHandlers = new Dictionary<ServerCommand, Action<CommandData>>
            {
                            #region Login
                            { ServerCommand.Login, OnLoginHandler },
                            { ServerCommand.LoginViaFacebook, OnLoginViaFacebookHandler },
                            { ServerCommand.LoginViaTwitter, OnLoginViaTwitterHandler },
                            { ServerCommand.LoginViaDeviceId, OnLoginViaDeviceIdHandler },
                            { ServerCommand.SwitchToUserByItsName, OnGameMasterLoginViaPlayerNameHandler },
                            { ServerCommand.SwitchToUserByItsLogin, OnGameMasterLoginViaLoginHandler },
                            { ServerCommand.LoginBasedOnWebSessionId, OnLoginViaWebHandler },
                            { ServerCommand.LoginViaLauncherEvvitra, OnLoginViaLauncherHandler },
			    #endregion
                { ServerCommand.SaveExternalInvite, OnSaveExternalInviteHandler },
                { ServerCommand.ActivateExternalInviteAward, OnActivateExternalInviteAwardHandler },
                { ServerCommand.Register, OnRegisterHandler},
                { ServerCommand.SetOnceFacebookId, OnSetOnceFacebookIdHandler},
                { ServerCommand.ResetExternalIdLink, OnResetExternalIdLinkHandler},
                { ServerCommand.PushSubscription, OnPushSubscriptionHandler},
                { ServerCommand.LoadSnapshot, OnLoadSnapshotHandler},
                { ServerCommand.LoadBasesData, OnLoadBaseDataHandler},
                { ServerCommand.PlayerBaseError, OnPlayerBaseErrorHandler},

                #region Hangar commands
                { ServerCommand.HangarGetShip, OnGetShipHandler},
                { ServerCommand.HangarGetLords, OnGetGeneralsHandler},
                { ServerCommand.GeneralChangeNotification, OnGeneralChangeNotificationHandler},
                { ServerCommand.BasesLocationChangeNotification, OnBasesLocationChangeNotificationHandler},
                { ServerCommand.HireGeneral, OnHireGeneral},
                { ServerCommand.DismissGeneral, OnDismissGeneral},
                #endregion

                { ServerCommand.GetBattles, OnBattleListUpdateHandler},
                { ServerCommand.LeaveBattle, OnLeaveBattleHandler},
                { ServerCommand.GetBattleUsers, OnGetBattleUsersHandler},
                { ServerCommand.GetBattleUsersTeam, OnGetBattleUsersTeamHandler},
                { ServerCommand.GetBattleSingleUsers, OnGetBattleSingleUsersHandler},
                { ServerCommand.BattleFightExit, OnExitFromBattleResponce},
                { ServerCommand.StartBattle, OnStartBattleHandler},
                { ServerCommand.DisbandTeam, DisbandTeam},


                { ServerCommand.GetBattleConfig, OnGetConfigHandler},
                { ServerCommand.GetBattleData, OnGetDataHandler},
                { ServerCommand.BattleEvent, OnBattleEventHandler},

                { ServerCommand.Heartbeat, OnHeartbeatHandler},


                { ServerCommand.ServerReady, OnServerReadyHandler},

                #region Base Actions
                { ServerCommand.ShopReload, OnGetShopHandler},
                { ServerCommand.BuildBuilding , OnBuildHandler},
                { ServerCommand.Produce, OnProduceHandler},
                { ServerCommand.CompleteOneProduction, OnCompleteOneProductionHandler},
                { ServerCommand.PauseResumeConveyor, OnPauseResumeConveyorHandler},
                { ServerCommand.UpgradeBuilding, OnUpgradeHandler},
                { ServerCommand.DestroyBuilding, OnDestroyHandler},
                { ServerCommand.SalvageBuilding, OnSalvageHandler},
                { ServerCommand.ReloadConfiguration, OnReloadConfigurationHandler},
                { ServerCommand.PauseResumeBuilding, OnPauseResumeBuildingHandler},
                #endregion

                #region General Action
                { ServerCommand.GetGenerals, GetGeneralsHandler},
                #endregion
                #region Ract Event

                { ServerCommand.GetCurrentUserInRating, OnGetRatingPageHandler},
                { ServerCommand.GetPointedUserInRating, OnGetRatingPageHandler},
                { ServerCommand.GetRatingRange, OnGetRatingPageHandler},
                #endregion
                #region Finish Battle With Report
                { ServerCommand.FinishBattle, FinishBattleHandler},
                #endregion

                #region Daily Bonus
                { ServerCommand.DailyBonusReroll, OnGetDailyBonusRerollHandler},
                { ServerCommand.DailyBonusCollect, OnGetDailyBonusCollectHandler},
                { ServerCommand.DailyBonusActivateNextDay, OnGetDailyBonusActivateNextDayHandler},
                { ServerCommand.DailyBonusReactivate, OnGetDailyBonusAddDaysDebugHandler},
 
                #endregion

                #region Tritium Actions
                { ServerCommand.ConverTritiumToDeuterium, OnConverTritiumToDeuteriumHandler},
                #endregion

                #region Event notification
                { ServerCommand.FinishBuilding, OnFinishBuildingHandler},
                #endregion

                #region Chat
                { ServerCommand.PushChatMessage, OnPushChatHandler},
                #endregion

                #region Invite Team
                { ServerCommand.TeamInviteNotification, OnTeamInviteHandler},
                #endregion
           
                { ServerCommand.BattleInviteNotification, OnBattleInviteHandler},

                #region Premium Services

                /*Premium Services*/
                { ServerCommand.PremiumServiceCreationPushNotification, OnPremiumServiceCreatedNotification},

                #endregion 

                #region Tutorial

                { ServerCommand.TutorialSetStep, OnTutorialStepSet},
                #endregion
                #region QuestController
                { ServerCommand.QuestStateChangeNotification, OnQuestStateChangedHandler}, 
                #endregion

                { ServerCommand.BattleAwake, OnBattleAwakeHandler},

                { ServerCommand.EventNotification, OnEventNotificationHandler},

                { ServerCommand.PremiumServiceNotificationAutoEspionagePerformed, OnAutoEspionagePerformedHandler},
                { ServerCommand.PremiumServiceNotificationAutoExplorationPerformed, OnAutoExplorationPerformedHandler},
            };
        }
#endregion

        #region Processing commands

        /// <summary>
        /// Entry point for one incoming message. The order matters. The reconnect check comes
        /// first, so a missing-module reply raises no events at all. The next-update time is then
        /// forwarded even for failed replies. Popups are shown before any subscriber sees the data.
        /// OnDataReceived precedes the command-specific handler. For example, a failed
        /// BuildBuilding reply carrying "nextUpdateTime" raises OnNextUpdateTimeReceived, may show
        /// an error popup, raises OnDataReceived, and then reaches OnBuildResponse through
        /// OnBuildHandler.
        /// </summary>
        public void ProcessServerCommand(CommandData commandData)
        {
            var command = commandData.GetServerCommand();

            // GetError returns ErrorCodes.None both when "success" is true and when the key is
            // absent. Only an explicit success=false yields the server's "error" string.
            var error = GetError(commandData);
            // A true result means a server switch has started. This message is dropped without
            // popups or events, and the command is not retried here.
            if (ReconnectToAnotherServerIfNeeded(error, commandData))
            {
                return;
            }

            CheckForNextUpdateTime(commandData);

            ServerErrorMessagePopup.ShowServerErrorIfNeeded(commandData);
            
            // Extra alert for a failed battle join, shown only while the "hangar" level is loaded.
            // It comes in addition to whatever ShowServerErrorIfNeeded displayed above.
            if (UnityEngine.Application.loadedLevelName == "hangar" &&
                error == AppGlobalConstants.ErrorCodes.BattleCanNotJoin)
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.BattleCanNotJoin);
            }

            if (OnDataReceived != null)
            {
                OnDataReceived(commandData);
            }

            // Lookup by command. A command absent from the map ends here silently, after
            // OnDataReceived has already been raised for it.
            if (_eventHandlers.ContainsKey(command))
            {
                _eventHandlers[command](commandData);
            }
        }

        /// <summary>
        /// Reacts only to the error string "MODULE_IS_ABSENT" and returns false for every other
        /// error, including None. On a match it reports to developers, advances the IP loader, and
        /// connects to another address on the same port. Example: the first such reply with untried
        /// addresses left returns true. Once the loader reports AllIPsTried, it returns false, and
        /// ProcessServerCommand then handles the message like any other failed reply.
        /// </summary>
        private bool ReconnectToAnotherServerIfNeeded(string error, CommandData data)
        {
            var wrongIpAddress = error == "MODULE_IS_ABSENT";
            if (!wrongIpAddress)
            {
                return false;
            }

            var messageToDevelopers = ServerErrorMessagePopup.GetMessageToDevelopers(data);
            ProblemLoggerController.SendToDevelopers(error, messageToDevelopers);

            // The loader is advanced before the exhaustion check, so the check sees the state
            // after this move. The developer report above is sent on every match, including the
            // final one that gives up.
            AppGlobalVariables.RandomIpLoader.MoveToNextIP();
            if (AppGlobalVariables.RandomIpLoader.AllIPsTried)
            {
                UnityEngine.Debug.Log("Reconnect tried all ips");
                return false;
            }
            var ip = AppGlobalVariables.RandomIpLoader.GetRandomIP();
            // The new address comes from the loader as an IP object and is turned into a string.
            // The port is the shared AppGlobalVariables.Port, so only the host changes on
            // reconnect.
            NetworkClient.Instance.ChangeServer(ip.ToString(), AppGlobalVariables.Port);
            return true;
        }

        /// <summary>
        /// Does nothing unless the message carries "nextUpdateTime". The controller name is
        /// optional and defaults to an empty string. Example: a payload with nextUpdateTime 1500
        /// and no controller name raises OnNextUpdateTimeReceived(1500, ""). With no subscriber,
        /// only a debug line is logged and the value is lost.
        /// </summary>
        private void CheckForNextUpdateTime(CommandData commandData)
        {
            if (!commandData.ContainsKey("nextUpdateTime"))
            {
                return;
            }

            string controllerName = string.Empty;
            if (commandData.ContainsKey("nextUpdateTimeControllerName"))
            {
                controllerName = commandData.GetString("nextUpdateTimeControllerName");
            }

            if (OnNextUpdateTimeReceived != null)
            {
                OnNextUpdateTimeReceived(commandData.GetLong("nextUpdateTime"), controllerName);
            }
            else
            {
                UnityEngine.Debug.Log("CheckForNextUpdateTime received but no one is listening for event.");
            }
        }

        /// <summary>
        /// Clears only the events assigned below. Others, such as OnRegister, OnServerReady, the
        /// base-building responses, daily bonus, chat and invite events, keep their subscribers
        /// after this call. The static onCommandSent is also untouched.
        /// </summary>
        public void RemoveAllEventHandlers()
        {
            OnLogin = null;
            OnLoginWiaWeb = null;

            OnGetConfig = null;
            OnGetData = null;
            OnBattleEvent = null;
            OnStartBattle = null;
            OnSetShip = null;
            OnGetShip = null;
            OnGetBattleList = null;
            OnLeaveBattle = null;
            OnPlayerBaseError = null;
            OnLoadBaseData = null;

            OnGetUserResources = null;

            OnGetBattleUsersResponse = null;
            OnGetBattleUsersTeamResponse = null;
            OnGetBattleSingleUsersResponse = null;
            OnGetDataWithUserList = null;

            OnHireGeneralEvent = null;
            OnDismissGeneralEvent = null;

            OnGetShop = null;
        }

        /// <summary>
        /// Treats a missing "success" key as failure. Example: a payload {} gives false, while
        /// {success: true} gives true.
        /// </summary>
        public static bool GetSuccess(CommandData data)
        {
            if (!data.ContainsKey("success"))
            {
                return false;
            }

            return data.GetBool("success");
        }

        /// <summary>
        /// A missing "success" key counts as no error. That is the opposite default from
        /// GetSuccess: for a payload without the key, GetSuccess says false but GetError says None.
        /// </summary>
        public static string GetError(CommandData data)
        {
            if (!data.ContainsKey("success"))
            {
                return AppGlobalConstants.ErrorCodes.None;
            }

            var success = data.GetBool("success");
            if (!success)
            {
                // The "error" string is read only on an explicit failure, so successful replies
                // never need an "error" key.
                return data.GetString("error");
            }
            else
            {
                return AppGlobalConstants.ErrorCodes.None;
            }
        }

        /// <summary>
        /// Returns true when a popup was shown, so callers can stop processing a failed reply. It
        /// uses the same rules as GetError, so a payload without "success" shows nothing and
        /// returns false.
        /// </summary>
        public static bool ShowErrorIfExists(CommandData data)
        {
            string error = GetError(data);
            if (error == AppGlobalConstants.ErrorCodes.None)
            {
                return false;
            }
            PopUpController.Instance.showAlertWithMessageKey(error);
            return true;
        }
        #endregion

        /*** All handler realizations ***/
        #region Account
        private void OnLoginHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// Facebook login replies go to the shared OnLogin event rather than to a provider-specific
        /// one.
        /// </summary>
        private void OnLoginViaFacebookHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// The only login handler that raises two events. OnLogin always comes first, whether or
        /// not it has subscribers, and OnLoginWiaWeb is skipped silently when empty.
        /// </summary>
        private void OnLoginViaWebHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }

            if (OnLoginWiaWeb != null)
            {
                OnLoginWiaWeb(data);
            }
        }

        /// <summary>
        /// Launcher login replies also end up on OnLogin.
        /// </summary>
        private void OnLoginViaLauncherHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// Twitter login replies are also routed to OnLogin.
        /// </summary>
        private void OnLoginViaTwitterHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// Device-id login replies are routed to OnLogin as well.
        /// </summary>
        private void OnLoginViaDeviceIdHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// Registered for SwitchToUserByItsLogin, so a game master switching accounts looks like an
        /// ordinary login to subscribers.
        /// </summary>
        private void OnGameMasterLoginViaLoginHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// Registered for SwitchToUserByItsName and routed to the same OnLogin event.
        /// </summary>
        private void OnGameMasterLoginViaPlayerNameHandler(CommandData data)
        {
            if (OnLogin == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginEvent");
            }
            else
            {
                OnLogin(data);
            }
        }

        /// <summary>
        /// Forwards Register replies to OnRegister.
        /// </summary>
        private void OnRegisterHandler(CommandData data)
        {
            if (OnRegister == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoginViaFacebookEvent");
            }
            else
            {
                OnRegister(data);
            }
        }

        /// <summary>
        /// Forwards SetOnceFacebookId replies. The matching request is built by
        /// SendSetOnceFacebookId.
        /// </summary>
        private void OnSetOnceFacebookIdHandler(CommandData data)
        {
            if (OnSetOnceFacebookId == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnSetOnceFacebookIdHandler");
            }
            else
            {
                OnSetOnceFacebookId(data);
            }
        }

        /// <summary>
        /// Forwards ResetExternalIdLink replies, the counterpart of SendResetExternalIdLink.
        /// </summary>
        private void OnResetExternalIdLinkHandler(CommandData data)
        {
            if (OnResetExternalIdLink == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnResetExternalIdHandler");
            }
            else
            {
                OnResetExternalIdLink(data);
            }
        }

        /// <summary>
        /// Forwards PushSubscription replies, the counterpart of SendPushSubscription.
        /// </summary>
        private void OnPushSubscriptionHandler(CommandData data)
        {
            if (OnPushSubscription == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnPushSubscriptionHandler");
            }
            else
            {
                OnPushSubscription(data);
            }
        }

        /// <summary>
        /// Forwards ServerReady replies. The request is built by GetSendServerReadyCommand, which
        /// carries the client locale.
        /// </summary>
        private void OnServerReadyHandler(CommandData data)
        {
            if (OnServerReady == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnServerReadyEvent");
            }
            else
            {
                OnServerReady(data);
            }
        }

        /// <summary>
        /// Forwards SaveExternalInvite replies to OnSaveExternalInvite.
        /// </summary>
        private void OnSaveExternalInviteHandler(CommandData data)
        {
            if (OnSaveExternalInvite == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnSaveExternalInviteEvent");
            }
            else
            {
                OnSaveExternalInvite(data);
            }
        }

        /// <summary>
        /// Forwards ActivateExternalInviteAward replies to OnActivateExternalInviteAward.
        /// </summary>
        private void OnActivateExternalInviteAwardHandler(CommandData data)
        {
            if (OnActivateExternalInviteAward == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnActivateExternalInviteAwardEvent");
            }
            else
            {
                OnActivateExternalInviteAward(data);
            }
        }

        #endregion
        #region General

        /// <summary>
        /// Forwards LoadSnapshot payloads unchanged to OnLoadSnapshotEvent.
        /// </summary>
        private void OnLoadSnapshotHandler(CommandData data)
        {
            if (OnLoadSnapshotEvent == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoadSnapshotEvent");
            }
            else
            {
                OnLoadSnapshotEvent(data);
            }
        }

        private void OnGetUserResourcesHandler(CommandData data)
        {
            if (OnGetUserResources == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetUserResources");
            }
            else
            {
                OnGetUserResources(data);
            }
        }

        /// <summary>
        /// While BattleClient.BattleEntered is set, base data is not delivered to OnLoadBaseData.
        /// Instead, BattleClient.LoadbaseDataAfterLeavingBattle is called without the payload, and
        /// subscribers receive nothing for this message.
        /// </summary>
        private void OnLoadBaseDataHandler(CommandData data)
        {
            if (BattleClient.BattleEntered)
            {
                BattleClient.LoadbaseDataAfterLeavingBattle();
                return;
            }
            if (OnLoadBaseData == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLoadBaseData");
            }
            else
            {
                OnLoadBaseData(data);
            }
        }

        /// <summary>
        /// Forwards PlayerBaseError messages to OnPlayerBaseError. Any popup for them has already
        /// been decided in ProcessServerCommand.
        /// </summary>
        private void OnPlayerBaseErrorHandler(CommandData data)
        {
            if (OnPlayerBaseError == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnPlayerBaseError");
            }
            else
            {
                OnPlayerBaseError(data);
            }
        }

        /// <summary>
        /// Heartbeat messages have already passed through the shared steps of ProcessServerCommand,
        /// including OnDataReceived, by the time they get here. Nothing further is done.
        /// </summary>
        private void OnHeartbeatHandler(CommandData data)
        {
        }
        #endregion
        #region Battle

        /// <summary>
        /// Forwards BattleEvent messages unchanged to OnBattleEvent.
        /// </summary>
        private void OnBattleEventHandler(CommandData data)
        {
            if (OnBattleEvent == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnBattleEvent");
            }
            else
            {
                OnBattleEvent(data);
            }
        }

        /// <summary>
        /// Delivers the reply to SendGetConfig through OnGetConfig.
        /// </summary>
        private void OnGetConfigHandler(CommandData data)
        {
            if (OnGetConfig == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetConfig");
            }
            else
            {
                OnGetConfig(data);
            }
        }

        /// <summary>
        /// Delivers the reply to SendGetData through OnGetData.
        /// </summary>
        private void OnGetDataHandler(CommandData data)
        {
            if (OnGetData == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetData");
            }
            else
            {
                OnGetData(data);
            }
        }
        /// <summary>
        /// Forwards FinishBattle messages. The event name, FinishBattleResponse, lacks the On
        /// prefix used by most others.
        /// </summary>
        private void FinishBattleHandler(CommandData data)
        {
            if (FinishBattleResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for FinishBattleResponse");
            }
            else
            {
                FinishBattleResponse(data);
            }
        }

        /// <summary>
        /// Forwards StartBattle messages to OnStartBattle.
        /// </summary>
        private void OnStartBattleHandler(CommandData data)
        {
            if (OnStartBattle == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnStartBattle");
            }
            else
            {
                OnStartBattle(data);
            }
        }

        /// <summary>
        /// The payload is discarded. DisbandTeamAction is parameterless, so any details in the
        /// message are only reachable through OnDataReceived.
        /// </summary>
        private void DisbandTeam(CommandData data)
        {
            if (DisbandTeamAction == null)
            {
                UnityEngine.Debug.LogWarning("No handler for Disband Team");
            }
            else
            {
                DisbandTeamAction();
            }
        }

        /// <summary>
        /// Payloads without "users" are dropped before either event. Otherwise the specific
        /// OnGetBattleUsersResponse is raised first, followed by the combined
        /// OnGetDataWithUserList. The team and single-user variants below follow the same order.
        /// </summary>
        private void OnGetBattleUsersHandler(CommandData data)
        {
            if (!data.ContainsKey("users"))
            {
                return;
            }
            if (OnGetBattleUsersResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetBattleUserList");
            }
            else
            {
                OnGetBattleUsersResponse(data);
            }
            OnGetDataWithUserListHandler(data);
        }

        /// <summary>
        /// Same sequence as OnGetBattleUsersHandler, but for GetBattleUsersTeam and its own event.
        /// </summary>
        private void OnGetBattleUsersTeamHandler(CommandData data)
        {
            if (!data.ContainsKey("users"))
            {
                return;
            }
            if (OnGetBattleUsersTeamResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetBattleUserList");
            }
            else
            {
                OnGetBattleUsersTeamResponse(data);
            }
            OnGetDataWithUserListHandler(data);
        }

        /// <summary>
        /// Public, so other code can push a user-list payload into the combined event without going
        /// through a server command. It stays silent when nobody listens.
        /// </summary>
        public void OnGetDataWithUserListHandler(CommandData data)
        {
            if (OnGetDataWithUserList != null)
            {
                OnGetDataWithUserList(data);
            }
        }

        /// <summary>
        /// Same sequence as the other user-list handlers, except that the missing-subscriber
        /// warning is logged only when AppGlobalVariables.LoggingNetworkEnabled is set.
        /// </summary>
        private void OnGetBattleSingleUsersHandler(CommandData data)
        {
            if (!data.ContainsKey("users"))
            {
                return;
            }
            if (OnGetBattleSingleUsersResponse == null)
            {
                if (AppGlobalVariables.LoggingNetworkEnabled)
                    UnityEngine.Debug.LogWarning("No handler for OnGetBattleUserList");
            }
            else
            {
                OnGetBattleSingleUsersResponse(data);
            }
            OnGetDataWithUserListHandler(data);
        }

        /// <summary>
        /// BattleFightExit replies also go to OnLeaveBattle, so subscribers cannot tell them from
        /// LeaveBattle by the event alone. Here the warning is gated by the network-logging flag.
        /// </summary>
        private void OnExitFromBattleResponce(CommandData data)
        {
            if (OnLeaveBattle == null)
            {
                if (AppGlobalVariables.LoggingNetworkEnabled)
                    UnityEngine.Debug.LogWarning("No handler for OnLeaveBattle");
            }
            else
            {
                OnLeaveBattle(data);
            }
        }

        /// <summary>
        /// LeaveBattle counterpart of OnExitFromBattleResponce. This one warns unconditionally when
        /// nothing is subscribed.
        /// </summary>
        private void OnLeaveBattleHandler(CommandData data)
        {
            if (OnLeaveBattle == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnLeaveBattle");
            }
            else
            {
                OnLeaveBattle(data);
            }
        }

        private void OnJoinNewUserHandler(CommandData data)
        {
            if (OnJoinNewUser == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnJoinNewUser");
            }
            else
            {
                OnJoinNewUser(data);
            }
        }

        private void OnSetMiniBotsHandler(CommandData data)
        {
            if (OnSetMiniBots == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnSetMiniBots");
            }
            else
            {
                OnSetMiniBots(data);
            }
        }

        private void OnGetMiniBotsHandler(CommandData data)
        {
            if (OnGetMiniBots == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetMiniBots");
            }
            else
            {
                OnGetMiniBots(data);
            }
        }
        #endregion
        #region Hangar

        /// <summary>
        /// Forwards HangarGetShip replies. SendGetShip returns the Guid it put in "messageId" for
        /// matching.
        /// </summary>
        private void OnGetShipHandler(CommandData data)
        {
            if (OnGetShip == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetShip");
            }
            else
            {
                OnGetShip(data);
            }
        }

        /// <summary>
        /// Registered for HangarGetLords and raises OnGetGenerals. It is separate from
        /// GetGeneralsHandler, which serves the GetGenerals command.
        /// </summary>
        private void OnGetGeneralsHandler(CommandData data)
        {
            if (OnGetGenerals == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetGenerals");
            }
            else
            {
                OnGetGenerals(data);
            }
        }

        /// <summary>
        /// Forwards GeneralChangeNotification pushes. The warning text names a different event than
        /// the one checked.
        /// </summary>
        private void OnGeneralChangeNotificationHandler(CommandData data)
        {
            if (OnGeneralChangeNotification == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnHangarEquipAction");
            }
            else
            {
                OnGeneralChangeNotification(data);
            }
        }

        /// <summary>
        /// Forwards BasesLocationChangeNotification pushes to OnBasesLocationChangeNotification.
        /// </summary>
        private void OnBasesLocationChangeNotificationHandler(CommandData data)
        {
            if (OnBasesLocationChangeNotification == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnBasesLocationChangeNotification");
            }
            else
            {
                OnBasesLocationChangeNotification(data);
            }
        }

        /// <summary>
        /// HireGeneral replies go to OnHireGeneralEvent, one of the events cleared by
        /// RemoveAllEventHandlers.
        /// </summary>
        private void OnHireGeneral(CommandData data)
        {
            if (OnHireGeneralEvent == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnHireGeneral");
            }
            else
            {
                OnHireGeneralEvent(data);
            }
        }

        /// <summary>
        /// DismissGeneral replies go to OnDismissGeneralEvent, which RemoveAllEventHandlers also
        /// clears.
        /// </summary>
        private void OnDismissGeneral(CommandData data)
        {
            if (OnDismissGeneralEvent == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnDismissGeneral");
            }
            else
            {
                OnDismissGeneralEvent(data);
            }
        }

        private void OnSetShipHandler(CommandData data)
        {
            if (OnSetShip == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnSetShip");
            }
            else
            {
                OnSetShip(data);
            }
        }

        /// <summary>
        /// Forwards GetBattles lists. The missing-subscriber warning is logged only when network
        /// logging is enabled.
        /// </summary>
        private void OnBattleListUpdateHandler(CommandData data)
        {
            if (OnGetBattleList == null)
            {
                if (AppGlobalVariables.LoggingNetworkEnabled)
                    UnityEngine.Debug.LogWarning("No handler for OnBattleListUpdate");
            }
            else
            {
                OnGetBattleList(data);

            }
        }
        #endregion
        #region Base
        /// <summary>
        /// The Shop object is built only when someone is subscribed, from the "shop" sub-object of
        /// the payload. Without a subscriber, the payload is not parsed at all.
        /// </summary>
        private void OnGetShopHandler(CommandData data)
        {
            if (OnGetShop == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnGetShop");
            }
            else
            {

                OnGetShop(new Shop.Shop(data.GetCommandData("shop")));
            }
        }

        /// <summary>
        /// Forwards BuildBuilding replies to OnBuildResponse.
        /// </summary>
        private void OnBuildHandler(CommandData data)
        {
            if (OnBuildResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnBuildCommandResponse in OnBuildHandler");
            }
            else
            {
                OnBuildResponse(data);
            }
        }

        /// <summary>
        /// Forwards Produce replies. The matching request comes from GetSendProduceCommand.
        /// </summary>
        private void OnProduceHandler(CommandData data)
        {
            if (OnProduceResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnProduceResponse in OnProduceHandler");
            }
            else
            {
                OnProduceResponse(data);
            }
        }

        /// <summary>
        /// Forwards CompleteOneProduction replies. The warning text is shared with
        /// OnProduceHandler.
        /// </summary>
        private void OnCompleteOneProductionHandler(CommandData data)
        {
            if (OnCompleteOneProductionResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnProduceResponse in OnProduceHandler");
            }
            else
            {
                OnCompleteOneProductionResponse(data);
            }
        }

        /// <summary>
        /// Event path for PauseResumeConveyor replies. It runs independently of the responders
        /// attached by SendPauseResumeConveyor.
        /// </summary>
        private void OnPauseResumeConveyorHandler(CommandData data)
        {
            if (OnPauseResumeConveyor == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnPauseResumeConveyor in OnPauseResumeConveyorHandler");
            }
            else
            {
                OnPauseResumeConveyor(data);
            }
        }

        /// <summary>
        /// Forwards UpgradeBuilding replies to OnUpgradeResponse.
        /// </summary>
        private void OnUpgradeHandler(CommandData data)
        {
            if (OnUpgradeResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnUpgradeResponse in OnUpgradeHandler");
            }
            else
            {
                OnUpgradeResponse(data);
            }
        }

        /// <summary>
        /// Forwards DestroyBuilding replies to OnDestroyResponse.
        /// </summary>
        private void OnDestroyHandler(CommandData data)
        {
            if (OnDestroyResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnDestroyResponse in OnDestroyHandler");
            }
            else
            {
                OnDestroyResponse(data);
            }
        }

        /// <summary>
        /// Forwards SalvageBuilding replies to OnSalvageResponse.
        /// </summary>
        private void OnSalvageHandler(CommandData data)
        {
            if (OnSalvageResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnSalvageResponse in OnSalvageHandler");
            }
            else
            {
                OnSalvageResponse(data);
            }
        }

        /// <summary>
        /// The payload is not passed on: OnReloadConfigurationEvent only tells subscribers that a
        /// reload was signalled.
        /// </summary>
        private void OnReloadConfigurationHandler(CommandData data)
        {
            if (OnReloadConfigurationEvent == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnReloadConfigurationEvent in OnReloadConfigurationHandler");
            }
            else
            {
                OnReloadConfigurationEvent();
            }
        }

        /// <summary>
        /// Forwards PauseResumeBuilding replies to OnPauseResumeBuildingResponse.
        /// </summary>
        private void OnPauseResumeBuildingHandler(CommandData data)
        {
            if (OnPauseResumeBuildingResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnPauseResumeBuildingResponse in OnPauseResumeBuildingHandler");
            }
            else
            {
                OnPauseResumeBuildingResponse(data);
            }
        }
        #endregion

        /// <summary>
        /// Serves the GetGenerals command, whose request comes from GetSendGetGeneralListCommand.
        /// </summary>
        private void GetGeneralsHandler(CommandData data)
        {
            if (GetGeneralsResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for GetGeneralResponse in GetGeneral");
            }
            else
            {
                GetGeneralsResponse(data);
            }
        }

        /// <summary>
        /// Shared by GetCurrentUserInRating, GetPointedUserInRating and GetRatingRange, so one
        /// event carries all three reply kinds. Subscribers must tell them apart from the payload.
        /// </summary>
        private void OnGetRatingPageHandler(CommandData data)
        {
            if (OnGetRatingPageResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for GetRatingPageResponse");
            }
            else
            {
                OnGetRatingPageResponse(data);
            }
        }

        /// <summary>
        /// Public, unlike most handlers, so the daily-bonus events can also be raised from outside
        /// with a payload the caller supplies.
        /// </summary>
        public void OnGetDailyBonusRerollHandler(CommandData data)
        {
            if (OnGetDailyBonusRerollResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for GetDailyBonusRerollResponse");
            }
            else
            {
                OnGetDailyBonusRerollResponse(data);
            }
        }

        /// <summary>
        /// Forwards DailyBonusCollect replies. SendDailyBonusCollectRequest also attaches its own
        /// responder to the same request.
        /// </summary>
        public void OnGetDailyBonusCollectHandler(CommandData data)
        {
            if (OnGetDailyBonusCollectResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for GetDailyBonusCollectResponse");
            }
            else
            {
                OnGetDailyBonusCollectResponse(data);
            }
        }
        /// <summary>
        /// Forwards DailyBonusActivateNextDay replies to their event.
        /// </summary>
        public void OnGetDailyBonusActivateNextDayHandler(CommandData data)
        {
            if (OnGetDailyBonusActivateNextDayResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for GetDailyBonusActivateNextDayResponse");
            }
            else
            {
                OnGetDailyBonusActivateNextDayResponse(data);
            }
        }
        /// <summary>
        /// Registered for DailyBonusReactivate, whose debug request is built by
        /// GetSendDailyBonusAddDaysDebugRequestCommand.
        /// </summary>
        public void OnGetDailyBonusAddDaysDebugHandler(CommandData data)
        {
            if (OnGetDailyBonusAddDaysDebugResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for GetDailyBonusAddDaysDebugResponse");
            }
            else
            {
                OnGetDailyBonusAddDaysDebugResponse(data);
            }
        }

        /// <summary>
        /// Forwards ConverTritiumToDeuterium replies to OnConverTritiumToDeuteriumResponse.
        /// </summary>
        private void OnConverTritiumToDeuteriumHandler(CommandData data)
        {
            if (OnConverTritiumToDeuteriumResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnConverTritiumToDeuterium");
            }
            else
            {
                OnConverTritiumToDeuteriumResponse(data);
            }
        }

        /// <summary>
        /// Sends the amount under "tritium" through the AsyncToken overload. The caller's delegate
        /// is attached as a responder, and the reply can also reach
        /// OnConverTritiumToDeuteriumResponse through dispatch.
        /// </summary>
        public void SendConverTritiumToDeuterium(int tritiumAmount, SendToServerResponseDelegate response)
        {
            CommandData requestData = new CommandData(ServerCommand.ConverTritiumToDeuterium);
            requestData.SetInt("tritium", tritiumAmount);
            SendToServer(requestData, response);
        }

        /// <summary>
        /// Forwards FinishBuilding notifications to OnFinishBuildingResponse.
        /// </summary>
        private void OnFinishBuildingHandler(CommandData data)
        {
            if (OnFinishBuildingResponse == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnFinishBuilding");
            }
            else
            {
                OnFinishBuildingResponse(data);
            }
        }

        /// <summary>
        /// Forwards QuestStateChangeNotification pushes to OnQuestStateChanged.
        /// </summary>
        private void OnQuestStateChangedHandler(CommandData data)
        {
            if (OnQuestStateChanged == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnQuestStateChanged");
            }
            else
            {
                OnQuestStateChanged(data);
            }
        }

        private void OnTutorialStepSet(CommandData data)
        {
            var success = data.GetBool("success");
           
        }

        #region Chats

        public event Action<CommandData> OnPushChatResponce;
        public event Action<CommandData> OnInviteToTeamResponse;
        public event Action<CommandData> OnInviteToBattleResponse;

        /// <summary>
        /// The chat and invite handlers stay silent when nobody is subscribed, with no warning,
        /// unlike most handlers in this class.
        /// </summary>
        private void OnPushChatHandler(CommandData data)
        {
            if (OnPushChatResponce != null)
                OnPushChatResponce(data);

        }
        /// <summary>
        /// Forwards TeamInviteNotification pushes to OnInviteToTeamResponse.
        /// </summary>
        private void OnTeamInviteHandler(CommandData data)
        {
            if (OnInviteToTeamResponse != null)
                OnInviteToTeamResponse(data);

        }
        /// <summary>
        /// Forwards BattleInviteNotification pushes to OnInviteToBattleResponse.
        /// </summary>
        private void OnBattleInviteHandler(CommandData data)
        {
            if (OnInviteToBattleResponse != null)
                OnInviteToBattleResponse(data);
        }
        #endregion

        /// <summary>
        /// Bypasses the event pattern: every premium-service creation push goes straight to the
        /// PremiumServicesController singleton, with no subscriber check.
        /// </summary>
        private void OnPremiumServiceCreatedNotification(CommandData data)
        {
            PremiumServicesController.Instance.OnCreatePremiumServiceNotificationReceived(data);
        }

        /*** All (private) sending methods ***/
        #region All (private) sending methods

        #region Get from server (push notifications)

        private void OnBattleAwakeHandler(CommandData data)
        {
            // Forwards BattleAwake pushes to OnBattleAwaken.
            if (OnBattleAwaken == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnBattleAwakeHandler");
            }
            else
            {
                OnBattleAwaken(data);
            }
        }
        /// <summary>
        /// Forwards generic EventNotification pushes to OnEventNotification.
        /// </summary>
        private void OnEventNotificationHandler(CommandData data)
        {
            if (OnEventNotification == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnEventNotification");
            }
            else
            {
                OnEventNotification(data);
            }
        }

        /// <summary>
        /// Forwards the auto-espionage premium notification to OnAutoEspionagePerformed.
        /// </summary>
        private void OnAutoEspionagePerformedHandler(CommandData data)
        {
            if (OnAutoEspionagePerformed == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnAutoEspionagePerformedHandler");
            }
            else
            {
                OnAutoEspionagePerformed(data);
            }
        }

        /// <summary>
        /// Forwards the auto-exploration premium notification to OnAutoExplorationPerformed.
        /// </summary>
        private void OnAutoExplorationPerformedHandler(CommandData data)
        {
            if (OnAutoExplorationPerformed == null)
            {
                UnityEngine.Debug.LogWarning("No handler for OnAutoExplorationPerformedHandler");
            }
            else
            {
                OnAutoExplorationPerformed(data);
            }
        }
        #endregion


        #region Sending login and register data


        /// <summary>
        /// Builds but does not send the login request, leaving the choice of overload to the
        /// caller. It still records username as AppGlobalVariables.CurrentLogin as soon as it is
        /// called, even if the command is never sent. "autoCreate" defaults to false.
        /// </summary>
        public static CommandData GetSendLoginCommand(string username, string password, bool autoCreate = false)
        {
            AppGlobalVariables.CurrentLogin = username;

            var commandData = new CommandData(ServerCommand.Login);

            commandData.SetString("name", username);
            commandData.SetString("password", password);

            // The version string is converted to an int by UpdaterLogic before sending. All login,
            // registration and account-link requests in this class send "version" the same way.
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            commandData.SetBool("autoCreate", autoCreate);

            // 3600 × 1000 = 3,600,000, one hour in milliseconds, which fits easily in an int. Each
            // login variant sends the same "duration".
            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            return commandData;
        }

        /// <summary>
        /// Token-based logins clear CurrentLogin to an empty string, because no user name is known
        /// on the client side.
        /// </summary>
        public void SendLoginViaFacebook(string accessToken, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            var commandData = new CommandData(ServerCommand.LoginViaFacebook);
            commandData.SetString("token", accessToken);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaTwitter(string token, string tokenSecret, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            var commandData = new CommandData(ServerCommand.LoginViaTwitter);
            commandData.SetString("token", token);
            // The secret goes under the key "tokenSecurity", next to "token".
            commandData.SetString("tokenSecurity", tokenSecret);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaWeb(string clientId, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            // Same command as SendLoginBasedOnPreviousSession, but this variant also clears
            // CurrentLogin.
            var commandData = new CommandData(ServerCommand.LoginBasedOnWebSessionId);
            commandData.SetString("siteClientId", clientId);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaLauncher(string token, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            var commandData = new CommandData(ServerCommand.LoginViaLauncherEvvitra);
            commandData.SetString("token", token);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// This method and the VK, Google and Steam variants below send an identical
        /// ServerCommand.Login payload: "token", "type" as the AuthType int, "clientType" 1,
        /// version, platform and duration. Only the AuthType argument distinguishes the provider.
        /// </summary>
        public void SendLoginViaLauncherNorviVel(string token, AuthType type, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;
            var commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            int hourduration = 3600 * 1000;
            commandData.SetInt("duration", hourduration);
            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaVK(string token, AuthType type, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;
            var commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            int hourduration = 3600 * 1000;
            commandData.SetInt("duration", hourduration);
            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Differs from the other AuthType logins only by the debug line logged before the request.
        /// </summary>
        public void SendLoginViaGoogle(string token, AuthType type, SendToServerResponseDelegate onResponse)
        {
            UnityEngine.Debug.Log("NetworkCommandsProcessor.Send.SendLoginViaGoogle");
            AppGlobalVariables.CurrentLogin = string.Empty;
            var commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            int hourduration = 3600 * 1000;
            commandData.SetInt("duration", hourduration);
            SendToServer(commandData, onResponse);
        }

        public void SendLoginViaSteam(string token, AuthType type, SendToServerResponseDelegate onResponse)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;
            var commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("token", token);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("clientType", 1);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            int hourduration = 3600 * 1000;
            commandData.SetInt("duration", hourduration);
            SendToServer(commandData, onResponse);
        }

        string GetOwnIp()
        {
            return Dns.GetHostEntry(Dns.GetHostName())
              .AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork)
              .ToString();
        }

        /// <summary>
        /// Uses ServerCommand.Login with the device id under "id" instead of "token". No responder
        /// is attached, so the outcome is visible only through dispatched events and
        /// OnDataReceived.
        /// </summary>
        public void SendLoginViaDeviceId(string deviceId, AuthType type)
        {
            AppGlobalVariables.CurrentLogin = string.Empty;

            var commandData = new CommandData(ServerCommand.Login);
            commandData.SetString("id", deviceId);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            commandData.SetInt("type", (int)type);

            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            SendToServer(commandData);
        }

        /// <summary>
        /// Sends registration data through the queue overload, which also raises onCommandSent. No
        /// responder is attached and CurrentLogin is not changed.
        /// </summary>
        public void SendRegister(string login, string password, string email, string userName)
        {
            var commandData = new CommandData(ServerCommand.Register);

            commandData.SetString("login", login);
            commandData.SetString("password", password);
            commandData.SetString("email", email);
            commandData.SetString("username", userName);

            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            SendToServer(commandData);
        }

        #endregion

        /// <summary>
        /// Links a Facebook token to the current account. The reply is dispatched to
        /// OnSetOnceFacebookId.
        /// </summary>
        public void SendSetOnceFacebookId(string accessToken)
        {

            var commandData = new CommandData(ServerCommand.SetOnceFacebookId);
            commandData.SetString("token", accessToken);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            SendToServer(commandData);
        }

        /// <summary>
        /// Only the AuthType is sent, as an int under "type", to say which external link to drop.
        /// </summary>
        public void SendResetExternalIdLink(AuthType authType)
        {

            var commandData = new CommandData(ServerCommand.ResetExternalIdLink);
            commandData.SetInt("type", (int)authType);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            SendToServer(commandData);
        }

        /// <summary>
        /// Enum values are cast to int and copied into an ArrayList, because SetArray takes an
        /// ArrayList. An empty list sends an empty array, and a null list throws in the foreach
        /// before anything is sent.
        /// </summary>
        public void SendPushSubscription(string deviceToken, DeviceType deviceType, List<NotificationType> notificationTypes)
        {

            var commandData = new CommandData(ServerCommand.PushSubscription);
            commandData.SetString("deviceToken", deviceToken);
            commandData.SetInt("deviceType", (int)deviceType);

            var notificationTypesArrayList = new ArrayList();
            foreach (var notificationType in notificationTypes)
            {
                notificationTypesArrayList.Add((int)notificationType);
            }
            commandData.SetArray("notificationTypes", notificationTypesArrayList);

            SendToServer(commandData);
        }

        /// <summary>
        /// Stores an external invite id together with its AuthType as an int.
        /// </summary>
        public void SaveExternalInvite(string id, AuthType type)
        {
            var commandData = new CommandData(ServerCommand.SaveExternalInvite);
            commandData.SetString("id", id);
            commandData.SetInt("type", (int)type);
            SendToServer(commandData);
        }

        /// <summary>
        /// Only the AuthType int is sent. The reply is dispatched to OnActivateExternalInviteAward.
        /// </summary>
        public void ActivateExternalInviteAward(AuthType authType)
        {
            var commandData = new CommandData(ServerCommand.ActivateExternalInviteAward);
            commandData.SetInt("type", (int)authType);
            SendToServer(commandData);

        }
        #region Debug sending methods
        /// <summary>
        /// Static debug sender that goes straight to the queue overload, so it can be called
        /// without the instance.
        /// </summary>
        public static void SendRecounPlayer(string name, int quantity)
        {
            var commandData = new CommandData(ServerCommand.LongRecountAccount);
            commandData.SetInt("quantity", quantity);
            commandData.SetString("name", name);
            SendToServer(commandData);
        }
        /// <summary>
        /// Static debug sender, addressed by player name.
        /// </summary>
        public static void SendTurnOffPremium(string name)
        {
            var commandData = new CommandData(ServerCommand.TurnOffPremium);
            commandData.SetString("name", name);
            SendToServer(commandData);
        }

        /// <summary>
        /// The base id is read from BaseView2.ShownBaseId when the command is built, not when it is
        /// sent. The quantity is a long, unlike most int fields here.
        /// </summary>
        public static CommandData GetSendSetResourcesCommand(EntityType type, long quantity)
        {
            var commandData = new CommandData(ServerCommand.SetResources);
            commandData.SetInt("type", (int)type);
            commandData.SetLong("quantity", quantity);
            commandData.SetLong("baseId", BaseView2.ShownBaseId);
            return commandData;
        }

        /// <summary>
        /// Builds a debug SetScience command from category, name and level without sending it.
        /// </summary>
        public static CommandData GetSetScienceCommand(string category, string name, int level)
        {
            var commandData = new CommandData(ServerCommand.SetScience);
            commandData.SetString("category", category);
            commandData.SetString("name", name);
            commandData.SetInt("level", level);
            return commandData;
        }

        /// <summary>
        /// Targets the base shown when the command is built, through BaseView2.ShownBaseId.
        /// </summary>
        public static CommandData GetSendComepleteAllConstructionsCommand()
        {
            var commandData = new CommandData(ServerCommand.CompleteAllConstructions);
            commandData.SetLong("baseId", BaseView2.ShownBaseId);
            return commandData;
        }

        public static CommandData GetSendEraseUserDataCommand()
        {
            return new CommandData(ServerCommand.EraseUserdata);
        }

        /// <summary>
        /// The mission-removal builders address the player under "username". The pointed variants
        /// add "missionId".
        /// </summary>
        public static CommandData GetRemoveAllInteractiveMissionsFromGamerCommand(string userName)
        {
            var commandData = new CommandData(ServerCommand.RemoveAllInteractiveMissionsFromGamer);
            commandData.SetString("username", userName);
            return commandData;
        }

        public static CommandData GetRemoveAllStandaloneMissionsFromGamerCommand(string userName)
        {
            var commandData = new CommandData(ServerCommand.RemoveAllStandaloneMissionsFromGamer);
            commandData.SetString("username", userName);
            return commandData;
        }

        public static CommandData GetRemovePointedInteractiveMissionsFromGamerCommand(string userName, string missionsId)
        {
            var commandData = new CommandData(ServerCommand.RemovePointedInteractiveMissionsFromGamer);
            commandData.SetString("username", userName);
            commandData.SetString("missionId", missionsId);
            return commandData;
        }

        public static CommandData GetRemovePointedStandaloneMissionsFromGamerCommand(string userName, string missionsId)
        {
            var commandData = new CommandData(ServerCommand.RemovePointedStandaloneMissionsFromGamer);
            commandData.SetString("username", userName);
            commandData.SetString("missionId", missionsId);
            return commandData;
        }        

        public static CommandData GetSendSetFakeDataCommand()
        {
            return new CommandData(ServerCommand.SetFakeData);
        }

        public static CommandData GetSendSetNewBaseCommand()
        {
            return new CommandData(ServerCommand.SetNewBase);
        }

        public static CommandData GetSendSetFakeDataForPublishersCommand()
        {
            return new CommandData(ServerCommand.SetFakeDataForPublishers);
        }
        #endregion
        #region Building level-up commands
        /// <summary>
        /// Builds the production order for the shown base. "premiumSlot" defaults to false, and
        /// count goes out as "quantity".
        /// </summary>
        public static CommandData GetSendProduceCommand(int buildingId, EntityType type, int count, bool premium = false)
        {
            var commandData = new CommandData(ServerCommand.Produce);
            commandData.SetLong("baseId", BaseView2.ShownBaseId);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("quantity", count);
            commandData.SetInt("buildingId", buildingId);
            commandData.SetBool("premiumSlot", premium);
            return commandData;
        }

        /// <summary>
        /// The conveyor index goes out as "slotId". Two responders are attached in order: the
        /// internal one that hides the waiting popup, then the caller's. The popup is shown only
        /// after the command has been handed to SendToServer.
        /// </summary>
        public void SendPauseResumeConveyor(int buildingId, int conveyorId, bool work, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.PauseResumeConveyor);
            commandData.SetLong("baseId", BaseView2.ShownBaseId);
            commandData.SetInt("buildingId", buildingId);
            commandData.SetInt("slotId", conveyorId);
            commandData.SetBool("hasToWork", work);
            SendToServer(commandData, OnPauseResumeConveyorResponse, onResponse);
            WaitingTimerPopup.Show();
        }

        /// <summary>
        /// Hides the waiting popup for any reply, successful or not, because the response data is
        /// never inspected.
        /// </summary>
        private void OnPauseResumeConveyorResponse(CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();
        }
        #endregion
        #region BattleActions

        /// <summary>
        /// Uses the general chosen for battle from BattleClient. "battleId" is sent only when no
        /// replay is playing.
        /// </summary>
        public void SendGetConfig()
        {
            var command = new CommandData(ServerCommand.GetBattleConfig);
            command.SetLong("lordId", BattleClient.CurrentGeneralIdForBattle);
            if (!BattleRepeatController.ReplayIsPlaying)
                command.SetString("battleId", BattleClient.EnteredBattleId);
            SendToServer(command);
        }

        public void SendGetData(string battleId)
        {
            var command = new CommandData(ServerCommand.GetBattleData);
            command.SetLong("lordId", BattleClient.CurrentGeneralIdForBattle);
            command.SetString("battleId", battleId);
            if (!BattleRepeatController.ReplayIsPlaying)
                command.SetString("battleId", BattleClient.EnteredBattleId);
            SendToServer(command);
        }

        /// <summary>
        /// Sends the shot along with the client tick under "clientt". The reply is unpacked only
        /// when onResponse is given: it receives GetSuccess of the reply and its "servt" value, so
        /// a reply missing "success" is reported as false.
        /// </summary>
        public void SendShoot(long time, int slot, int angle, int power, long lordId, Action<bool, long> onResponse = null)
        {
            var commandData = new CommandData(ServerCommand.Shoot);

            commandData.SetLong("time", time);
            commandData.SetInt("slot", slot);
            commandData.SetInt("angle", angle);
            commandData.SetInt("power", power);
            commandData.SetLong("lordId", lordId);
            commandData.SetLong("clientt", AppGlobalVariables.ServerTick);
            if (!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, (responseData, requestData) =>
                                              {
                                                  if (onResponse != null)
                                                  {
                                                      var success = GetSuccess(responseData);
                                                      long serverTime = responseData.GetLong("servt");
                                                      onResponse(success, serverTime);
                                                  }
                                              });

        }

        /// <summary>
        /// Uses the Action&lt;bool&gt; overload, so the caller sees only GetSuccess of the reply.
        /// </summary>
        public void SendRespawnInBattle(Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.RespawnInBattle);
            if (!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// The callback fires for any reply, successful or failed, and receives no result.
        /// </summary>
        public void SendLeaveGeneralInBattle(Action onBattleLeft)
        {
            var commandData = new CommandData(ServerCommand.LeaveGeneralInBattle);
            SendToServer(commandData, (responseData, requestData) =>
                                          {
                                              if (onBattleLeft != null)
                                              {
                                                  onBattleLeft();
                                              }
                                          });
        }

        /// <summary>
        /// response1 becomes the first responder and response2 goes into the params array, so both
        /// are attached in that order. The optional battleId is written only when it is non-empty.
        /// </summary>
        public void SendActivateAutopilot(long shipId, string battleId = null, SendToServerResponseDelegate response1 = null, SendToServerResponseDelegate response2 = null)
        {
            var commandData = new CommandData(ServerCommand.ActivateAutopilot);
            commandData.SetLong("shipId", shipId);
            if (!string.IsNullOrEmpty(battleId))
            {
                commandData.SetString("battleId", battleId);
            }

            if (!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, response1, response2);
        }

        public void SendDeActivateAutopilot(long shipId, string battleId = null, SendToServerResponseDelegate response1 = null, SendToServerResponseDelegate response2 = null)
        {
            var commandData = new CommandData(ServerCommand.DeactivateAutopilot);
            commandData.SetLong("shipId", shipId);
            if (!string.IsNullOrEmpty(battleId))
            {
                commandData.SetString("battleId", battleId);
            }

            if (!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);

            SendToServer(commandData, response1, response2);
        }

        /// <summary>
        /// Both the invited name and the battle id come from the caller, not from BattleClient.
        /// </summary>
        public void SendInviteUserInBattleFromBossCard(string name, string battleId, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.BattleTeamInviteUserFromBossCard);
            commandData.SetString("name", name);
            commandData.SetString("battleId", battleId);

            SendToServer(commandData, onResponse);
        }

        #endregion
        #region Shop Actions
        /// <summary>
        /// Request for the shop. Its reply reaches OnGetShop through OnGetShopHandler as a parsed
        /// Shop.
        /// </summary>
        public void SendShopReload()
        {
            SendToServer(new CommandData(ServerCommand.ShopReload));
        }

        /// <summary>
        /// Buys by lot id through the queue overload, with no responder attached.
        /// </summary>
        public void SendBuyLot(int lotId)
        {
            var commandData = new CommandData(ServerCommand.BuyLot);
            commandData.SetInt("lotId", lotId);
            SendToServer(commandData);
        }
        #endregion
        #region Hangar Actions

        /// <summary>
        /// Tags the request with a new Guid under "messageId" and returns that Guid, so the caller
        /// can match it against later replies.
        /// </summary>
        public Guid SendGetShip(int lordId)
        {
            var requestId = Guid.NewGuid();
            var commandData = new CommandData(ServerCommand.HangarGetShip);
            commandData.SetInt("lordId", lordId);
            commandData.SetString("messageId", requestId.ToString());
            SendToServer(commandData);
            return requestId;
        }

        public void SendSetShip(ArrayList weapons)
        {
            UnityEngine.Debug.Log("SEND SET SHIP");
        }

        public void SendGetMiniBots()
        {
            UnityEngine.Debug.Log("SendGetMiniBots");
        }

        public void SendSetMiniBots(int nMiniBots)
        {
            UnityEngine.Debug.Log("SendSetMiniBots");
        }
        #endregion
        #region More Actions & Friends

        /// <summary>
        /// Uses the general at index 0 of PlayerModel.CurrPlayer, so the player needs at least one
        /// general before this is called.
        /// </summary>
        public void SendBattleStartMoreAction(SendToServerResponseDelegate onResponse)
        {
            CommandData command = new CommandData(ServerCommand.BattleStartMoreAction);
            command.SetLong("lordId", PlayerModel.CurrPlayer.GetGeneralByInd(0).Id);
            SendToServer(command, onResponse);
        }
        #endregion
        #region General Command

        public static CommandData GetSendGetGeneralListCommand()
        {
            return new CommandData(ServerCommand.GetGenerals);
        }

        /// <summary>
        /// Debug builder that sends lordId as a long and the level under "lordLevel".
        /// </summary>
        public static CommandData GetSetFakeLordLevelCommand(long lordId, int levelID)
        {
            var commandData = new CommandData(ServerCommand.SetFakeLordLevel);
            commandData.SetLong("lordId", lordId);
            commandData.SetInt("lordLevel", levelID);
            return commandData;
        }

        /// <summary>
        /// Builds a ReturnLordFromAction command for the given lordId without sending it.
        /// </summary>
        public static CommandData GetSendReturnLordFromFightCommand(long lordId)
        {
            var commandData = new CommandData(ServerCommand.ReturnLordFromAction);
            commandData.SetLong("lordId",lordId);
            return commandData;
        }

        /// <summary>
        /// Sends BattleFightExit, whose reply is also dispatched to OnLeaveBattle through
        /// OnExitFromBattleResponce. Here the caller receives only the success flag.
        /// </summary>
        public void SendLeaveBattleFromBattleScene(long lordId, string battleId, Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.BattleFightExit);
            commandData.SetString("battleId", battleId);
            commandData.SetLong("lordId", lordId);
            SendToServer(commandData, onResponse);
        }
        #endregion
        #region Rating Function

        /// <summary>
        /// The three rating requests share one layout: filter and sort through SetFilterAndSorting,
        /// then direction, "count" as page size, and a fresh Guid under "messageId", which is
        /// returned. Their replies share OnGetRatingPageResponse.
        /// </summary>
        public Guid SendCurrentPlayerRatingPageRequest(
            RatingFilter filter,
            RatingField sortingField,
            bool sortingAscending,
            int pageSize )
        {
            Guid newRequestId = Guid.NewGuid();
            var commandData = new CommandData(ServerCommand.GetCurrentUserInRating);
            SetFilterAndSorting(commandData, filter, sortingField);
            commandData.SetBool("sortingAscending", sortingAscending);
            commandData.SetInt("count", pageSize);
            commandData.SetString("messageId", newRequestId.ToString());
            SendToServer(commandData);
            return newRequestId;
        }

        public Guid SendPointedPlayerRatingPageRequest(
            string playerName,
            RatingFilter filter,
            RatingField sortingField,
            bool sortingAscending,
            int pageSize )
        {
            Guid newRequestId = Guid.NewGuid();
            var commandData = new CommandData(ServerCommand.GetPointedUserInRating);
            // ToUpper() without arguments uses the current culture, so the searched name is
            // upper-cased by the device's locale rules.
            commandData.SetString("name", playerName.ToUpper());
            SetFilterAndSorting(commandData, filter, sortingField);
            commandData.SetBool("sortingAscending", sortingAscending);
            commandData.SetInt("count", pageSize);
            commandData.SetString( "messageId",newRequestId.ToString() );
            SendToServer(commandData);
            return newRequestId;
        }

        public Guid SendCertainRatingPageRequest( int offsetInRows,
            RatingFilter filter,
            RatingField sortingField,
            bool sortingAscending,
            int pageSize )
        {
            Guid newRequestId = Guid.NewGuid();
            var commandData = new CommandData(ServerCommand.GetRatingRange);
            // -1 is the sentinel for "no offset". In that case "startPosition" is omitted
            // entirely, while 0 or any other value is sent.
            if (offsetInRows != -1)
            {
                commandData.SetInt("startPosition", offsetInRows);
            }
            SetFilterAndSorting(commandData, filter, sortingField);
            commandData.SetBool("sortingAscending", sortingAscending);
            commandData.SetString("messageId", newRequestId.ToString());
            commandData.SetInt("count", pageSize);
            SendToServer(commandData);
            return newRequestId;
        }

        /// <summary>
        /// "ratingFilter" is always written. "sortingFieldId" is left out only for FRACTIONS sorted
        /// by FRACTION and for CLANS sorted by CLAN_NAME. Example: CLANS with CLAN_NAME sends only
        /// the filter, while CLANS with any other field also sends the field id.
        /// </summary>
        private void SetFilterAndSorting(CommandData data, RatingFilter filter, RatingField sortingField)
        {
            data.SetInt("ratingFilter", (int)filter);
            if (filter == RatingFilter.FRACTIONS
                && sortingField == RatingField.FRACTION)
            {
                return; 
            }
            if (filter == RatingFilter.CLANS
                && sortingField == RatingField.CLAN_NAME)
            {
                return;
            }
            data.SetInt("sortingFieldId", (int)sortingField);
        }

        #endregion

        #region Daily Bonus
        /// <summary>
        /// Sent with no responder. The reply reaches subscribers only through
        /// OnGetDailyBonusRerollResponse.
        /// </summary>
        public void SendDailyBonusRerollRequest()
        {
            SendToServer(new CommandData(ServerCommand.DailyBonusReroll));
        }

        /// <summary>
        /// Unlike the reroll and next-day requests, this one attaches the caller's responder as
        /// well.
        /// </summary>
        public void SendDailyBonusCollectRequest(SendToServerResponseDelegate onResponse)
        {
            SendToServer(new CommandData(ServerCommand.DailyBonusCollect), onResponse);
        }

        public void SendDailyBonusActivateNextDayRequest()
        {
            SendToServer(new CommandData(ServerCommand.DailyBonusActivateNextDay));
        }

        /// <summary>
        /// Debug builder that always sends "day" as 1.
        /// </summary>
        public static CommandData GetSendDailyBonusAddDaysDebugRequestCommand()
        {
            var commandData = new CommandData(ServerCommand.DailyBonusReactivate);
            commandData.SetInt("day", 1);
            return commandData;
        }

        private void OnDailyBonusAddDaysResponse(CommandData responseData, CommandData requestData)
        {
            var success = responseData.GetBool("success");
            UnityEngine.Debug.Log("Convenient response handling worked, success = " + success);
        }

        #endregion

        #region tutorial

        /// <summary>
        /// Logs the step and sends it as "tutorialStep". A null onResponse attaches no responder.
        /// </summary>
        public void SendSetTutorialStep(int finishedStep, SendToServerResponseDelegate onResponse = null)
        {
            UnityEngine.Debug.Log("Set tutorial step " + finishedStep);

            var commandData = new CommandData(ServerCommand.TutorialSetStep);
            commandData.SetInt("tutorialStep", finishedStep);

            SendToServer(commandData, onResponse);
        }

        public void SendBattleStartTutorialTraining(SendToServerResponseDelegate onResponse)
        {
            SendToServer(GetSendBattleStartTutorialTrainingCommand(), onResponse);
        }

        /// <summary>
        /// Static builder reused by SendBattleStartTutorialTraining. Like
        /// SendBattleStartMoreAction, it takes the general at index 0.
        /// </summary>
        public static CommandData GetSendBattleStartTutorialTrainingCommand()
        {
            CommandData command = new CommandData(ServerCommand.BattleStartTutorialTraining);
            command.SetLong("lordId", PlayerModel.CurrPlayer.GetGeneralByInd(0).Id);
            return command;
        }
        #endregion
        #endregion

        /*** Other methods (for other classes) ***/
        #region Other methods
        #region Sending methods
        /// <summary>
        /// Отправка данных на сервер
        /// </summary>
        /// <param name="data">Отправляемые данные</param>
        public static void SendToServer(CommandData data)
        {
            // Fire-and-forget path: queues on NetworkClient and then notifies onCommandSent. No
            // reply tracking is set up.
            NetworkClient.Instance.PutInQueue(data);
            if (onCommandSent != null)
            {
                onCommandSent(data);
            }
        }

        /// <summary>
        /// Builds the ServerReady request with the client language under "locale".
        /// </summary>
        public static CommandData GetSendServerReadyCommand()
        {
            var commandData = new CommandData(ServerCommand.ServerReady);
            commandData.SetString("locale", AppGlobalVariables.ClientLanguage);
            return commandData;
        }

        /// <summary>
        /// Adapts a bool callback onto the delegate overload. The responder is attached even when
        /// response is null, and then it simply does nothing. This path does not raise
        /// onCommandSent.
        /// </summary>
        public static void SendToServer(CommandData requestData, Action<bool> response)
        {
            SendToServer(requestData, (responseData, requestData2) =>
            {
                if (response != null)
                {
                    bool success = GetSuccess(responseData);
                    response(success);
                }
            });
        }
        
        /// <summary>
        /// Responders receive the server reply first and the original request second, so a shared
        /// callback can tell which request it belongs to.
        /// </summary>
        public delegate void SendToServerResponseDelegate(CommandData responseData, CommandData requestData);

        /// <summary>
        /// Reads the numeric "cmd" tag from the request and runs it as a SendDataCommand.
        /// Responders are attached in order: response first if non-null, then each entry of
        /// responses. The token is returned, so callers can attach more responders afterwards.
        /// </summary>
        public static AsyncToken SendToServer(CommandData requestData, SendToServerResponseDelegate response, params SendToServerResponseDelegate[] responses)
        {
            int commandTag = requestData.GetInt("cmd");
            AsyncToken token = Command.Execute(new SendDataCommand(commandTag, requestData));
            if (response != null)
                token.AddResponder(new BareCommandDataResponder(response, requestData));
            foreach (var r in responses)
            {
                token.AddResponder(new BareCommandDataResponder(r, requestData));
            }
            return token;
        }

        /// <summary>
        /// Wraps several CommandData objects into one CommandsBatch under "commands". Responders
        /// receive the batch wrapper as requestData, not the individual commands.
        /// </summary>
        public static AsyncToken SendToServer(ArrayList requestsData, SendToServerResponseDelegate response, params SendToServerResponseDelegate[] responses)
        {
            CommandData requestData = new CommandData(ServerCommand.CommandsBatch);
            requestData.SetArray("commands", requestsData);
            return SendToServer(requestData, response, responses);
        }

        #endregion
        #region Sending commands inside other clients/controllers

        public static CommandData GetSendFreezeBotsCommand()
        {
            return GetSetBotStatusCommand(true);
        }

        public static CommandData GetSendUnfreezeBotsCommand()
        {
            return GetSetBotStatusCommand(false);
        }

        /// <summary>
        /// Shared by the freeze and unfreeze builders, which differ only in "state". "battleId" is
        /// added only outside replays.
        /// </summary>
        private static CommandData GetSetBotStatusCommand(bool status)
        {
            var commandData = new CommandData(ServerCommand.FreezeBots);
            commandData.SetBool("state", status);
            if (!BattleRepeatController.ReplayIsPlaying)
                commandData.SetString("battleId", BattleClient.EnteredBattleId);
            return commandData;
        }

        /// <summary>
        /// The optional name goes under "to" here but under "from" in SendUnSubscribeForChat. A
        /// null name leaves the key out.
        /// </summary>
        public void SendSubscribeForChat(ChatController.ChatType type, string subscriberName, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.ChatSubscribe);
            commandData.SetInt("type", (int)type);
            if (subscriberName != null)
            {
                commandData.SetString("to", subscriberName);
            }

            SendToServer(commandData, onResponse);
        }

        public void SendUnSubscribeForChat(ChatController.ChatType type, string subscriberName, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.ChatUnSubscribe);
            commandData.SetInt("type", (int)type);
            if (subscriberName != null)
            {
                commandData.SetString("from", subscriberName);
            }
            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// "usersList" and "to" are each sent only when non-null, while "body" is always set, even
        /// when bodyText is null.
        /// </summary>
        public void SendMessageOnChat(ChatController.ChatType type, ArrayList subscriberName, string bodyText, string To, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.SendMessageOnChat);
            commandData.SetInt("type", (int)type);
            if (subscriberName != null)
            {
                commandData.SetArray("usersList", subscriberName);
            }

            if (To != null)
            {
                commandData.SetString("to", To);
            }
            commandData.SetString("body", bodyText);
            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// The lock duration is sent as a caller-supplied string, not a number.
        /// </summary>
        public void SendLockChat(string userName, string lockDuration, string description, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.ChatLock);
            commandData.SetString("username", userName);
            commandData.SetString("lockDuration", lockDuration);
            commandData.SetString("description", description);
            SendToServer(commandData, onResponse);
        }
        
        /// <summary>
        /// Builds the same web-session login as SendLoginBasedOnPreviousSession without sending it.
        /// It adds a new Guid under "messageId" unless that key is already present. Neither method
        /// changes CurrentLogin.
        /// </summary>
        public CommandData CreateLoginBasedOnPreviousSessionCommand(string clientId)
        {
            var commandData = new CommandData(ServerCommand.LoginBasedOnWebSessionId);
            commandData.SetString("siteClientId", clientId);

            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));
            commandData.SetString("platform", UnityEngine.Application.platform.ToString());
            if (!commandData.ContainsKey("messageId")) commandData.SetString("messageId", Guid.NewGuid().ToString());
            int hourduration = 3600 * 1000;
            commandData.SetInt("duration", hourduration);

            return commandData;
        }

        /// <summary>
        /// Sends the web-session login with the caller's responder. Unlike SendLoginViaWeb, it
        /// leaves CurrentLogin as it was.
        /// </summary>
        public void SendLoginBasedOnPreviousSession(string clientId, SendToServerResponseDelegate onResponse)
        {
            var commandData = new CommandData(ServerCommand.LoginBasedOnWebSessionId);
            commandData.SetString("siteClientId", clientId);
            commandData.SetInt("version", UpdaterLogic.StringVersionToObsoleteInt(AppGlobalVariables.VersionNumber));

            commandData.SetString("platform", UnityEngine.Application.platform.ToString());

            int hourduration = 3600 * 1000;

            commandData.SetInt("duration", hourduration);

            SendToServer(commandData, onResponse);
        }

        /// <summary>
        /// Sends BattleDemo with no extra fields and attaches the caller's responder.
        /// </summary>
        public void SendStartDemoBattle(SendToServerResponseDelegate onResponse)
        {
            SendToServer(new CommandData(ServerCommand.BattleDemo), onResponse);
        }
        #endregion
        #endregion
    }
}
