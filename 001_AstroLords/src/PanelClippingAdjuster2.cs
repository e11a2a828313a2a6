/*
 * Fits a panel's clip rectangle over a widget's bounds, shrunk by _cut and shifted by _offset.
 * Update compares the widget's scale and position, the panel's position and clip range, and the
 * inspector values with copies saved at the last adjustment, and recomputes only when one differs;
 * OnEnable forces one pass on the next frame.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PanelClippingAdjuster2 : MonoBehaviour
{
    [SerializeField]
    private UIPanel _panel;
    [SerializeField]
    private UIWidget _widget;

    [SerializeField]
    private Vector2 _cut;
    [SerializeField]
    private Vector2 _offset;

    private Vector3 _prevWidgetSize;
    private Vector3 _prevWidgetPos;
    private Vector3 _prevPanelPos;
    private Vector2 _prevCut;
    private Vector2 _prevOffset;
    private Vector4 _prevClipRange;

    void OnEnable()
    {
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            AdjustIfNeeded(true);
        });
    }

    void Update()
    {
        AdjustIfNeeded();
    }

    void AdjustIfNeeded(bool force = false)
    {
        if (_panel == null || _widget == null)
        {
            return;
        }
        // The saved clip range is part of the check, so any outside change to clipRange is
        // overwritten on the next frame.
        if (_prevWidgetSize.x != _widget.transform.localScale.x || _prevWidgetSize.y != _widget.transform.localScale.y || 
            _prevWidgetPos.x != _widget.transform.position.x || _prevWidgetPos.y != _widget.transform.position.y || 
            _prevPanelPos.x != _panel.transform.position.x || _prevPanelPos.y != _panel.transform.position.y ||
            _prevClipRange.x != _panel.clipRange.x || _prevClipRange.y != _panel.clipRange.y || _prevClipRange.z != _panel.clipRange.z || _prevClipRange.w != _panel.clipRange.w ||
            _prevCut.x != _cut.x || _prevCut.y != _cut.y || _prevOffset.x != _offset.x || _prevOffset.y != _offset.y || force)
        {
            _prevWidgetSize = _widget.transform.localScale;
            _prevWidgetPos = _widget.transform.position;
            _prevPanelPos = _panel.transform.position;
            _prevClipRange = _panel.clipRange;
            _prevCut = _cut;
            _prevOffset = _offset;

            DoAdjust();
        }
    }

    void DoAdjust()
    {
        // World bounds are taken into panel space, the centre as a point and the extents as a
        // vector, so the panel's scale applies to both but its position only to the centre.
        // Example: local centre (0, 0), extents (50, 20), cut (10, 0) and offset (0, 5) give a
        // clip range of (0, 5, 90, 40).
        var reletiveBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_widget.transform);

        reletiveBounds.center = _panel.transform.InverseTransformPoint(reletiveBounds.center);
        reletiveBounds.extents = _panel.transform.InverseTransformVector(reletiveBounds.extents);
        _panel.clipRange = new Vector4(reletiveBounds.center.x + _offset.x,
                                       reletiveBounds.center.y + _offset.y,
                                       reletiveBounds.extents.x * 2 - _cut.x, 
                                       reletiveBounds.extents.y * 2 - _cut.y);
    }
}
