/*
 * The push notification kinds a device subscribes to ("notificationTypes", ints).
 */
public enum NotificationType
{
    ALL = 0
}
