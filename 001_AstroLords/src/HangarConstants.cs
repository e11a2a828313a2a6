/// <summary>
/// Holds shared hangar constants: key strings, a deuterium color and two six-entry sprite-name
/// tables indexed by quarter, where indices 0 and 1 both give green. It also holds the ship weapon
/// slot count of 12 that HangarFactory uses.
/// </summary>
public static class HangarConstants
{
    public const string lordId = "lordId";
    public const string kTritium = "TRITIUM";

    public static UnityEngine.Color cDeuterium = new UnityEngine.Color( 0.82f, 0.26f, 0.61f, 1.0f );

    private const string kBubble = "buble_";
    private const string kTitle  = "title_";

    public static string[] kQuarterColors   = new string[]{ kBubble+"green", kBubble+"green", kBubble+"blue", kBubble+"orange", kBubble+"red", kBubble+"purple" };

    public static string[] kQuarterIcons    = new string[]{ kTitle+"green", kTitle+"green", kTitle+"blue", kTitle+"orange", kTitle+"red", kTitle+"purple" };

    public static int kShipWeaponSlotsCount = 12;

    public const string kAppliedButtonSprite = "standart-scroll_btn_green";
    public const string kDismissButtonSprite = "standart-scroll_btn_red";
}
