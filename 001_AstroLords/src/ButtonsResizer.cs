/*
 * Lays out a row of stretched buttons by how many are active. Active buttons share the width
 * equally, a lone active button instead gets a fixed width and is centred, and the objects in
 * _hiddenWhenMany turn off once the count reaches the threshold. Resize is public, and Update also
 * runs it once whenever the _resize checkbox is ticked, in edit mode too.
 */
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class ButtonsResizer : MonoBehaviour
{
    [SerializeField]
    private List<UIStretch> _stretches;
    [SerializeField]
    private bool _resize;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private List<GameObject> _hiddenWhenMany;

    [SerializeField]
    private float _singleButtonWidth = 0.42f;
    [SerializeField]
    private int _hideGOTreshold = 5;

    private void Update()
    {
        if (_resize)
        {
            Resize();
            _resize = false;
        }
    }

    public void Resize()
    {
        var count = 0;
        var lastStretch = null as UIStretch;

        foreach (var stretch in _stretches)
        {
            if (stretch.gameObject.activeInHierarchy)
            {
                ++count;
                lastStretch = stretch;
            }
        }

        // Example: three active buttons give every stretch, inactive ones included, a
        // relativeSize.x of 1/3; exactly one active uses _singleButtonWidth (0.42 by default);
        // with none active no stretch is changed.
        if (count == 1)
        {
            if (lastStretch != null)
            {
                HandleSingleButton(lastStretch);
            }
        }
        else if (count > 0)
        {
            foreach (var stretch in _stretches)
            {
                stretch.enabled = true;
                stretch.relativeSize.x = 1f / count;
            }
            if(_table != null)
            {
                _table.enabled = true;
                _table.Reposition();
                MonoBehaviourInstance.ExecuteAfterDelay(0.1f,
                    () =>
                    {
                        _table.Reposition();   // Move buttons into 1 row
                    });
            }
        }

        //Disable objects 
        if(_hiddenWhenMany != null)
        {
            foreach (var go in _hiddenWhenMany)
            {
                // With the default threshold of 5, these objects stay visible for up to four
                // active buttons and hide from five on.
                go.SetActive(count < _hideGOTreshold);
            }
        }
    }

    private void HandleSingleButton(UIStretch button)
    {
        if (_table != null)
        {
            _table.enabled = false;      // to prevent gui adjusting
        }
        button.enabled = true;
        button.relativeSize.x = _singleButtonWidth;

        var position = button.transform.parent.localPosition;
        // Half the screen width in UI units, after the root's pixel size adjustment, puts the
        // button's parent in the horizontal middle.
        position.x = Screen.width * UIRoot.GetPixelSizeAdjustment(gameObject) / 2.0f;
        button.transform.parent.localPosition = position;
    }
}
