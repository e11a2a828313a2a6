/*
 * One gift a player can send from the profile: {"type", "category", "deuterium", "duration"
 * (minutes), "PicURL"}. The title is the localization "gifts_<type>_title".
 */
using System;
using AstroLords.Configs;
using Astrolords.Datatypes;

public class ProfileConfigGiftInfo
{
    public readonly string type;
    public readonly GiftCategory category;
    public readonly int deuterium;
    public readonly float duration;
    public readonly string PicURL;

    public ProfileConfigGiftInfo(CommandData data)
    {
        type = data.GetString("type");
        category = ConfigDataReader.ReadEnum(data, "category", default(GiftCategory));
        deuterium = data.GetInt("deuterium");
        duration = data.GetFloat("duration");
        PicURL = data.ContainsKey("PicURL") ? data.GetString("PicURL") : string.Empty;
    }

    public string LocalizedTitle
    {
        get { return AstroLordsLocalization.getFormat("gifts_{0}_title", type); }
    }
}
