/*
 * Profile settings: avatar addresses and price, referral addresses and the gift lists, each a
 * list of gift objects (see ProfileConfigGiftInfo).
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

/// <summary>
/// Builds the profile settings from one config object and publishes it through Instance, where
/// ProfileGift looks up gift pictures. Missing referral addresses become empty strings, and each
/// gift list is filled by ReadGifts.
/// </summary>
public class ProfileConfig : BaseDataConfigInfo
{
    public static ProfileConfig Instance { get; private set; }

    public readonly string downloadurl;
    public readonly string AlienAvatar;
    public readonly int customAvatarPrice;
    public readonly string RefUrl;
    public readonly string ActiveRegistrationUrl;
    public readonly List<ProfileConfigGiftInfo> GiftsForFriend;
    public readonly List<ProfileConfigGiftInfo> GiftsForEnemy;
    public readonly List<ProfileConfigGiftInfo> GiftsForHoliday;

    public ProfileConfig(CommandData data) : base(data)
    {
        // Each newly built config replaces the previous one as Instance.
        Instance = this;
        downloadurl = data.GetString("downloadurl");
        AlienAvatar = data.GetString("AlienAvatar");
        customAvatarPrice = data.GetInt("customAvatarPrice");
        RefUrl = data.ContainsKey("RefUrl") ? data.GetString("RefUrl") : string.Empty;
        ActiveRegistrationUrl = data.ContainsKey("ActiveRegistrationUrl") ? data.GetString("ActiveRegistrationUrl") : string.Empty;
        GiftsForFriend = ReadGifts(data, "GiftsForFriend");
        GiftsForEnemy = ReadGifts(data, "GiftsForEnemy");
        GiftsForHoliday = ReadGifts(data, "GiftsForHoliday");
    }

    private static List<ProfileConfigGiftInfo> ReadGifts(CommandData data, string key)
    {
        var gifts = new List<ProfileConfigGiftInfo>();
        // Every object that ConfigDataReader.ReadObjects yields for the key becomes one
        // ProfileConfigGiftInfo, in the order read, in a new list.
        foreach (CommandData gift in ConfigDataReader.ReadObjects(data, key))
        {
            gifts.Add(new ProfileConfigGiftInfo(gift));
        }
        return gifts;
    }
}
