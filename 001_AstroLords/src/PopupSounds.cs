/*
 * Switch for the sounds of opening and closing popups; PopupsPreloader turns them off while it
 * opens and closes popups to preload them.
 */
public static class PopupSounds
{
    public static bool SoundsEnabled = true;
}
