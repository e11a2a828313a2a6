/*
 * Base class for storage widgets. It spawns child prefabs under its own object through
 * NGUITools.AddChild, optionally at a given local position, and links itself to a scrolling panel.
 */
using UnityEngine;

public abstract class UIBuilder : MonoBehaviour
{
    protected UIDraggablePanel ParentUIDraggablePanel;

    public void SetDraggablePanel(GameObject panel)
    {
        // A null object, or one without a UIDraggablePanel, leaves the current link unchanged.
        if (panel == null)
            return;

        UIDraggablePanel uiDraggablePanel = panel.GetComponent<UIDraggablePanel>();
        if (uiDraggablePanel != null)
            SetDraggablePanel(uiDraggablePanel);
    }

    public void SetDraggablePanel(UIDraggablePanel panel)
    {
        ParentUIDraggablePanel = panel;
        // The panel is always stored, but only an object with a Collider receives input. Only then
        // is a UIDragPanelContents added or reused and pointed at the panel, so that dragging the
        // widget scrolls the list.
        Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            UIDragPanelContents dragPanelContents = GetComponent<UIDragPanelContents>();
            if (dragPanelContents == null) dragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
            dragPanelContents.draggablePanel = ParentUIDraggablePanel;
        }
    }

    public GameObject AddChild(UIBuilder childPrefab)
    {
        return NGUITools.AddChild(gameObject, childPrefab.gameObject, false);
    }

    public GameObject AddChild(GameObject childPrefab)
    {
        return NGUITools.AddChild(gameObject, childPrefab, false);
    }

    public GameObject AddChild(UIBuilder childPrefab, Vector3 localPosition)
    {
        var instance = AddChild(childPrefab);
        instance.transform.localPosition = localPosition;
        return instance;
    }

    public GameObject AddChild(GameObject childPrefab, Vector3 localPosition)
    {
        var instance = AddChild(childPrefab);
        instance.transform.localPosition = localPosition;
        return instance;   
    }
}
