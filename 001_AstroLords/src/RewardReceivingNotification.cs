
/// <summary>
/// Reuses FloatingFadingNotification unchanged under its own type name.
/// </summary>
public class RewardReceivingNotification : FloatingFadingNotification {
}
