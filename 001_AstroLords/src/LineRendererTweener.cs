/*
 * Draws a two-point beam and, after StartTween, animates its width and shader colour from start to
 * end values over _tweenTime seconds. StartTween sets the points and resets the clock. It also
 * fetches the EffectColorTweener when that colour is wanted and tiles the texture to the beam
 * length. Update does nothing before the first StartTween.
 */
using UnityEngine;

public class LineRendererTweener : MonoBehaviour
{
    [SerializeField] private LineRenderer _renderer;
    [SerializeField] private float _tweenTime = 1f;
    private float _elapsedTime;

    [SerializeField] private bool _tweenColor;
    [SerializeField] private Color _startColor, _endColor;
    [SerializeField] private string _colorNameInShader;
    [SerializeField] private bool _useEffectColorTweenerColor;
    private EffectColorTweener _colorTweener;
    private float _startAlpha, _endAlpha;

    [SerializeField] private bool _tweenWidth;
    [SerializeField] private float _startWidth, _endWidth;

    [SerializeField] private bool _normalizeUV;
    [SerializeField] private float _normalizeUVLength;

    private bool _tweenStarted;

    private void Awake()
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<LineRenderer>();
        }

        _startAlpha = _startColor.a;
        _endAlpha = _endColor.a;
    }

    /// <summary>
    /// Fraction of the tween done, held at 1 once _tweenTime has passed: 0.5 s into a 2 s tween
    /// gives 0.25.
    /// </summary>
    private float Progress { get { return Mathf.Clamp01(_elapsedTime / _tweenTime); } }

    private void InitTime()
    {
        _elapsedTime = 0f;
    }

    private void UpdateTime()
    {
        _elapsedTime += Time.deltaTime;
    }

    private void InitTweenColor()
    {
        if (_useEffectColorTweenerColor)
        {
            _colorTweener = GetComponent<EffectColorTweener>();
        }
    }

    private void UpdateTweenColor()
    {
        if (!_tweenColor) return;

        if (_useEffectColorTweenerColor)
        {
            // Both ends take the EffectColorTweener's current colour, with its alpha multiplied by
            // the alpha the end was configured with.
            _startColor = _colorTweener.CurrColor;
            _startColor.a *= _startAlpha;

            _endColor = _colorTweener.CurrColor;
            _endColor.a *= _endAlpha;
        }

        // Reading material gives this renderer its own material copy, so other beams keep their
        // colour.
        _renderer.material.SetColor(_colorNameInShader, Color.Lerp(_startColor, _endColor, Progress));
    }

    private void UpdateTweenWidth()
    {
        if (!_tweenWidth) return;

        var width = Mathf.Lerp(_startWidth, _endWidth, Progress);
        _renderer.SetWidth(width, width);
    }

    private void NormalizeUV(Vector2 start, Vector2 end)
    {
        if (!_normalizeUV) return;

        var distance = Vector3.Distance(start, end);
        // Repeats the texture once per _normalizeUVLength of beam: a 6-unit beam with a length of
        // 2 gets an x scale of 3, and y is kept.
        _renderer.material.mainTextureScale = new Vector2(distance / _normalizeUVLength,
                                                          _renderer.material.mainTextureScale.y);
    }

    public void StartTween(Vector2 start, Vector2 end)
    {
        _tweenStarted = true;

        _renderer.SetVertexCount(2);
        _renderer.SetPosition(0, start);
        _renderer.SetPosition(1, end);

        InitTime();
        InitTweenColor();
        NormalizeUV(start, end);
    }

    private void Update()
    {
        if (!_tweenStarted) return;

        UpdateTime();
        UpdateTweenColor();
        UpdateTweenWidth();
    }
}
