/*
 * Reparents its own object depending on the size of a draggable panel's vertical scrollbar. Near
 * full size it moves under the table with anchoring off; otherwise it goes beside the panel with
 * anchoring on.
 */
using AstroLords.UI.Oort;
using UnityEngine;

public class RadarAoutoExplorationBottonBehaviour : MonoBehaviour
{
    [SerializeField]
    private UIDraggablePanel _panel;
    [SerializeField]
    private Transform _table;

    private float _currScrollSize;

    void Update()
    {
        // Reacts only when the bar size has moved more than 0.01 since the last change, so the
        // reparenting is not repeated every frame.
        if (Mathf.Abs(_currScrollSize - _panel.verticalScrollBar.barSize) > 0.01f)
        {
            _currScrollSize = _panel.verticalScrollBar.barSize;
            Debug.LogError("Changed" + _currScrollSize);

            if (_currScrollSize >= 0.97f)
            {
                transform.parent = _table;
                GetComponent<UIAnchor>().enabled = false;
            }
            else
            {
                transform.parent = _panel.transform.parent;
                GetComponent<UIAnchor>().enabled = true;
            }
        }
    }
}
