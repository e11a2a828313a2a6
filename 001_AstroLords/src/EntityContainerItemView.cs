/*
 * Displays either a counted entity (icon plus count) or a card (icon plus title), and opens the
 * matching info popup on click. Show(card) marks card mode by setting the type to None, and
 * OnClick uses that to choose between showing the card and showing the type.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using UnityEngine;

public class EntityContainerItemView : MonoBehaviour
{
	[SerializeField]
	private UISprite _ico;
	[SerializeField]
	private UISprite _shellBubble;
	[SerializeField]
	private UILabel _name;
	
	private EntityType _type;
	private int _count;
	private CardModel _card;
	
	public void Show(EntityType type, int count)
	{
		_type = type;
		_count = count;
		_card = null;
		
		_ico.spriteName = AtlasManager.GetEntityPicName(type, true);
		_name.text = count.ToString();
		
		if (_shellBubble != null)
		{
			string weaponBubblePicName = AtlasManager.GetWeaponBubblePicName(type);
			// Types without a weapon bubble picture hide the bubble and return early.
			if (string.IsNullOrEmpty(weaponBubblePicName))
			{
				_shellBubble.gameObject.SetActive(false);
				return;
			}
			_shellBubble.gameObject.SetActive(true);
			_shellBubble.spriteName = weaponBubblePicName;
		}
	}
	
	public void Show(CardModel card)
	{
		_type = EntityType.None;
		_count = -1;
		_card = card;
		_ico.spriteName = AtlasManager.GetIdentifyableEntityPicName(card.EnhancementCardType, card.name);
		if (_shellBubble != null)
		{
			_shellBubble.gameObject.SetActive(false);
		}
		if (_name != null)
		{
			_name.text = card.title;
		}
	}
	
	public void OnClick()
	{
		if (_type == EntityType.None)
		{
			InfoPopups.Show(_card);
			return;
		}
		InfoPopups.Show(_type);
	}
}
