/*
 * Switches between several content transforms laid over a background sprite, either at once or by
 * sliding the current one out while the next one slides in. ShowContentInstantly must run first to
 * set a shown index. ShowContent then records start and end positions, and Update interpolates
 * them each frame until the duration passes, when the target is shown instantly. While a slide
 * runs, _nextShownContentInd holds the target index; it is reset to -1 when the slide ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentSlider : MonoBehaviour
{
    [SerializeField] private List<Transform> _contents;
    [SerializeField] private UISprite _back;
    [SerializeField] private float _animationDuration = 0.5f;

    private int _nextShownContentInd = 0;

    private Vector3 _prevContentStartPos;
    private Vector3 _prevContentEndPos;

    private Vector3 _nextContentStartPos;
    private Vector3 _nextContentEndPos;

    private int _shownInd = -1;
    /// <summary>
    /// -1 means no animation is running, and Update does nothing until ShowContent sets this to 0.
    /// </summary>
    private float _animationElapsedTime = -1;

    /// <summary>
    /// During a slide this reports the target, so callers see the index they asked for before the
    /// animation ends.
    /// </summary>
    public int ShownInd {
        get {
            if (_nextShownContentInd == -1)
            {
                return _shownInd;
            }
            else {
                return _nextShownContentInd;
            }
        }
    }

    public bool InTransition {
        get {
            return _nextShownContentInd != -1;
        }
    }

    public void ShowContentInstantly(int ind)
    {
        for (int i = 0; i < _contents.Count; i++)
        {
            // Every content is moved back to the background position, which clears the offsets
            // left by a slide.
            _contents[i].localPosition = _back.transform.localPosition;
            _contents[i].gameObject.SetActive(ind == i);
        }

        _shownInd = ind;
        _nextShownContentInd = -1;
        _animationElapsedTime = -1;
    }

    public void ShowContent(int ind, bool moveLeft)
    {
        AppUtils.Assert(_shownInd != -1, "Content slider should show some content instantly before starting animation. Use ShowContentInstantly first");

        _prevContentStartPos = _back.transform.localPosition; 
        _nextContentEndPos = _back.transform.localPosition;

        // The off-screen positions lie one background width (its local x scale) to either side; a
        // background at x 0 with scale 400 gives -400 and 400.
        Vector3 leftPos = _back.transform.localPosition - new Vector3(_back.transform.localScale.x, 0,0);
        Vector3 rightPos = _back.transform.localPosition + new Vector3(_back.transform.localScale.x, 0,0);

        // moveLeft sends the current content left and brings the next one in from the right. With
        // the numbers above, halfway through the duration they sit at -200 and 200.
        if (moveLeft)
        {
            _prevContentEndPos = leftPos;
            _nextContentStartPos = rightPos;
        }
        else
        {
            _prevContentEndPos = rightPos;
            _nextContentStartPos = leftPos;
        }
        _animationElapsedTime = 0f;
        _nextShownContentInd = ind;
        // Running Update at once places both contents for this frame before the next content is
        // activated.
        Update();
        
        _contents[_nextShownContentInd].gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_animationElapsedTime < 0f)
        {
            return;
        }

        _animationElapsedTime += Time.deltaTime;

        if (_animationElapsedTime > _animationDuration)
        {
            // Past the duration the target becomes the shown index, is snapped to the background
            // position, and every other content is hidden.
            ShowContentInstantly(_nextShownContentInd);

            _animationElapsedTime = -1f;
            _nextShownContentInd = -1;
        }
        else
        {
            float phase = _animationElapsedTime / _animationDuration;

            _contents[_shownInd].localPosition = Vector3.Lerp(_prevContentStartPos, _prevContentEndPos, phase);

            _contents[_nextShownContentInd].localPosition = Vector3.Lerp(_nextContentStartPos, _nextContentEndPos, phase);
        }
    }
}
