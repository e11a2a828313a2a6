/*
 * Shows the game's displayed time in a label, refreshed by the shared once-a-second timer for as
 * long as the object exists.
 */
using UnityEngine;
using Assets.Scripts.Utilities;
using Assets.Scripts.AstroLords.Config;

public class HangarClockView : MonoBehaviour {
    
    [SerializeField]
    public UILabel _clockLabel;

    private void Awake() {
        SingleTimer.Instance.OnceASecond += UpdateValues;
    }

    private void OnDestroy() {
        // Unsubscribes from the singleton timer so a destroyed view is no longer called.
        SingleTimer.Instance.OnceASecond -= UpdateValues;
    }

    private void UpdateValues() {
        _clockLabel.text = AppGlobalVariables.ShownTime.ToString("HH:mm:ss");
    }
}
