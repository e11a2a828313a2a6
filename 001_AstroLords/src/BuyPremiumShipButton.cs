/*
 * The button that offers a pilot skill's premium ship: enabled while the lord may equip and has
 * not bought it yet; a click opens the premium ship popup for the skill.
 */
using AstroLords.Domain;
using UnityEngine;

public class BuyPremiumShipButton : MonoBehaviour
{
    [SerializeField] private UIButton _button;
    [SerializeField] private GameObject _boughtMark;

    private SkillInfo _skill;

    public void UpdateAccessibility(SkillInfo skill)
    {
        _skill = skill;
        LordInfo lord = skill.lord;
        bool bought = lord != null && lord.IsShipPremiumByInd(skill.GetConfig().SkillIndInTree);
        if (_button != null)
        {
            _button.isEnabled = lord != null && !bought && lord.EquippingAllowed;
        }
        if (_boughtMark != null)
        {
            _boughtMark.SetActive(bought);
        }
    }

    private void OnClick()
    {
        if (_skill == null || (_button != null && !_button.isEnabled))
        {
            return;
        }
        PopUpController.Instance.showPopUpWithData("Hangar/BuyPremiumShipPopup", _skill);
    }
}
