/*
 * Re-lays out the table 0.5 seconds after start and after each enable, then resets the optional
 * draggable panel and sets repositionNow to request one more reposition from the table.
 */
using UnityEngine;

public class TableRefresh : MonoBehaviour
{
    [SerializeField] private UITable _table;
    [SerializeField] private UIDraggablePanel _draggablePanel;

    // Use this for initialization
    void Start()
    {
        RepositionTable();
    }

    void OnEnable()
    {
        RepositionTable();
    }

    public void RepositionTable()
    {
        if (_table == null)
        {
            return;
        }

    	MonoBehaviourInstance.ExecuteAfterDelay(0.5f, ReposTable);
    }

	private void ReposTable()
	{
	    _table.Reposition();

		if (_draggablePanel != null)
		{
			_draggablePanel.ResetPosition();
		}

		_table.repositionNow = true;
	}
}
