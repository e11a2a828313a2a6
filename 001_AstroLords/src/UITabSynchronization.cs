/*
 * Passes clicks on this object to PairTab.SyncOnClick, and does nothing when no pair tab is
 * assigned.
 */
using UnityEngine;

public class UITabSynchronization : MonoBehaviour {

	public UITab PairTab;

	void OnClick() {
		if (PairTab != null) {
			PairTab.SyncOnClick();
		}
	}
}
