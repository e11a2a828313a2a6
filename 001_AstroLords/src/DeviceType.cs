/*
 * The device kind sent with a push subscription ("deviceType", an int).
 */
public enum DeviceType
{
    IOS = 0,
    ANDROID = 1
}
