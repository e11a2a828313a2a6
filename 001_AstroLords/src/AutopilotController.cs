/*
 * Holds the client's autopilot and auto-shooting flags and sends the server commands that switch
 * them. SetAutopilotEnabled sends its request with OnAutoPilotChanged as the callback. That
 * callback reads the on/off state from the request and stores it only when the response carries no
 * error. Auto-shooting requests pass only the caller's callback, and OnAutoShootingEnabledResponse
 * updates that flag and its view. During replays, battle ids are left out.
 */
using System;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using Astrolords.Datatypes;
using LitJson;
using AstroLords.Player;
using UnityEngine;
using Assets.Scripts.Client;
using AstroLords;

using Battle;

/**
 * Class for autopilot managment
 */

public class AutopilotController
{
    #region Fields and Properties
    /// <summary>
    /// Reads true whenever the current battle's preset is marked OnlyAutopilot, whatever was last
    /// stored; the setter only changes the stored flag.
    /// </summary>
    public static bool AutopilotOn
    {
        get
        {
            if (BattleInstance.Instance != null &&
                !string.IsNullOrEmpty(BattleInstance.Instance.PresetName) &&
                    BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName].OnlyAutopilot)
            {
                return true;
            }
            return _autopilotOn;
        }
        set { _autopilotOn = value; }
    }
    public static bool _autopilotOn;
    public static bool AutoShootingOn;

    #endregion //Fields and Properties

    #region Methods
    public static void Init()
    {
        AutopilotOn = false;
        AutoShootingOn = false;
    }

    public static void SetAutoShootingEnabled(bool enabled,
        NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
    {
        CommandData command = new CommandData(ServerCommand.EnableAutoShooting);
        // During a replay the command is sent without a battle id.
        if (!Battle.BattleRepeatController.ReplayIsPlaying)
            command.SetString("battleId", BattleClient.EnteredBattleId);

        command.SetBool("enabled", enabled);

        NetworkCommandsProcessor.SendToServer(command, onResponse);
    }

    public static void SetAutopilotEnabled(bool enabled, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse = null)
    {
        // Replays send an empty battle id instead of the entered battle.
        string battleId = Battle.BattleRepeatController.ReplayIsPlaying ? String.Empty : BattleClient.EnteredBattleId;
        if (enabled)
        {
            NetworkCommandsProcessor.Instance.SendActivateAutopilot(ShipManager.ControlledShipId, battleId, OnAutoPilotChanged, onResponse);
        }
        else
        {
            NetworkCommandsProcessor.Instance.SendDeActivateAutopilot(ShipManager.ControlledShipId, battleId, OnAutoPilotChanged, onResponse);
        }       
    }

    public static void OnAutoPilotChanged(CommandData responseData,CommandData requestData)
    {
        // The new state comes from the request, not the response: it is true only if the request
        // was ActivateAutopilot.
        bool autoPilotOn = requestData.GetInt("cmd") == (int)ServerCommand.ActivateAutopilot;

        // An empty error string means success. Otherwise the stored flag keeps its old value and
        // the error text is shown as a message key.
        if (NetworkCommandsProcessor.GetError(responseData) == string.Empty)
        {
            OnAutopilotEnabledResponse(autoPilotOn);
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
        }

        BattleGUIView.UpdateAutoPilotView();
    }  

    public static void OnAutopilotEnabledResponse(bool enabled)
    {
        AutopilotOn = enabled;
        BattleGUIView.UpdateAutoPilotView();
    }

    public static void OnAutoShootingEnabledResponse(bool enabled)
    {
        AutoShootingOn = enabled;
        BattleGUIView.UpdateAutoShootingView();
    }
    #endregion //Methods
}
