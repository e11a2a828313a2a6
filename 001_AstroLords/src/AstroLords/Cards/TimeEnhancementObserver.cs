/*
 * Shows a durable enhancement card's remaining duration on a label and greys its sprites while the
 * card is not in use. Each data change stores the card, switches the tint only when the in-use
 * flag differs from the cached state, and refreshes the label. Update keeps the label current
 * every frame while the card is active.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Cards
{
	public class TimeEnhancementObserver : BaseDataTypeObserverBehaviour <DurableCardModel>
	{
		DurableCardModel _enhancement;
		[SerializeField] UILabel _remainingDuration;
		/// <summary>
		/// Starts true, so a card that is first received as not in use gets greyed, while one
		/// already in use skips the tint pass.
		/// </summary>
		bool _isActive = true;

		protected override void DataHasChanged (string key, DurableCardModel data)
		{
			_enhancement = data;
			base.DataHasChanged(key, data);

			// Null data or other card types return here with the reference already stored, so the
			// tint stays as it was.
			if(null == data || (data.EnhancementCardType != EntityType.Officer && data.EnhancementCardType != EntityType.Improve))
				return;

			bool isBeingUsed = data.IsInUse;
			if (isBeingUsed != _isActive)
			{
				if (isBeingUsed)
					enable();
				else
					disable();
			}

			UpdateRemainingDuration();
		}

		void enable()
		{
			_isActive = true;
			UISprite[] gfxIcons = gameObject.GetComponentsInChildren<UISprite>();

			foreach(UISprite icon in gfxIcons)
			{
				icon.color = Color.white;
			}
		}


		void disable()
		{
			_isActive = false;
			UISprite[] gfxIcons = gameObject.GetComponentsInChildren<UISprite>();

			foreach(UISprite icon in gfxIcons)
			{
				icon.color = Color.gray;
			}
		}

		void Update()
		{
			if(!_isActive)
				return;

			UpdateRemainingDuration();
		}

		void UpdateRemainingDuration()
		{
			// Null is allowed here because DataHasChanged stores null data before it returns.
			if(null == _remainingDuration || null == _enhancement)
				return;

			_remainingDuration.text = _enhancement.GetFormatedDelayTime;
		}
	
	}
}
