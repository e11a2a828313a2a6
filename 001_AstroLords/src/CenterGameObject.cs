/*
 * Moves _objectToCenter so that the centre of its widget bounds, measured against _relativeTo when
 * set, lands on its local origin, optionally on one axis only. It realigns after any UITable or
 * UIGrid on the same object repositions, on enable, and when the public Center flag is set. In
 * play mode the work is deferred to the next frame or by _delayAfterEnable seconds; in edit mode
 * it runs at once.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CenterGameObject : MonoBehaviour
{
    [SerializeField]
    private bool _obsoleteAlg = true;

    [SerializeField]
    private Transform _objectToCenter;

    [SerializeField]
    private Transform _relativeTo;

    [SerializeField]
    private bool _horizontal = true;
    [SerializeField]
    private bool _vertical = true;

    [SerializeField]
    private float _delayAfterEnable;

    public bool Center;

    UITable _table;
    UIGrid _grid;

    void Awake()
    {
        _table = GetComponent<UITable>();
        if (_table != null)
        {
            _table.onReposition += StartCenterTableAlign;
        }

        _grid = GetComponent<UIGrid>();
        if (_grid != null)
        {
            _grid.onReposition += StartCenterTableAlign;
        }
    }

    /// <summary>
    /// One pass runs immediately and another is scheduled, so the position is set now and again
    /// when the deferred call fires.
    /// </summary>
    void OnEnable()
    {
        CenterTableAlign();
        StartCenterTableAlign();
    }

    void Update()
    {
        if (Center)
        {
            Center = false;
            StartCenterTableAlign();
        }
    }

    /// <summary>
    /// Removes the same handlers Awake added, so the table or grid stops calling into a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        if (_table != null)
        {
            _table.onReposition -= StartCenterTableAlign;
        }

        if (_grid != null)
        {
            _grid.onReposition -= StartCenterTableAlign;
        }
    }

    public void StartCenterTableAlign()
    {
        if (!Application.isPlaying)
        {
            CenterTableAlign();
        }
        else if (_delayAfterEnable > 0)
        {
            MonoBehaviourInstance.ExecuteAfterDelay(_delayAfterEnable,
                () =>
                {
                    CenterTableAlign();
                });
        }
        else
        {
            MonoBehaviourInstance.ExecuteAtNextFrame(
                () =>
                    {
                        CenterTableAlign();
                    });
        }
    }

    private void CenterTableAlign()
    {
        // The enabled check also covers deferred calls that fire after the component has been
        // disabled.
        if (_objectToCenter == null || !enabled)
        {
            return;
        }

        var tableBounds = _relativeTo == null ? NGUIMath.CalculateRelativeWidgetBounds(_objectToCenter) : NGUIMath.CalculateRelativeWidgetBounds(_relativeTo, _objectToCenter);

        var localPosition = _objectToCenter.localPosition;
        var newLocalPosition = localPosition;
        newLocalPosition.x = -1 * tableBounds.center.x;
        newLocalPosition.y = -1 * tableBounds.center.y;

        // The obsolete mode sets the position to the negated bounds centre; the other adds that
        // offset to the current position and keeps z. Example: bounds centre (10, -4) at position
        // (3, 2) gives (-10, 4) in the first mode and (-7, 6) in the second.
        if (_obsoleteAlg)
        {
            _objectToCenter.localPosition = newLocalPosition;
        }
        else
        {
            newLocalPosition.z = 0;
            _objectToCenter.localPosition += newLocalPosition;
        }

        // An opted-out axis gets its pre-alignment coordinate back after the move.
        if (!_horizontal)
        {
            _objectToCenter.localPosition = new Vector3(localPosition.x, _objectToCenter.localPosition.y, _objectToCenter.localPosition.z); 
        }

        if (!_vertical)
        {
            _objectToCenter.localPosition = new Vector3(_objectToCenter.localPosition.x, localPosition.y, _objectToCenter.localPosition.z); 
        }
    }
}
