/*
 * Counts in PlayerPrefs how many times the kicking tip was shown. PlayerPrefs.GetInt returns 0 for
 * a missing key, so the tip shows the first three times.
 */
using UnityEngine;

public class ClientSavedSettings : MonoBehaviour {
	private const string ShowPlayerIsKickingTip = nameof(ShowPlayerIsKickingTip);
	private const int    ShowPlayerIsKickingTipCount = 3;

	public static bool ShouldShowPlayerIsKickingTip => 
		PlayerPrefs.GetInt(ShowPlayerIsKickingTip) < ShowPlayerIsKickingTipCount;
	
	public static void OnShownPlayerIsKickingTip() {
		PlayerPrefs.SetInt(ShowPlayerIsKickingTip, PlayerPrefs.GetInt(ShowPlayerIsKickingTip) + 1);
	}
}
