/*
 * Activates its own GameObject after a level loads whose scene matches EnableInThisScene; it never
 * deactivates it.
 */
using UnityEngine;

public class EnableInScene : MonoBehaviour
{
    [SerializeField]
    private string EnableInThisScene;

    private void OnLevelWasLoaded(int level)
    {
        if (Scene.CurrentScene.Equals(EnableInThisScene))
        {
            gameObject.SetActive(true);
        }
    }
}
