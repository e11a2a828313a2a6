/*
 * Reads battle retreat rules per battle type from the optional "PvP" and "PvE" sections into two
 * dictionaries. The last constructed instance becomes the static Instance. Each entry is an
 * immutable BattleTypeConfig built from the section's enabled, maxHP, duration and startTimeout
 * fields.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.Common;
using AstroLords.Domain;

public class ConfigBattleRetreat : BaseDataConfigInfo
{

    public class BattleTypeConfig
    {
        public readonly bool Enabled;
        public readonly float MaxHP;
        public readonly long Duration;
        public readonly long StartTimeout;

        public BattleTypeConfig(bool enabled, float maxHP, long duration, long startTimeout)
        {
            Enabled = enabled;
            MaxHP = maxHP;
            Duration = duration;
            StartTimeout = startTimeout;
        }
    }

    private Dictionary<BattleType, BattleTypeConfig> _configByBattleTypePvP;
    private Dictionary<BattleType, BattleTypeConfig> _configByBattleTypePvE;

    public ConfigBattleRetreat(CommandData data)
        : base(data)
    {

        Instance = this;
        _configByBattleTypePvP = new Dictionary<BattleType, BattleTypeConfig>();
        _configByBattleTypePvE = new Dictionary<BattleType, BattleTypeConfig>();

        if (data.ContainsKey("PvP"))
        {
            ReadPvPOrPvE(_configByBattleTypePvP, data.GetCommandData("PvP"));
        }

        if (data.ContainsKey("PvE"))
        {
            ReadPvPOrPvE(_configByBattleTypePvE, data.GetCommandData("PvE"));
        }
    }

    public static ConfigBattleRetreat Instance { get; private set; }

    /// <summary>
    /// Each key goes through Entity.StringToBattleType. Two keys that map to the same type make
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    private void ReadPvPOrPvE(Dictionary<BattleType, BattleTypeConfig> _configByBattleType, CommandData data)
    {
        foreach (var key in data.GetKeys())
        {
            var type = Entity.StringToBattleType(key);
            var config = data.GetCommandData(key);
            _configByBattleType.Add(type,
                new BattleTypeConfig(config.GetBool("enabled"), config.GetFloat("maxHP"),
                    config.GetLong("duration"), config.GetLong("startTimeout")));
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the chosen section has no entry for the type.
    /// </summary>
    public BattleTypeConfig GetBattleTypeConfig(BattleType type, bool isPvP)
    {
        if (isPvP)
        {
            return _configByBattleTypePvP[type];
        }
        else
        {
            return _configByBattleTypePvE[type];
        }
    }

    /// <summary>
    /// Prefers the PvP entry and falls back to PvE. It throws KeyNotFoundException when neither has
    /// the type.
    /// </summary>
    public BattleTypeConfig GetBattleTypeConfig(BattleType type)
    {
        if (_configByBattleTypePvP.ContainsKey(type))
        {
            return _configByBattleTypePvP[type];
        }
        else
        {
            return _configByBattleTypePvE[type];
        }
    }

}
