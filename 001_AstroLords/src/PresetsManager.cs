/*
 * Login hook of the presets. No file of the program reads presets state that a login would set
 * up, so there is nothing for it to prepare.
 */
public static class PresetsManager
{
    public static void OnLogin()
    {
    }
}
