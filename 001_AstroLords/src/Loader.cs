/*
 * Level switching of the test scenes: SetLoadLevel goes through LoadingSceneController,
 * SetLoadLevelNoLoader loads the level at once.
 */
using UnityEngine;

public static class Loader
{
    public static void SetLoadLevel(string level)
    {
        LoadingSceneController.Instance.LoadScene(level, Application.loadedLevelName, null, false);
    }

    public static void SetLoadLevelNoLoader(string level)
    {
        Application.LoadLevel(level);
    }
}
