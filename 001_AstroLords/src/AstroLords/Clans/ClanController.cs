/*
 * Sends the clan commands and keeps ClansModel current. The clan state comes in the ServerReady
 * data ("clan") and in the "clan" sync: {"clan": ClanModel or absent, "invitesIncoming": [clan
 * names], "invitesOutcoming": [player names]}. A command that changes membership or skills asks
 * for that sync once the server has agreed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;

namespace AstroLords.Clans
{
    public static class ClanController
    {
        /// <summary>
        /// A login payload without a "clan" entry is passed on as an empty sync, giving a null clan
        /// and two empty invite lists.
        /// </summary>
        public static void OnLogin(CommandData serverReadyData)
        {
            UpdateClan(serverReadyData.GetCommandDataOrNull("clan") ?? new CommandData());
        }

        public static void UpdateClan(CommandData data)
        {
            // An absent "clan" key means the player has no clan, so both the player's clan name
            // and ClansModel receive null.
            CommandData clanData = data.GetCommandDataOrNull("clan");
            ClanModel clan = clanData != null ? new ClanModel(clanData) : null;
            // Skipped when no current player exists yet; ClansModel is updated either way.
            if (PlayerModel.CurrPlayer != null)
            {
                PlayerModel.CurrPlayer.UpdateClan(clan != null ? clan.Name : null);
            }
            ClansModel.UpdateClans(clan, ReadNames(data, "invitesIncoming"), ReadNames(data, "invitesOutcoming"));
        }

        /// <summary>
        /// True, after telling the player, while clans are still under development.
        /// </summary>
        public static bool ShowErrorIfUnderDevelopment
        {
            get
            {
                // While the visualization config is not loaded, clans count as available and no
                // alert is shown.
                if (ConfigGeneralVisualization.Instance == null || !ConfigGeneralVisualization.Instance.ClansUnderDevelopment)
                {
                    return false;
                }
                // Every read of this property while clans are under development shows the alert
                // again, so read it once per action.
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.UnderDevelopment);
                return true;
            }
        }

        public static void SendCreate(string clanName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanCreate);
            request.SetString("clanName", clanName);
            // Founding a clan changes membership, so success waits for a fresh clan sync before
            // onResponse is called.
            Send(request, onResponse, true, null);
        }

        public static void SendInvite(string playerName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanInvite);
            request.SetString("interactingUserName", playerName);
            // An invite changes no membership, so only the local outgoing list is updated and no
            // sync is requested. The name is upper-cased, as ClanMemberModel does with member
            // names.
            Send(request, onResponse, false, () => ClansModel.Instance.AddOutcomingInvite(playerName.ToUpper()));
        }

        public static void SendInviteAccept(string clanName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanInviteAccept);
            request.SetString("clanName", clanName);
            Send(request, onResponse, true, null);
        }

        public static void SendInviteReject(string clanName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanInviteReject);
            request.SetString("clanName", clanName);
            // Rejecting only removes the incoming invite locally; no clan sync follows.
            Send(request, onResponse, false, () => ClansModel.Instance.RejectInvite(clanName));
        }

        public static void SendInviteWithdraw(string playerName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanInviteWithdraw);
            request.SetString("interactingUserName", playerName);
            // Withdrawing only updates the local outgoing list, with the name passed as given.
            Send(request, onResponse, false, () => ClansModel.Instance.WithdrawOutcomingInvite(playerName));
        }

        public static void SendKick(string playerName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanMemberKick);
            request.SetString("interactingUserName", playerName);
            Send(request, onResponse, true, null);
        }

        public static void SendLeave(Action<bool> onResponse)
        {
            // Leaving needs no parameters beyond the command itself.
            Send(new CommandData(ServerCommand.ClanMemberLeave), onResponse, true, null);
        }

        public static void SendBuySkill(string skillName, Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ClanBuySkill);
            request.SetString("skillName", skillName);
            // Buying a skill changes the clan's skill levels, so the clan is synced before
            // answering.
            Send(request, onResponse, true, null);
        }

        /// <summary>
        /// Sends the request; on success applies the local change and, when syncClan is set, asks
        /// for the clan state, answering once that state has been applied.
        /// </summary>
        private static void Send(CommandData request, Action<bool> onResponse, bool syncClan, Action onSuccess)
        {
            // Order on a reply: decide success, apply the local change, then either request the
            // sync or answer at once. onSuccess runs before the sync, so the local change is
            // visible even before the synced state arrives.
            NetworkCommandsProcessor.SendToServer(request,
                delegate(CommandData responseData, CommandData requestData)
                {
                    // The command counts as successful only when ShowErrorIfExists reports no
                    // error; an error is shown to the player by that call.
                    bool success = !NetworkCommandsProcessor.ShowErrorIfExists(responseData);
                    if (success && onSuccess != null)
                    {
                        onSuccess();
                    }
                    if (success && syncClan)
                    {
                        // With a sync, onResponse waits for the sync's reply and then always gets
                        // true, whatever that reply holds, because the command itself already
                        // succeeded.
                        SyncCommand.SendUpdateClan((syncResponse, syncRequest) => Answer(onResponse, true));
                        return;
                    }
                    // Reached on failure, or on success when no sync is wanted.
                    Answer(onResponse, success);
                });
        }

        private static void Answer(Action<bool> onResponse, bool success)
        {
            // A null callback is allowed and is simply not called.
            if (onResponse != null)
            {
                onResponse(success);
            }
        }

        /// <summary>
        /// A missing key gives an empty list, never null; each element becomes text through
        /// ToString.
        /// </summary>
        private static List<string> ReadNames(CommandData data, string key)
        {
            List<string> names = new List<string>();
            ArrayList items = data.GetArray(key, null);
            if (items != null)
            {
                foreach (object item in items)
                {
                    names.Add(item.ToString());
                }
            }
            return names;
        }
    }
}
