/*
 * Declares shared game enums, a shop struct and string constants; System.ComponentModel supplies
 * the Description attribute that attaches size text to ad-size members.
 */
using System.ComponentModel;

public enum TapjoyViewType
{
    OFFERWALL = 0,
    FULL_SCREEN_AD = 1,
    VIDEO_AD = 2
}
/// <summary>
/// Each member carries its pixel size as a Description string, readable through reflection, while
/// its numeric value stays 0 to 2.
/// </summary>
public enum TapjoyDisplayAdSize
{
    [Description("320x50")]     SIZE_320X50 = 0,
    [Description("640x100")]    SIZE_640X100 = 1,
    [Description("768x90")]     SIZE_768X90 = 2
}
public enum UnionStatus
{
    NONE = 0,
    UNION = 1,
    BREAKING = 2,
    OFFER = 3
}
/// <summary>
/// Members take implicit values in declaration order, Blue being 0 and Pink 5, so reordering
/// changes any stored or compared numbers.
/// </summary>
public enum ScienceColor
{
    Blue,
    Green,
    Grey,
    Orange,
    GlowOrange,
    Pink,
}

/// <summary>
/// Implicit values run from PROGRESSING at 0 to NOT_INITIALIZED at 10; inserting a member shifts
/// every later value.
/// </summary>
public enum ScienceState
{
    PROGRESSING,//Now processing
    SUSPENDED,//Stopped for now
    COMPLETED,//Compleate science
    ACTIVATED,//Activate science
    Default,
    Start,
    StartWithoutQueue,//Start, don't look at queue 
    Blocked,
    IsDisabled,
    InQueue,//Is in queue
    NOT_INITIALIZED,
}
public enum ToggleType
{
    kOnlyOnChecked,
    kOnlyOnUnChecked,
    kBothSide
}
public enum StorageSlotCategory
{
    MINIBOTS,
    ROCKETS,
    LASERS,
    CONSTRUCTIONS,
    EXTRICATION
}
/// <summary>
/// C# inlines const values into the code that reads them, so changing one needs those callers
/// rebuilt.
/// </summary>
public static class ShopConstants
{
    public const string currency = "currency";
    public const string type = "type";
    public const string subType = "subType";
    public const string value = "value";
    /// <summary>
    /// The member name differs from its value, so searching for the text finds only tabName.
    /// </summary>
    public const string productCategory = "tabName";

    public const string credits_ico = "credits_ico";
    public const string contracct_ico = "contract_icon";
    public const string clock_ico = "clock_icon";

    public const string tritium_ico = "tritiy-icon";
    public const string deuterium_ico = "deyteriy_icon-smal";

    public const string buble_green = "buble_green";
    public const string buble_purple = "buble_purple";
    public const string buble_blue = "buble_blue";
    public const string buble_red = "buble_red";
    public const string buble_orange = "buble_orange";

    public const string weapon_slot_1 = "weapon_ico_2";
    public const string weapon_slot_2 = "weapon_ico_2";
    public const string weapon_slot_3 = "weapon_ico_2";
    public const string minibot_icon = "minibot_icon_big";
    public const string microchip_icon = "microchip_ico";

    public const string titel_weapon_icon = "seporation_icon";
    public const string titel_missile_icon = "weapon-class-icon";
    public const string titel_unique_icon = "title_purple";
}

public enum RepeatsType
{
    SavedFromLast10,
    Saved
}
/// <summary>
/// Pairs a shop weapon record with its entity category; as a struct it is copied on assignment.
/// </summary>
public struct SellLotInfo
{
    public ShopWeaponInfo ShopWeapontInfo;
    public EntityCategory LotType;
}
