/*
 * An item that can be dragged onto a DragDropContainer: while dragged it follows the pointer and
 * reports each move (OnDragging); when released it reports the container under the pointer, or
 * null (OnDrop), and goes back to its place.
 */
using System;
using UnityEngine;

public class DragDropItem : MonoBehaviour
{
    public event Action<DragDropContainer> OnDrop;
    public event Action<Vector2> OnDragging;

    private Transform _parent;
    private Vector3 _localPosition;
    private bool _dragging;

    private void OnPress(bool pressed)
    {
        if (!enabled)
        {
            return;
        }
        if (pressed)
        {
            _parent = transform.parent;
            _localPosition = transform.localPosition;
            return;
        }
        if (!_dragging)
        {
            return;
        }
        _dragging = false;
        DragDropContainer target = FindContainer(UICamera.hoveredObject);
        transform.parent = _parent;
        transform.localPosition = _localPosition;
        if (OnDrop != null)
        {
            OnDrop(target);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }
        if (!_dragging)
        {
            _dragging = true;
            if (DragDropRoot.root != null)
            {
                transform.parent = DragDropRoot.root;
            }
        }
        transform.localPosition += new Vector3(delta.x, delta.y, 0f);
        if (OnDragging != null)
        {
            OnDragging(delta);
        }
    }

    private static DragDropContainer FindContainer(GameObject go)
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            DragDropContainer container = t.GetComponent<DragDropContainer>();
            if (container != null)
            {
                return container;
            }
        }
        return null;
    }
}
