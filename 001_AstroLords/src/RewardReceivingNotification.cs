using AstroLords.Events;
using Assets.Scripts.Events;

public class RewardReceivingNotification : FloatingFadingNotification {
}
