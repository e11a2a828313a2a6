/*
 * Fits a background to the widgets of a content object: StartStretching sets the background's
 * height to the content's height plus the padding, and does so again for a few frames while the
 * content's layout settles.
 */
using System.Collections;
using UnityEngine;

public class StretchByContent : MonoBehaviour
{
    private const int StretchFrames = 3;

    [SerializeField]
    private Transform _content;
    [SerializeField]
    private Transform _background;
    [SerializeField]
    private float _padding;

    public void StartStretching()
    {
        if (!gameObject.activeInHierarchy)
        {
            Stretch();
            return;
        }
        StopAllCoroutines();
        StartCoroutine(Stretching());
    }

    private IEnumerator Stretching()
    {
        for (int i = 0; i < StretchFrames; ++i)
        {
            Stretch();
            yield return null;
        }
    }

    private void Stretch()
    {
        if (_content == null || _background == null)
        {
            return;
        }
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(_background.parent != null ? _background.parent : transform, _content);
        Vector3 scale = _background.localScale;
        scale.y = bounds.size.y + _padding;
        _background.localScale = scale;
    }
}
