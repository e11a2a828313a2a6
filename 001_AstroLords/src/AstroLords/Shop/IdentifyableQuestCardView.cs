/*
 * Shows a shop quest lot as an icon looked up by the lot's type and name, and lets the player
 * activate that quest. Activation closes the current popup and then sends the lot id to the
 * profile service, so Init must have run first.
 */
using System;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Shop
{
	public class IdentifyableQuestCardView : MonoBehaviour
	{
		[SerializeField]
		private GameObject _activateQuestBtn;
		[SerializeField]
		private UISprite _questIcon;
		
		private ShopQuestLot _lot;
		
		public void Init(ShopQuestLot lot)
		{
			base.gameObject.SetActive(true);
			_lot = lot;
			_questIcon.spriteName = AtlasManager.GetIdentifyableEntityPicName(_lot.Type, _lot.Name);
			_questIcon.MakePixelPerfect();
			NGUIUtils.ClampSpriteScaleRelatively(_questIcon, 90f, 80f, false);
		}
		
		public void ActivateQuest()
		{
			PopUpController.Instance.closePopup();
			AppService.ProfileService.ActivateQuest(_lot.Id);
		}
		
		public void SetActivateEnabled(bool enabled)
		{
			// The button is optional; without it this call does nothing.
			if (_activateQuestBtn != null)
			{
				_activateQuestBtn.SetActive(enabled);
			}
		}
	}
}
