/*
 * Changes the player's avatar (ProfileChangeUserAvatar, {"avatar"}). On success the player's own
 * short info takes the new avatar, which tells the avatar views. An answer that arrives after the
 * session it was asked in has ended is dropped.
 */
using System;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

public static class ChangeAvatarController
{
    private static int _session;

    public static void OnLogin()
    {
        _session++;
    }

    public static void OnLogout()
    {
        _session++;
    }

    public static void SelectAvatar(string avatar, Action<bool> onResponse)
    {
        int session = _session;
        CommandData commandData = new CommandData(ServerCommand.ProfileChangeUserAvatar);
        commandData.SetString("avatar", avatar);
        NetworkCommandsProcessor.SendToServer(commandData, (responseData, requestData) =>
        {
            if (session != _session)
            {
                return;
            }
            bool success = !NetworkCommandsProcessor.ShowErrorIfExists(responseData);
            if (success)
            {
                PlayerShortInfoManager.UpdateOwnAvatar(avatar);
            }
            if (onResponse != null)
            {
                onResponse(success);
            }
        });
    }
}
