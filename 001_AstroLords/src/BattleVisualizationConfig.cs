/*
 * Parses battle visual settings for bot presets and for quest battles into dictionaries keyed by
 * name. The last constructed instance becomes the static Instance, which serves static lookups.
 * Lookup methods return null for an empty or unknown name instead of throwing, and both sections
 * are optional.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

public class BattleVisualizationConfig : BaseDataConfigInfo
{
    public static BattleVisualizationConfig Instance;

    private Dictionary<string, BotPresetVisualization> _botPresetVisualizations;
    private Dictionary<string, QuestBattleVisualization> _questBattleVisualizations;

    public Dictionary<string, float> ShipPresetsScale;

    public BattleVisualizationConfig(CommandData data)
        : base(data)
    {
        // Instance is assigned before any parsing, so even null data leaves a usable instance with
        // empty dictionaries.
        Instance = this;

        _botPresetVisualizations = new Dictionary<string, BotPresetVisualization>();
        _questBattleVisualizations = new Dictionary<string, QuestBattleVisualization>();
        if (data == null)
        {
            return;
        }

        if (data.ContainsKey("BotPresets"))
        {
            var botPresetsData = data.GetCommandData("BotPresets");
            foreach (var key in botPresetsData.GetKeys())
            {
                var botPresetData = botPresetsData.GetCommandData(key);
                var visualization = new BotPresetVisualization(botPresetData);
                _botPresetVisualizations.Add(key, visualization);
            }
        }

        if (data.ContainsKey("QuestBattles"))
        {
            var questBattleData = data.GetCommandData("QuestBattles");
            foreach (var key in questBattleData.GetKeys())
            {
                var cData = questBattleData.GetCommandData(key);
                var visualization = new QuestBattleVisualization(cData);
                _questBattleVisualizations.Add(key, visualization);
            }
        }
    }

    public BotPresetVisualization GetBotPresetVisualization(string presetName)
    {
        if (!String.IsNullOrEmpty(presetName) && _botPresetVisualizations.ContainsKey(presetName))
        {
            return _botPresetVisualizations[presetName];
        }
        return null;
    }

    public QuestBattleVisualization GetBattleVisualization(string presetName)
    {
        if (!String.IsNullOrEmpty(presetName) && _questBattleVisualizations.ContainsKey(presetName))
        {
            return _questBattleVisualizations[presetName];
        }
        return null;
    }

    /// <summary>
    /// Needs Instance to be constructed. An unknown or empty preset name gives String.Empty.
    /// </summary>
    public static string GetDecorationsByBattlePreset(string presetName)
    {
        var data = Instance.GetBattleVisualization(presetName);
        if (data == null)
        {
            return String.Empty;
        }
        return data.DecorationsName;
    }
}

/// <summary>
/// Visual settings for one bot preset, with defaults for missing fields: shown on the minimap,
/// empty avatar, scale 1, level 1.
/// </summary>
public class BotPresetVisualization
{
    public readonly string AvatarSpriteName;
    public readonly bool ShownOnMinimap;
    public readonly float Scale;
    public readonly ShipType ShipType;
    public readonly int StarbaseLevel;

    public BotPresetVisualization(CommandData data)
    {
        ShownOnMinimap = data.GetBool("ShownOnMinimap", true);
        AvatarSpriteName = data.GetString("AvatarName", String.Empty);
        Scale = data.GetFloat("ScaleMultiply", 1f);

        string shiptypeStr = data.GetString("ShipModel", String.Empty);
        // Enum.IsDefined with a string is case-sensitive. An empty, unknown or differently cased
        // model name becomes ShipType.NONE instead of making Enum.Parse throw.
        if (Enum.IsDefined(typeof (ShipType), shiptypeStr))
        {
            ShipType = (ShipType) Enum.Parse(typeof (ShipType), shiptypeStr);
        }
        else
        {
            ShipType = ShipType.NONE;
        }
        StarbaseLevel = data.GetInt("Level", 1);
    }
}

public class QuestBattleVisualization
{
    public readonly bool HideOnArena;
    public readonly string DecorationsName;

    public QuestBattleVisualization(CommandData data)
    {
        var hiddenOnArenaPlatforms = data.GetArray("HiddenOnArenaOnPlatforms", null);
        // True only when the list holds the exact current platform name, such as "Android" on
        // Android. A missing list gives false.
        HideOnArena = hiddenOnArenaPlatforms != null &&
                      hiddenOnArenaPlatforms.Contains(Application.platform.ToString());
        DecorationsName = data.GetString("background", String.Empty);
    }
}
