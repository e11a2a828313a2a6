/*
 * Shop popup kinds, where None (0) is the default value.
 */
namespace AstroLords.UI.Shop.Popup
{
	public enum PopupType
	{
		None,
		Sell,
		Buy,
		NotEnough,
		Confirm
	}
}
