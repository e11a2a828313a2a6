/*
 * A popup shown with two values: ShowPopup2Parameters opens it through PopUpController and hands
 * the values to DataHasChanged.
 */
using UnityEngine;

public abstract class Popup2Parameters<TFirst, TSecond> : MonoBehaviour
{
    protected abstract void DataHasChanged(TFirst first, TSecond second);

    protected static void ShowPopup2Parameters(string popupName, TFirst first, TSecond second)
    {
        GameObject popup = PopUpController.Instance.showPopUp(popupName);
        Popup2Parameters<TFirst, TSecond> view = popup != null ? popup.GetComponent<Popup2Parameters<TFirst, TSecond>>() : null;
        if (view != null)
        {
            view.DataHasChanged(first, second);
        }
    }
}
