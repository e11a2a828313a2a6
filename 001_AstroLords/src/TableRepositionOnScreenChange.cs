/*
 * Calls Reposition on the table one second after enable and one second after each change of screen
 * size, in edit mode too. The stored size starts at zero, so the first Update normally schedules a
 * call as well.
 */
using UnityEngine;


[ExecuteInEditMode]
public class TableRepositionOnScreenChange : MonoBehaviour
{
    private int _currSceenWidth;
    private int _currScreenHeight;

    [SerializeField]
    private UITable _table;

    void OnEnable()
    {
        Invoke("Reposition", 1.0f);
    }

    void Update()
    {
        if (Screen.width != _currSceenWidth || Screen.height != _currScreenHeight)
        {
            _currSceenWidth = Screen.width;
            _currScreenHeight = Screen.height;
            Invoke("Reposition", 1.0f);
        }
    }

    void Reposition()
    {
        _table.Reposition();
    }
}
