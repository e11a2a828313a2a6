/*
 * A source of popups for PopUpController: it says whether it knows a popup by name, opens it (the
 * opened object goes on the stack it is given and on its own), closes it when it is its topmost
 * one, and forgets everything when popups are unloaded.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BasePopUpController : MonoBehaviour
{
    public abstract bool IsPopUpExistByName(string name);

    public abstract GameObject OpenPopUp(string name, List<GameObject> popUpStack, params object[] args);

    public abstract bool ClosePopUp(string name);

    public abstract void UnloadPopUps();
}
