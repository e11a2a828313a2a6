/*
 * Keeps the attached transform inside the vertical clip area of an enclosing scrollable panel by
 * shifting the panel's contents when it falls outside. ApplyRestriction is the entry point: it
 * first defers to an optional higher-priority instance, then checks whether the transform's
 * position in panel space lies on the allowed side of one clip edge, and otherwise moves the
 * draggable panel by the difference. FindPanel locates and caches the panels on first use, so each
 * query method calls it before reading _panel. _positionCentered is reset whenever the component
 * is enabled and set once the restriction holds while the scale tween is idle.
 */
using UnityEngine;

/// <summary>
/// Attach this script to widget or transform and it will move draggable panel to let transform stay in center of draggable panel
/// </summary>
public class AccordionDraggablePanelCentering : MonoBehaviour
{
    /// <summary>
    /// True measures against the bottom edge of the clip area; false measures against the top edge.
    /// </summary>
    [SerializeField]
    private bool _bottomAnchor = true;

    private UIPanel _panel;
    private UIDraggablePanel _draggablePanel;

    [SerializeField]
    private TweenScale _tweener;

    /// <summary>
    /// When set, this instance does nothing until that other instance's restriction is satisfied.
    /// </summary>
    [SerializeField]
    private AccordionDraggablePanelCentering _morePrioritisedCentering;

    public AccordionDraggablePanelCentering()
    {

    }

    /// <summary>
    /// Walks up from this transform, itself included, through each parent until a UIDraggablePanel
    /// is found or the root has been checked, then caches the UIPanel on that same object. The
    /// search runs only while _draggablePanel is still unset.
    /// </summary>
    private void FindPanel()
    {
        if (_draggablePanel == null)
        {
            Transform currParent = transform;
            while (_draggablePanel == null)
            {
                _draggablePanel = currParent.GetComponent<UIDraggablePanel>();
                currParent = currParent.parent;
                // The root's parent is null, so the loop ends after checking the root.
                if (currParent == null) break;
            }
            if (_draggablePanel == null) Debug.LogError("AccordionDraggablePanelCentering should have parent with ");

            _panel = _draggablePanel.gameObject.GetComponent<UIPanel>();
        }
    }

    void OnEnable()
    {
        _positionCentered = false;
    }

    void Update()
    {
    }

    bool _positionCentered = false;
    /// <summary>
    /// Example with bottom anchor: clipRange.y = 0 and w = 400 give a border of -200; a transform
    /// at panel-space y = -250 fails the check, so the panel moves by -200 - (-250) = 50 on y.
    /// </summary>
    public void ApplyRestriction()
    {
        if (_morePrioritisedCentering != null)
        {
            if (!_morePrioritisedCentering.GetRestrictionSatisfied()) return;
        }
        bool restrictionSatisfied = GetRestrictionSatisfied();
        if (restrictionSatisfied)
        {
            // While the scale tween is still enabled, a satisfied restriction returns without
            // marking the position as centered.
            if (!_tweener.enabled)
            {
                _positionCentered = true;
            }
            return;
        }
        float restrictionY = GetRestrictionY();
        var relativePosition = _panel.transform.InverseTransformPoint(transform.position);
        _draggablePanel.MoveRelative(new Vector3(0f, restrictionY - relativePosition.y, 0f));
    }

    /// <summary>
    /// Converts this transform's world position into the panel's local space and compares its y
    /// with the border. With a bottom anchor it is satisfied at or above the bottom border,
    /// otherwise at or below the top border; equality counts as satisfied.
    /// </summary>
    private bool GetRestrictionSatisfied()
    {
        FindPanel();
        var relativePosition = _panel.transform.InverseTransformPoint(transform.position);
        if (_bottomAnchor)
        {
            float bottomBorder = GetRestrictionY();
            if (bottomBorder <= relativePosition.y) return true;
            else return false;
        }
        else
        {
            float upperBorder = GetRestrictionY();
            if (upperBorder >= relativePosition.y) return true;
            else return false;
        }
    }

    /// <summary>
    /// clipRange.y is the clip center and clipRange.w the clip height in panel space, so the border
    /// is the center minus or plus half the height. For y = 100 and w = 300 this gives -50 for the
    /// bottom and 250 for the top.
    /// </summary>
    private float GetRestrictionY()
    {
        FindPanel();
        if (_bottomAnchor)
        {
            return _panel.clipRange.y - _panel.clipRange.w * 0.5f;
        }
        else
        {
            return _panel.clipRange.y + _panel.clipRange.w * 0.5f;
        }
    }
}
