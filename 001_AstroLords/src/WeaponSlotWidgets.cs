/*
 * Holds references to one weapon slot's sprites, labels and objects, which BaseWeaponSlotButton
 * reads with GetComponent on the same GameObject.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class WeaponSlotWidgets : MonoBehaviour
{
    public UISprite ammoFrame;
    public UISprite highlight;
    public UISprite weaponIco;
    public UISprite weaponIcoFrame;
    public GameObject dimmer;
    public UILabel ammoCount;
    public UIFilledSprite cooldown;
    public UISprite droneLimit;

    public GameObject _onCooldownParent;
    public GameObject _successParent;
    public GameObject _otherRestrictionsBlinkParent;

    private void OnClick()
    {
    }
}
