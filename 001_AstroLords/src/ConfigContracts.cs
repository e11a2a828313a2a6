/*
 * Maps contract names to durations read from the required "contracts" section. The static
 * accessors read from the last constructed instance, so one must exist first. An unknown name
 * throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigContracts : BaseDataConfigInfo
{
    private static ConfigContracts _instance;

    private Dictionary<string, long> _durations;

    public ConfigContracts(CommandData data)
        : base(data)
    {
        _instance = this;

        _durations = new Dictionary<string, long>();
        CommandData contracts = data.GetCommandData("contracts");

        foreach (var key in contracts.GetKeys())
        {
            long dur = contracts.GetLong(key);
            _durations.Add(key, dur);
        }
    }

    public static long GetContractDurationByName(string name)
    {
        return _instance._durations[name];
    }

    public static IEnumerable<string> DurationNames
    {
        get { return _instance._durations.Keys; }
    }
}
