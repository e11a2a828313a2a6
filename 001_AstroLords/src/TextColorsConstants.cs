/*
 * NGUI color codes for text: a requirement met (stabilized) and one not met (warning).
 */
public static class TextColorsConstants
{
    public const string kStabilizedText = "[00FF00]";
    public const string kWarningText = "[FF0000]";
}
