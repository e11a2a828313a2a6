/*
 * On click, shows the popup alert named by the serialized message key.
 */
using UnityEngine;

public class ShowAlert : MonoBehaviour
{
    [SerializeField] string _alertCode;

    void OnClick()
    {
        PopUpController.Instance.showAlertWithMessageKey(_alertCode);
    }
}
