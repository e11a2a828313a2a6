/*
 * The developers' debug panel: switches that turn parts of the game's update off, the event that
 * tells subscribers the account was cleared, geometry drawing for the battle and IMGUI helpers for
 * the tutorial editors. The panel's own screen (the "debugPanel" scene) keeps the switches in
 * PlayerPrefs as "DebugPanel/<switch>" = 1; they count only while the panel is on
 * (AppGlobalConstants.isUseDebugPanel, between Init and DestroyDebugPanel).
 */
using System;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public static class DebugPanel
{
    public enum Switches
    {
        Stop,
        NoPlayerControllerUpdate,
        NoArenaUpdate,
        NoTutorialUpdate,
        NoErrorUpdate
    }

    public enum SwitchsEnum
    {
        BlockGameControllerUpdate
    }

    private const int CircleSegments = 32;

    private const string SwitchPrefsPrefix = "DebugPanel/";

    private static bool _inited;

    public static event Action OnClearAccount;

    public static bool DebugFailToShowRobberyMissionCaptains;

    /// <summary>
    /// Turns the panel on: on the login scene (withPlayer false) and again once a player is
    /// logged in.
    /// </summary>
    public static void Init(bool withPlayer = true)
    {
        _inited = AppGlobalConstants.isUseDebugPanel;
    }

    public static void DestroyDebugPanel()
    {
        _inited = false;
        DebugFailToShowRobberyMissionCaptains = false;
    }

    public static bool GetSwitchEnabled(int switchId)
    {
        return isSwitchOn(switchId.ToString());
    }

    public static bool GetSwitchEnabled(Enum switchId)
    {
        return isSwitchOn(switchId.GetType().Name + "." + switchId);
    }

    private static bool isSwitchOn(string switchName)
    {
        return _inited && PlayerPrefs.GetInt(SwitchPrefsPrefix + switchName, 0) != 0;
    }

    /// <summary>
    /// Draws a circle in the XY plane with the engine's debug lines.
    /// </summary>
    public static void DrawCircle(Vector3 center, float radius, Color color, float duration)
    {
        Vector3 previous = center + new Vector3(radius, 0f, 0f);
        for (int i = 1; i <= CircleSegments; i++)
        {
            float angle = 2f * Mathf.PI * i / CircleSegments;
            Vector3 next = center + new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), 0f);
            Debug.DrawLine(previous, next, color, duration);
            previous = next;
        }
    }

    /// <summary>
    /// IMGUI text field for a number; the value changes only when the text is a number.
    /// </summary>
    public static void NumericTextField(ref int value)
    {
        string text = GUILayout.TextField(value.ToString());
        int parsed;
        if (int.TryParse(text, out parsed))
        {
            value = parsed;
        }
    }

    /// <summary>
    /// IMGUI toolbar laid out in rows of at most perRow buttons; returns the selected index.
    /// </summary>
    public static int ToolbarMultiline(int selected, string[] texts, int perRow)
    {
        perRow = Math.Max(1, perRow);
        for (int rowStart = 0; rowStart < texts.Length; rowStart += perRow)
        {
            int count = Math.Min(perRow, texts.Length - rowStart);
            string[] row = new string[count];
            Array.Copy(texts, rowStart, row, 0, count);

            int rowSelected = selected >= rowStart && selected < rowStart + count ? selected - rowStart : -1;
            // Each row closes the caller's horizontal group and opens the next one, which the
            // caller closes after the last row.
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            int chosen = GUILayout.Toolbar(rowSelected, row);
            if (chosen != rowSelected && chosen >= 0)
            {
                selected = rowStart + chosen;
            }
        }
        return selected;
    }
}

/// <summary>
/// Debug panel switches of the player's update.
/// </summary>
public enum DebugSettingsOption
{
    DonNotUpdateBase,
    UpdateOnlyFirstBase
}

/// <summary>
/// Debug panel switches of the premium services.
/// </summary>
public enum SwitchID
{
    PremiumServicesDisable
}

/// <summary>
/// Debug panel switches of the arena.
/// </summary>
public enum DebugSwitcherId
{
    ArenaBattleListDisabled
}
