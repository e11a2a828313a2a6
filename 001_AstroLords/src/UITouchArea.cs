/*
 * An area of the interface that reports where it is touched: on press and while dragged it
 * raises OnPositionChanged with the touch point in the area's own coordinates (its centre is
 * the origin).
 */
using System;
using UnityEngine;

public class UITouchArea : MonoBehaviour
{
    public event Action<Vector2> OnPositionChanged;

    private bool _pressed;

    private void OnPress(bool isPressed)
    {
        _pressed = isPressed;
        if (isPressed)
        {
            ReportTouch();
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (_pressed)
        {
            ReportTouch();
        }
    }

    private void ReportTouch()
    {
        Camera camera = UICamera.currentCamera;
        if (camera == null || OnPositionChanged == null)
        {
            return;
        }
        Vector3 world = camera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        Vector3 local = transform.InverseTransformPoint(world);
        OnPositionChanged(new Vector2(local.x, local.y));
    }
}
