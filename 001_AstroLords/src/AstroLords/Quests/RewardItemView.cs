/*
 * Fills one reward slot with a picture, optional weapon badge, card cover or downloaded texture,
 * and a label, for one of six reward kinds chosen by which Show method is called. Each Show method
 * stores what its kind needs in the flags, _type, _name, _count or _duration. OnClick later reads
 * those fields to open the matching popup. It checks _type None first, then _identifyable, then
 * the achievement, premium and asteroid flags, and falls back to the enumerable popup.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using AstroLords.Battle;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Premium;
using AstroLords.Shop;
using UnityEngine;

namespace AstroLords.Quests
{
	public class RewardItemView : MonoBehaviour
	{
		public UILabel CountLabel;
		public UISprite Picture;
		public UISprite WeaponCategory;

		public UISprite CardCover;

		public UITexture _picFromURL;

		bool _identifyable;
		bool _achievement;
		bool _premiumService;
		bool _asteroidReward;
		EntityType _type;
		int _count;
		string _name;
		long _duration; //this is for durable and contract


		/// <summary>
		/// Shows the amount as the label, with the entity picture; shell entities also get the
		/// weapon bubble sprite.
		/// </summary>
		public void ShowEnumerableReward(EntityType entity, int amount)
		{
			_identifyable = false;
			_type = entity;
			_count = amount;
			CountLabel.text = amount.ToString();
			Picture.gameObject.SetActive(true);
			Picture.atlas = AtlasManager.GetEntityAtlas(entity);
			Picture.spriteName = AtlasManager.GetEntityPicName(entity);
			if (_picFromURL != null)
				_picFromURL.gameObject.SetActive(false);
			
			var isShell = Entity.EntityTypeToCategory(entity) == EntityCategory.Shell;
			if (WeaponCategory != null)
			{
				WeaponCategory.gameObject.SetActive(isShell);
				if (isShell)
					WeaponCategory.spriteName = AtlasManager.GetWeaponBubblePicName(entity);
			}
		}

		public void ShowIdentifiableReward(CardModel card)
		{
			_identifyable = true;
			_type = card.EnhancementCardType;
			_name = card.name;

			// The duration comes from DurableCardModel.Duration or ContractModel.delay, otherwise
			// -1, and is handed to ShopIdentifiableLot on click.
			var durableCard = card as DurableCardModel;
			var contract = card as ContractModel;
			if (durableCard != null)
				_duration = durableCard.Duration;
			else if (contract != null)
				_duration = contract.delay;
			else
				_duration = -1;

			CountLabel.text = ShopIdentifiableLot.GetLocalizedName(_type, _name);
			Picture.gameObject.SetActive(true);
			Picture.atlas = AtlasManager.GetEntityAtlas(card.EnhancementCardType);
			var picName = AtlasManager.GetIdentifyableEntityPicName(_type, _name);
			Picture.spriteName = picName;
			
			// A name containing _special is cut at its first occurrence, so "gun_special_2"
			// becomes "gun", and the picture pulses toward magenta. The TweenColor is added only
			// once and is re-enabled on later calls.
			if(picName.Contains("_special")){
				Picture.spriteName = picName.Remove(picName.IndexOf("_special"));
				if(Picture.GetComponent<TweenColor>() == null) {
					var tween = Picture.gameObject.AddComponent<TweenColor>();
					tween.style = UITweener.Style.PingPong;
					tween.to = Color.magenta;
					tween.Play(true); //this play is used to init values property
				}
				Picture.GetComponent<TweenColor>().enabled = true;
			}
			
			if (_picFromURL != null)
				_picFromURL.gameObject.SetActive(false);
			if (CardCover != null)
			{
				// Contracts show no cover; other cards look up their cover type in the enhancement
				// config by _name.
				if (_type != EntityType.Contract)
				{
					CardCover.spriteName = AstroLordsLocalization.getFormat("cardCoverType_{0}_picture",
						(ConfigController.Instance.enhancementConfigByKey(_name)).cardCoverType);
					CardCover.gameObject.SetActive(true);
				}
				else
					CardCover.gameObject.SetActive(false);
			}
			if (WeaponCategory != null)
				WeaponCategory.gameObject.SetActive(false);
		}

		public void ShowAchievment(string name)
		{
			_name = name;
			_achievement = true;
			// The desktop UI uses the atlas sprite, while the mobile UI downloads the award
			// picture into _picFromURL instead.
			if (!AppGlobalVariables.MobileUI)
			{
				Picture.gameObject.SetActive(true);
				Picture.atlas = AtlasManager.GetAtlasByName("AwardsAtlas");
				Picture.spriteName = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_icon", name);
				// The scale is saved before MakePixelPerfect so the sprite can be clamped relative
				// to its previous size.
				var oldScaleX = Picture.transform.localScale.x;
				var oldScaleY = Picture.transform.localScale.y;
				Picture.MakePixelPerfect();
				NGUIUtils.ClampSpriteScaleRelatively(Picture, oldScaleX, oldScaleY);
			}
			else
			{
				Picture.gameObject.SetActive(false);
				if (_picFromURL != null)
				{
					_picFromURL.gameObject.SetActive(true);
					PicturesDownloadManager.GetPicture(ProfileAward.GetPicURL(name), _picFromURL, null);
				}
			}
			if (CountLabel != null)
			{
				CountLabel.text = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_name", name);
			}
			if (WeaponCategory != null)
				WeaponCategory.gameObject.SetActive(false);
		}

		public void ShowPremiumService(string name, long durationInMiliSec, bool showDuration)
		{
			// TimeSpan ticks are 100 ns, so milliseconds are multiplied by 10000. For example,
			// 90061000 ms shows as 1:01:01:01, with days unpadded and the rest two digits.
			var span = new TimeSpan(durationInMiliSec*10000);
			_name = name;
			_premiumService = true;
			var conf = PremiumServicesConfig.Instance.Configs[name];
			Picture.atlas = AtlasManager.GetEntityAtlas(EntityType.PremiumService);
			Picture.spriteName = conf.GetLocalizedIcon();
			if (_picFromURL != null)
				_picFromURL.gameObject.SetActive(false);

			if (CountLabel != null)
			{
				if (showDuration)
					CountLabel.text = conf.GetLocalizedTitle() +
					                  "\n" + string.Format("{0}:{1}:{2}:{3}", span.Days, span.Hours.ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
				else
					CountLabel.text = conf.GetLocalizedTitle();
			}
			if (WeaponCategory != null)
				WeaponCategory.gameObject.SetActive(false);
		}

		public void ShowAsteroidReward(BaseType baseType)
		{
			_asteroidReward = true;
			// The enum name is kept so OnClick can parse it back into a BaseType.
			_name = baseType.ToString();
			Picture.atlas = AtlasManager.GetEntityAtlas(EntityType.Asteroid);
			Picture.spriteName = AtlasManager.GetBaseIconPicName(baseType);
			if (_picFromURL != null)
				_picFromURL.gameObject.SetActive(false);

			if (CountLabel != null)
				CountLabel.text = AstroLordsLocalization.getFormat("Asteroids_{0}_title", _name);
			if (WeaponCategory != null)
				WeaponCategory.gameObject.SetActive(false);
		}

		public void ShowOtherReward(string text, string spriteName)
		{
			_identifyable = false;
			// Setting _type to None makes OnClick do nothing for this reward.
			_type = EntityType.None;
			CountLabel.text = text;
			Picture.atlas = AtlasManager.GetDefaultAtlas();
			Picture.spriteName = spriteName;
			if (_picFromURL != null)
				_picFromURL.gameObject.SetActive(false);
			if (WeaponCategory != null)
				WeaponCategory.gameObject.SetActive(false);
		}

		public void OnClick()
		{
			if (_type == EntityType.None)
				return;
			if (_identifyable)
			{
				// Identifiable rewards open the shop info popup, which is built from the stored
				// type, name and duration.
				ShopItemInfoPopup.ShowIdentifiableInfo(new ShopIdentifiableLot(-1, _type, _name, _duration, false));
			}
			else
			{
				if (_achievement)
					AchievementView.ShowPopup(new ProfileAward(_name));
				
				else if (_premiumService)
					return;
				else if(_asteroidReward) {
					// Enum.Parse with ignoreCase true restores the BaseType stored in _name.
					BuyPremiumAsteroidView.ShowPreviewAsteroidPopup((BaseType)Enum.Parse(typeof(BaseType), _name, true));
				}
				else
					ShopItemInfoPopup.ShowEnumerableInfo(_type, _count);
			}
		}
	}
}
