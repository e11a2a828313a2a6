/*
 * Publishes the last constructed instance as Instance. InitialLimit is always 10, whatever the
 * data holds.
 */
using Astrolords.Datatypes;
using Assets.Scripts.Common;
using AstroLords.Domain;

public class ConfigBattleRepeat : BaseDataConfigInfo
{

    public ConfigBattleRepeat(CommandData data)
        : base(data)
    {

        Instance = this;
        InitialLimit = 10;
    }

    public static ConfigBattleRepeat Instance { get; private set; }

    public int InitialLimit { get; private set; } 

}
