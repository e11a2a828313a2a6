/*
 * Renders one daily-prize slot: either a counted entity with its icon, a caption that starts
 * hidden and a weapon bubble for shells, or an identifiable item shown by localized name. A click
 * opens the shop info popup for whichever kind was shown last.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Shop;
using UnityEngine;


public class DailyPrizeItemView : MonoBehaviour
{
	private const int MaxIconWidth = 64;
	
	[SerializeField] private UISprite _icon;
	[SerializeField] private UISprite _weaponBubble;
	[SerializeField] private UILabel _caption;

	private EntityType _type;
	private int _count;
	private string _name;

	private bool _isEnumerable = false;

	public void ShowEnumerable(EntityType type, int count)
	{
		_isEnumerable = true;
		
		_type = type;
		_count = count;
		
		// The count stays hidden until ShowCount is called.
		_caption.text = count.ToString();
		_caption.gameObject.SetActive(false);
		_icon.atlas = AtlasManager.GetEntityAtlas(type);
		_icon.spriteName = AtlasManager.GetEntityPicName(type, true);
		_icon.MakePixelPerfect();
		// MakePixelPerfect sizes the icon to its sprite; wider than 64 is scaled down uniformly.
		// For example, width 128 multiplies the scale by 64/128 = 0.5.
		if (_icon.transform.localScale.x > MaxIconWidth)
			_icon.transform.localScale *= MaxIconWidth/_icon.transform.localScale.x;
		if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
		{
			_weaponBubble.gameObject.SetActive(true);
			_weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(type);
			_weaponBubble.MakePixelPerfect();
		}
		else
			_weaponBubble.gameObject.SetActive(false);
	}

	/// <summary>
	/// Leaves atlas, bubble state and caption visibility as earlier calls set them.
	/// </summary>
	public void ShowIdentifyable(EntityType type, string name)
	{
		_isEnumerable = false;
		
		_type = type;
		_name = name;

		_caption.text = ShopIdentifiableLot.GetLocalizedName(type, name);
		_icon.spriteName = AtlasManager.GetIdentifyableEntityPicName(type, name);
	}

	public void OnClick()
	{
		if (_isEnumerable)
			ShopItemInfoPopup.ShowEnumerableInfo(_type, _count);
		else
			ShopItemInfoPopup.ShowIdentifiableInfo(new ShopIdentifiableLot(-1, _type, _name, false));
	}

	public void ShowCount()
	{
		_caption.gameObject.SetActive(true);
	}
}
