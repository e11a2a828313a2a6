/*
 * Server errors the client has no text for. Every command that comes in passes through
 * ShowServerErrorIfNeeded: an error whose code has a localized text is left to the code that sent
 * the request, any other error is shown in the alert that reports it to the developers, and
 * ServerExceptionIsAllowed then keeps responders from showing that same error a second time.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using UnityEngine;

public static class ServerErrorMessagePopup
{
    private const string ModuleIsAbsent = "MODULE_IS_ABSENT";

    private static ServerCommand _lastShownCommand;
    private static string _lastShownError;

    public static void ShowServerErrorIfNeeded(CommandData data)
    {
        if (null == data)
        {
            return;
        }

        string error = NetworkCommandsProcessor.GetError(data);
        if (string.IsNullOrEmpty(error) || error == ModuleIsAbsent || AstroLordsLocalization.KeyExists(error))
        {
            return;
        }

        _lastShownCommand = data.GetServerCommand();
        _lastShownError = error;
        PopUpController.Instance.showReportToDevelopers(error, GetMessageToDevelopers(data));
    }

    /// <summary>
    /// False for the error that ShowServerErrorIfNeeded last showed for this command.
    /// </summary>
    public static bool ServerExceptionIsAllowed(ServerCommand command, string error)
    {
        return !(command == _lastShownCommand && error == _lastShownError);
    }

    public static string GetMessageToDevelopers(CommandData data)
    {
        if (null == data)
        {
            return "no server answer";
        }

        return string.Format("command: {0}\nerror: {1}\nscene: {2}\nclient version: {3}\nanswer: {4}",
            data.GetServerCommand(), NetworkCommandsProcessor.GetError(data), Application.loadedLevelName,
            AppGlobalVariables.VersionNumber, data.ToJson());
    }
}
