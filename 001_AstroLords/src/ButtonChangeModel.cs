/*
 * Enables the button and its optional parent only when the shown base's type has at least one
 * premium asteroid variant, rechecked on every enable, and opens the premium asteroid purchase
 * view on click.
 */
using UnityEngine;

public class ButtonChangeModel : MonoBehaviour
{
    private UIButton _button;

    [SerializeField] private GameObject _hideableParent;

    void OnEnable()
    {
        _button = GetComponent<UIButton>();

        bool hasVariants = BuyPremiumAsteroidView.GetPremiumAsteroidVariantsCount(AstroLords.Player.BaseView2.ShownBase.Type) > 0;
        if(_button != null)
        {
            _button.isEnabled =  hasVariants;
        }
        if (_hideableParent != null)
        {
            _hideableParent.SetActive(hasVariants);
        }
    }

    void OnClick()
    {
        BuyPremiumAsteroidView.Show();
    }
}
