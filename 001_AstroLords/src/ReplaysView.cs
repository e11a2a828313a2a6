/*
 * Popup that lists replays as ReplayView rows in a table. Show opens the popup and fills it. Rows
 * are sized to the replay count, filled in order, wired to the table helper if one is present, and
 * repositioned 0.3 seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReplaysView : MonoBehaviour
{
	[SerializeField] private ReplayView _itemPrefab;
	[SerializeField] private UITable _table;

	private List<ReplayView> _items = new List<ReplayView>();
	
	public static void Show(List<RepeatInfo> replays)
	{
		ReplaysView popup = PopUpController.Instance.showPopUp("Profile/ReplaysPopup").GetComponent<ReplaysView>();
		popup.Init(replays);
	}
	
	public void Init(List<RepeatInfo> replays)
	{
		// The prefab is hidden so only its copies appear in the table.
		_itemPrefab.gameObject.SetActive(false);
		AppUtils.AdjustViewsCount(_items, _table.gameObject, _itemPrefab, replays.Count);
		for (int i = 0; i < replays.Count; i++)
		{
			// Row i shows replay i, so this relies on the helper having made at least
			// replays.Count rows.
			_items[i].Show(replays[i]);
		}

		var table = _table.gameObject.GetComponent<RepeatBattleTableBehaviour>();
        if (table != null)
        {
            table.Init();
        }

        // The delayed reposition lets the table lay out after the rows have been filled and their
        // tweens wired.
        Invoke("Reposition", 0.3f);
	}

	private void Reposition()
	{
		_table.Reposition();
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
}
