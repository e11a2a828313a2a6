/*
 * Shared auction values: a mutable static flag that the slot builder reads to lock bid input, plus
 * colours for highlighting the player's own entries and for checked and unchecked slots.
 */
using UnityEngine;


public class AuctionConstants {
    public const string Participant = "participant";
    public const string Login = "777";
    public const string Pass = "<password>";
    public static bool DoWeHaveOurBet = false;
    public static Color myHeaderSectionColor = new Color(0.7620000244f, 1.0f, 0.0f, 1.0f);
    public static Color myBodySectionColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);

    public static Color SlotCheckedColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    public static Color SlotUnCheckedColor = new Color(0.0f, 0.0f, 0.0f, 0.2750000060f);
}
