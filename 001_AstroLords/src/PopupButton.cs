/*
 * Opens the popup at a serialized path on click, unless a scene change is in progress.
 */
using UnityEngine;

public class PopupButton : MonoBehaviour
{
    [SerializeField]
    private string _popupPath;

    protected virtual void OnClick()
    {
        if (Scene.IsSceneChanging)
        {
            return;
        }
        PopUpController.Instance.showPopUp(_popupPath);
    }
}
