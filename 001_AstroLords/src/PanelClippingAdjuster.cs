/*
 * Keeps a panel's clip width equal to the x scale of a watched transform, recomputing only when
 * that scale changes. Optionally the clip centre is moved to (+width/2, -height/2) with
 * _adjustCenter, or to (-width/2, -height/2) with the top-right option; _adjustCenter wins if both
 * are set.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PanelClippingAdjuster : MonoBehaviour
{
    [SerializeField]
    private Transform _tranformToAdjust;
    [SerializeField]
    private UIPanel _panel;
    [SerializeField]
    private bool _adjustCenter;
    [SerializeField]
    private bool _adjustCenterToTopRight;

    private float _currWidth;

    void Update()
    {
        if (_tranformToAdjust != null && _panel != null)
        {
            if (_tranformToAdjust.localScale.x != _currWidth)
            {
                _currWidth = _tranformToAdjust.localScale.x;
                var clipRange = _panel.clipRange;
                clipRange.z = _currWidth;


                if (_adjustCenter)
                {
                    clipRange.x = clipRange.z/2;
                    clipRange.y = -1*clipRange.w/2;
                }
                else if (_adjustCenterToTopRight)
                {
                    clipRange.x = -1*clipRange.z/2;
                    clipRange.y = -1*clipRange.w/2;
                }

                _panel.clipRange = clipRange;
            }
        }
    }
}
