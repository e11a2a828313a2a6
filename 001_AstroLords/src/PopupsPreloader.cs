/*
 * Once popups are initialised, opens and closes each listed popup once with popup sounds muted, so
 * each is loaded before its first real use. Mobile UI skips this.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class PopupsPreloader : MonoBehaviour
{
    [SerializeField]
    private List<string> _popupsToPreload;

    private void PreloadPopups()
    {
        if (AppGlobalVariables.MobileUI)
        {
            return;
        }

        PopupSounds.SoundsEnabled = false;

        foreach (var popupName in _popupsToPreload)
        {
            PopUpController.Instance.showPopUp(popupName);
            PopUpController.Instance.closePopup();
        }

        PopupSounds.SoundsEnabled = true;
    }

	private void Start ()
	{
	    GameController.Instance.WaitForPopupsInitedAndCall(PreloadPopups);
	}
}
