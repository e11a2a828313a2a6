/*
 * Marks the object that dragged items are moved under while they are dragged, so they draw above
 * the panels they come from.
 */
using UnityEngine;

public class DragDropRoot : MonoBehaviour
{
    public static Transform root;

    private void Awake()
    {
        root = transform;
    }

    private void OnDestroy()
    {
        if (root == transform)
        {
            root = null;
        }
    }
}
