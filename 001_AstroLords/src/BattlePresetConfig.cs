/*
 * Parses battle preset definitions from configuration data into a static name-keyed dictionary and
 * answers lookups on it. Each preset records respawn, retreat and autopilot flags, a minimum ready
 * team size, a list of battle aims and a team forming table, and can test whether a ship entering
 * a portal satisfies one of its go-to-destination aims.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;
using Battle.Weapons;

public class BattlePresetsConfig:AstroLords.Domain.BaseDataConfigInfo
{
    /// <summary>
    /// Replaced with a fresh dictionary by each BattlePresetsConfig construction; null until the
    /// first one.
    /// </summary>
    public static Dictionary<string, BattlePresetConfig> BattlePresetConfigsDictionary;

    public BattlePresetsConfig(Astrolords.Datatypes.CommandData data)
        : base(data)
    {
        Instance = this;
        BattlePresetConfigsDictionary = new Dictionary<string, BattlePresetConfig>();

        // Without a battlePresets key the dictionary stays empty and every lookup misses.
        if (!data.ContainsKey("battlePresets"))
            return;

        var presets = data.GetCommandData("battlePresets");
        foreach (var key in presets.GetKeys())
        {
            BattlePresetConfigsDictionary.Add(key,new BattlePresetConfig(presets.GetCommandData(key)));
        }


    }

    public static BattlePresetsConfig Instance { get; private set; }

    /// <summary>
    /// Returns null for null, empty or unknown names, unlike GetConfigByName.
    /// </summary>
    public static BattlePresetConfig GetConfig(string preset)
    {
        if (String.IsNullOrEmpty(preset))
            return null;

        if (!BattlePresetConfigsDictionary.ContainsKey(preset))
            return null;

        return BattlePresetConfigsDictionary[preset];
    }

    /// <summary>
    /// Never returns null: an unknown name yields a default preset with no aims, all flags false,
    /// MinTeamMembersForReady 1 and no TeamForming.
    /// </summary>
    public BattlePresetConfig GetConfigByName(string name)
    {
        if (BattlePresetConfigsDictionary.ContainsKey(name))
            return BattlePresetConfigsDictionary[name];

        return new BattlePresetConfig(null);
    }
}

public class BattlePresetConfig
{
    public readonly bool IsRespawn;
    public readonly bool CantRetreat;
    public readonly bool OnlyAutopilot;
    public List<BattleAim> AimsList;
    public BattlePresetTeamForming TeamForming;
    public readonly int MinTeamMembersForReady;


    /// <summary>
    /// A null argument builds that default; otherwise respawn, aims, teamForming and initiatorTeam
    /// are read, while cantRetreat, onlyAutopilot and minTeamMembersForReady default to false,
    /// false and 1.
    /// </summary>
    public BattlePresetConfig(CommandData commandData)
    {
        if (commandData == null)
        {
            AimsList = new List<BattleAim>();
            MinTeamMembersForReady = 1;
            return;
        }

        IsRespawn = commandData.GetBool("respawn");

        if (commandData.ContainsKey("cantRetreat"))
        {
            CantRetreat = commandData.GetBool("cantRetreat");
        }
        else
        {
            CantRetreat = false;
        }

        OnlyAutopilot = commandData.GetBool("onlyAutopilot", false);
        MinTeamMembersForReady = 1;

        if (commandData.ContainsKey("minTeamMembersForReady"))
        {
            MinTeamMembersForReady = commandData.GetInt("minTeamMembersForReady");
            
        }


        AimsList = new List<BattleAim>();
        foreach (CommandData aim in commandData.GetArray("aims"))
        {
            AimsList.Add(BattleAim.ParseAim(aim));
        }


        TeamForming = new BattlePresetTeamForming(commandData.GetCommandData("teamForming"), commandData.GetString("initiatorTeam"));
    }


    /// <summary>
    /// True only when the ship is on the marker's team and at least one aim is a
    /// BattleAimGoToDestination that the ship fits; other aim kinds are skipped.
    /// </summary>
    public bool ShipEntersPortal(ShipBase ship, BlackHoleView questMarker)
    {
        if (ship.UserTeam != questMarker.Team)
            return false;


        foreach (var battleAim in AimsList)
        {
            var aim = battleAim as BattleAimGoToDestination;
            if (aim == null)
                continue;

            if(aim.ShipFits(ship))
                return true;
        }

        return false;
    }
}

public class BattlePresetTeamForming
{
    public int MyCommandCount;
    public readonly Dictionary<string, int> TeamCoundDictionary;
    public readonly string MyTeam;

    /// <summary>
    /// Maps each team key to its integer count; MyCommandCount takes the entry for team, and the
    /// indexer throws if that team is absent. Example: counts A 3 and B 2 with team B give 2.
    /// </summary>
    public BattlePresetTeamForming(CommandData commandData,string team)
    {
        MyTeam = team;
        TeamCoundDictionary = new Dictionary<string, int>();
        foreach (var key in commandData.GetKeys())
        {
            TeamCoundDictionary.Add(key,commandData.GetInt(key));
        }

        MyCommandCount = TeamCoundDictionary[MyTeam];
    }
}
