/*
 * Sends account-settings requests to the server and applies the answers. It reads the player's
 * sign-in methods into AuthMethodsModel, into analytics or into a Steam callback. It also changes
 * the password, sets a one-time login and password, and changes the e-mail, showing a localized
 * alert when the server reports an error. OnLogin records, once per account in server-stored
 * client data, the first platform, the game portal and the tutorial version. It then applies the
 * tutorial version to the tutorial model and config on every login.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Quests;
using AstroLords.Tutorial;
using UnityEngine;

namespace AstroLords.AccountSettings
{
    public class AccountSettingsController
    {
        /// <summary>
        /// Keys of client data stored on the server through QuestsController. Each is written only
        /// when absent, so it keeps the first value seen.
        /// </summary>
        private const string InitialPlatform = "InitialPlatform";
        private const string InitialGamePortal = "GamePortal";
        private const string TutorialVersion = "TutorialVersion";
        
        /// <summary>
        /// The current player's AuthMethodsModel seen through IModelControllable. The model
        /// implements those setters explicitly, so they are reachable here but not through the
        /// model's public members.
        /// </summary>
        private static IModelControllable ControlledModel
        {
            get { return AuthMethodsModel.CurrPlayerInstance; }
        }

        public static void SendGetLoginRequest(Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.ListAuthTypesPerUser);
            NetworkCommandsProcessor.SendToServer(commandData,
                ((responseData, requestData) =>
                {
                    // The parsed methods replace the model's data even when success is false, and
                    // the model becomes Inited either way.
                    var success = NetworkCommandsProcessor.GetSuccess(responseData);
                    var parsedReceive = ParseAuthTypeReceive(responseData);
                    ControlledModel.SetAuthMethods(parsedReceive);
                    // onResponse may be null; when given, it receives the server's success flag
                    // after the model is updated.
                    if (onResponse != null) onResponse(success);
                }));
        }

        public static void SendGetLoginRequestForAnalytics()
        {
            NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.ListAuthTypesPerUser), OnAuthTypesReceivedForGa);
        }

        private static void OnAuthTypesReceivedForGa(CommandData responseData, CommandData requestData)
        {
            var parsedReceive = ParseAuthTypeReceive(responseData);
            // Only feeds analytics; AuthMethodsModel stays untouched.
            GoogleAnalytics.Instance.SetAuthMethods(parsedReceive);
        }

        public static void SendGetLoginRequestForSteam(NetworkCommandsProcessor.SendToServerResponseDelegate OnAuthTypesReceivedForSteam)
        {
            var commandData = new CommandData(ServerCommand.ListAuthTypesPerUser);
            // The caller's delegate receives the raw response and does its own parsing.
            NetworkCommandsProcessor.SendToServer(commandData, OnAuthTypesReceivedForSteam);
        }

        private static Dictionary<AuthType, string> ParseAuthTypeReceive(CommandData responseData)
        {
            // Builds an AuthType map from whichever keys the response holds; absent keys are
            // skipped and other keys are ignored. Some server keys differ from the enum names:
            // APPLE maps to APPLE_GAMECENTER, IFA to DEVICE, BISBOG to LAUNCHER and GAME_XP to
            // GAMEXP. A response holding only login and GOOGLE yields two entries, LOGIN and
            // GOOGLE.
            var parsedAuthTypes = new Dictionary<AuthType, string>();
            if (responseData.ContainsKey("login"))
            {
                parsedAuthTypes.Add(AuthType.LOGIN, responseData.GetString("login"));
            }
            if (responseData.ContainsKey("FACEBOOK"))
            {
                parsedAuthTypes.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
            }
            if (responseData.ContainsKey("GOOGLE"))
            {
                parsedAuthTypes.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
            }
            if (responseData.ContainsKey("APPLE"))
            {
                parsedAuthTypes.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
            }
            if (responseData.ContainsKey("VK"))
            {
                parsedAuthTypes.Add(AuthType.VK, responseData.GetString("VK"));
            }
            if (responseData.ContainsKey("TWITTER"))
            {
                parsedAuthTypes.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
            }
            if (responseData.ContainsKey("IFA"))
            {
                parsedAuthTypes.Add(AuthType.DEVICE, responseData.GetString("IFA"));
            }
            if (responseData.ContainsKey("BISBOG"))
            {
                parsedAuthTypes.Add(AuthType.LAUNCHER, responseData.GetString("BISBOG"));
            }
            if (responseData.ContainsKey("IPLAYER"))
            {
                parsedAuthTypes.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
            }
            if (responseData.ContainsKey("GAME_XP"))
            {
                parsedAuthTypes.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
            }
            return parsedAuthTypes;
        }

        public static void SendChangePlayerPassword(string oldPass, string newPass, Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.ProfileChangeUserPassword);
            commandData.SetString("password", oldPass);
            commandData.SetString("newPassword", newPass);

            NetworkCommandsProcessor.SendToServer(commandData, ((responseData, requestData) =>
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (!success)
                {
                    // The server's error string is used as the localization key of the alert, and
                    // success shows GAME_PASS_CHANGED. In both cases onResponse runs after the
                    // alert.
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("GAME_PASS_CHANGED");
                }

                if (onResponse != null) onResponse(success);
            }));
        }

        public static void SendSetLogin(string login, string newPass, Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.SetOnceLoginAndPassword);
            commandData.SetString("password", newPass);
            commandData.SetString("login", login);
            // The login is sent as the name as well.
            commandData.SetString("name", login);

            NetworkCommandsProcessor.SendToServer(commandData, ((responseData, requestData) =>
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);

                if (success)
                {
                    // Adds a LOGIN entry to the model. The model must already hold the sign-in
                    // methods from SendGetLoginRequest and must have no LOGIN entry yet.
                    ControlledModel.SetLogin(login);
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }

                if (onResponse != null) onResponse(success);
            }));
        }

        public static void SendChangeEmail(string email, Action<bool> onResponse)
        {
            var commandData = new CommandData(ServerCommand.ProfileChangeUserEmail);
            commandData.SetString("email", email);

            NetworkCommandsProcessor.SendToServer(commandData, (responseData, requestData) =>
            {
                var success = NetworkCommandsProcessor.GetSuccess(responseData);

                if (success)
                {
                    // On success only the e-mail shown by ProfileView2 is updated; on failure the
                    // alert uses the server's error key.
                    ProfileView2.ShownPersonalData.email = email;
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }

                if (onResponse != null) onResponse(success);
            });
        }

        public static void OnLogin()
        {
            // Runs the first-login bookkeeping and applies the tutorial version on every login.
            SavePlatformPortalAndTutorialVersion();
        }

        private static void SavePlatformPortalAndTutorialVersion()
        {
            // Stored only once, so a later login on another platform leaves the first value in
            // place.
            if (!QuestsController.ClientDataOnServerExists(InitialPlatform))
            {
                int runtimePlatform = -1;
                // Maps Application.platform to a stored integer code; for example Android stores
                // 10 and WindowsPlayer stores 2.
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:
                        runtimePlatform = 0;
                        break;
                    case RuntimePlatform.OSXPlayer:
                      runtimePlatform = 1;
                      break;
                    case RuntimePlatform.WindowsPlayer:
                      runtimePlatform = 2;
                      break;
                    case RuntimePlatform.OSXWebPlayer:
                      runtimePlatform = 3;
                      break;
                    case RuntimePlatform.OSXDashboardPlayer:
                      runtimePlatform = 4;
                      break;
                    case RuntimePlatform.WindowsWebPlayer:
                      runtimePlatform = 5;
                      break;
                    case RuntimePlatform.WindowsEditor:
                      runtimePlatform = 6;
                      break;
                    case RuntimePlatform.IPhonePlayer:
                      runtimePlatform = 7;
                      break;
                    case RuntimePlatform.XBOX360:
                      runtimePlatform = 8;
                      break;
                    case RuntimePlatform.PS3:
                      runtimePlatform = 9;
                      break;
                    case RuntimePlatform.Android:
                      runtimePlatform = 10;
                      break;
                    case RuntimePlatform.LinuxPlayer:
                      runtimePlatform = 11;
                      break;
                    case RuntimePlatform.WP8Player:
                      runtimePlatform = 16;
                      break;
                    case RuntimePlatform.TizenPlayer:
                      runtimePlatform = 17;
                      break;
                    case RuntimePlatform.PSP2:
                      runtimePlatform = 18;
                      break;
                    case RuntimePlatform.PS4:
                      runtimePlatform = 19;
                      break;
                    case RuntimePlatform.XboxOne:
                      runtimePlatform = 20;
                      break;
                    case RuntimePlatform.SamsungTVPlayer:
                      runtimePlatform = 21;
                      break;
                }

                // Platforms outside the switch keep -1 and store nothing, so the check runs again
                // at the next login.
                if (runtimePlatform != -1)
                {
                    QuestsController.SaveClientDataOnServer(InitialPlatform, runtimePlatform);
                }
            }

            if (!QuestsController.ClientDataOnServerExists(InitialGamePortal))
            {
                GamePortal gamePortal = GamePortal.UNKNOWN;

                gamePortal = ConfigMaster.Instance.GamePortal;

                // The portal from ConfigMaster is stored as its integer enum value.
                QuestsController.SaveClientDataOnServer(InitialGamePortal, (int)gamePortal);
            }

            string tutorialVersion;
            if (!QuestsController.ClientDataOnServerExists(TutorialVersion))
            {
                // On the first login, the chosen version's code is stored only if
                // TutorialVersionCodes knows the name. The name is applied locally either way.
                tutorialVersion = GetTutorialVersion();

                if (ConfigMaster.Instance.TutorialVersionCodes.ContainsKey(tutorialVersion))
                {
                    var tutorialVersionCode = ConfigMaster.Instance.TutorialVersionCodes[tutorialVersion];
                    QuestsController.SaveClientDataOnServer(TutorialVersion, tutorialVersionCode);
                }
            }
            else
            {
                tutorialVersion = string.Empty;
                // Later logins turn the stored code back into a name by searching the code table.
                // If no code matches, the version stays an empty string.
                var tutorialVersionCode = QuestsController.GetClientDataIntOnServer(TutorialVersion);
                foreach (var codePair in ConfigMaster.Instance.TutorialVersionCodes)
                {
                    if (codePair.Value == tutorialVersionCode)
                    {
                        tutorialVersion = codePair.Key;
                        break;
                    }
                }
            }

            // Both the tutorial model and the tutorial config receive the same version, whichever
            // branch produced it.
            TutorialControlsModel.SetTutorialVersion(tutorialVersion);
            TutorialConfig.Instance.InitWithTutorialVersion(tutorialVersion);
        }

        private static string GetTutorialVersion()
        {
            // Starts from the platform default, which a claimed tutorial-choice quest overrides.
            var tutorialVersion = ConfigMaster.PlatformDependant.TutorialVersion;

            var questModel = QuestsModel.Instance.GetQuestByName("T_BATTLE_TUTORIAL_CHOSEN", true);
            if (questModel != null && questModel.ClaimedCount > 0)
            {
                tutorialVersion = "BATTLE_TUTORIAL";
            }

            // The building check runs last, so when both quests have been claimed the result is
            // ReleaseTutorialWebExe.
            questModel = QuestsModel.Instance.GetQuestByName("T_BUILDING_TUTORIAL_CHOSEN", true);
            if (questModel != null && questModel.ClaimedCount > 0)
            {
                tutorialVersion = "ReleaseTutorialWebExe";
            }

            return tutorialVersion;
        }
    }
}
