/*
 * Parses the user-name config into change-name prices, exposed through a static Instance that each
 * new construction replaces.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

public class ConfigUserName : BaseDataConfigInfo
{
    public static ConfigUserName Instance { get; private set; }

    public ChangeNamePriceConfig ChangeNameConfig { get; private set; }

    public ConfigUserName(CommandData data) : base(data)
    {
        Instance = this;
        ChangeNameConfig = new ChangeNamePriceConfig(data);
    }
}
