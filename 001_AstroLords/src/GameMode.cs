/*
 * The mode of the battles an arena statistics entry counts. The server sends no mode yet, so an
 * entry's mode stays the default, Unknown.
 */
public enum GameMode
{
    Unknown
}
