/*
 * Builds a received gift from command data, with empty strings for missing fields. When the data
 * has no picture address, ConfigPicURL takes it from the gift lists of ProfileConfig.Instance, so
 * that config must be loaded first.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;

/// <summary>
/// A gift a player received: {"type", "category", "senderUserName", "text", "PicURL"}. Without a
/// picture address of its own, the gift's config gives it.
/// </summary>
public class ProfileGift
{
    public readonly string type;
    public readonly GiftCategory category;
    public readonly string senderUserName;
    public readonly string text;
    public readonly string PicURL;

    public ProfileGift(CommandData data)
    {
        type = data.GetString("type", string.Empty);
        string categoryName = data.GetString("category", string.Empty);
        // An empty or unmatched name, including one that differs only in case, gives
        // default(GiftCategory) instead of an exception from Enum.Parse.
        category = Enum.IsDefined(typeof(GiftCategory), categoryName)
            ? (GiftCategory)Enum.Parse(typeof(GiftCategory), categoryName)
            : default(GiftCategory);
        senderUserName = data.GetString("senderUserName", string.Empty);
        text = data.GetString("text", string.Empty);
        PicURL = data.ContainsKey("PicURL") ? data.GetString("PicURL") : ConfigPicURL(type);
    }

    public string Name
    {
        get { return AstroLordsLocalization.getFormat("gifts_{0}_title", type); }
    }

    private static string ConfigPicURL(string type)
    {
        ProfileConfig config = ProfileConfig.Instance;
        if (config == null)
        {
            return string.Empty;
        }
        // Friend, enemy, then holiday lists are searched, and the first gift of the same type
        // wins.
        foreach (List<ProfileConfigGiftInfo> gifts in new[] { config.GiftsForFriend, config.GiftsForEnemy, config.GiftsForHoliday })
        {
            if (gifts == null)
            {
                continue;
            }
            foreach (ProfileConfigGiftInfo gift in gifts)
            {
                if (gift.type == type)
                {
                    return gift.PicURL;
                }
            }
        }
        return string.Empty;
    }
}
