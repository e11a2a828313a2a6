/// <summary>
/// Profile string constants: an avatar download query fragment, a name pattern allowing 3 to 12
/// listed characters, and a quality setting.
/// </summary>
public class ProfileConstants
{
    public const string DownloadAvatarRequest = "?action=getUserAvatar&width=100&height=100&guid=";
    public const string DownloadAvatarResolution = "";
    public const string NamePattern = @"^([A-Za-z0-9\s=_+-]{3,12})$";
    public const string PROFILE_ALERTS_CHANGE_EMAIL = "PROFILE_ALERTS_CHANGE_EMAIL";
    public static string Quality = "Simple";
}
