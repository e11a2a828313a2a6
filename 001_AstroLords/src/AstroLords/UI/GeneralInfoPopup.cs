/*
 * Shows a general information popup with a title, a description, an optional icon, an optional
 * count line and optional buy buttons. Most static helpers look up localized texts and a sprite
 * name and pass them to the full Show overload, which opens the prefab and sets it up. There are
 * two icon slots: spriteName goes to _ico, with the atlas picked by a lookup. skillAtlasSpriteName
 * fills _skillIco only when spriteName is empty. The count row appears only when a count string is
 * given.
 */
using UnityEngine;

namespace AstroLords.UI
{
	public class GeneralInfoPopup : PopupNoParameters
	{
		#region Object Variables

		[SerializeField] private UILabel _title;
		[SerializeField] private UILabel _description;
		[SerializeField] private UIDraggablePanel _descriptionDraggable;
		[SerializeField] private UISprite _ico;
		[SerializeField] private UISprite _skillIco;
		[SerializeField] private UILabel _countablesLabel;
		[SerializeField] private GameObject _buyButtons;
	
		#endregion


		#region Service methods

		/// <summary>
		/// With showCountOnBase the count reads free energy over generation of the shown base, e.g.
		/// "40 / 100"; an empty string hides the count row.
		/// </summary>
		public static void ShowEnergy(bool showCountOnBase)
		{
			Show(AstroLordsLocalization.getValue("ENERGY_TITLE"),
			     AstroLordsLocalization.getValue("ENERGY_DESCRIPTION"),
			     AtlasManager.GetEntityPicName(EntityType.Energy),
			     string.Empty,
			     showCountOnBase ? (AstroLords.Player.BaseView2.ShownBase.FreeEnergy + " / "
						+ AstroLords.Player.BaseView2.ShownBase.EnergyGeneration) : string.Empty,
			     false, false);
		}

		/// <summary>
		/// The count reads shells on the shown base over its shell capacity, e.g. "12/50"; this
		/// helper alone turns on the buy buttons.
		/// </summary>
		public static void ShowShells(bool showCountOnBase)
		{
			Show(AstroLordsLocalization.getValue("SHELLS_TITLE"),
			     AstroLordsLocalization.getValue("SHELLS_DESCRIPTION"),
			     AtlasManager.GetEntityCategoryPicName(EntityCategory.Shell),
			     string.Empty,
			     showCountOnBase ? AstroLords.Player.BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(EntityCategory.Shell, AstroLords.Player.BaseView2.ShownBaseId) + "/" +
			     AstroLords.Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Shell) : string.Empty,
			     true, false);
		}

		public static void ShowKillsCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_KILLS_COUNT_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_KILLS_COUNT_DESCRIPTION"), "frag");
		}

		public static void ShowDeathesCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_DEATH_COUNT_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_DEATH_COUNT_DESCRIPTION"), "death");
		}

		public static void ShowExperianceInfo()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_EXPERIANCE_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_EXPERIANCE_DESCRIPTION"), "icon_star_big");
		}

		public static void ShowRewardInfo()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_REWARD_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_REWARD_DESCRIPTION"), "credit_ico");
		}

		public static void ShowTropheysCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_TROPHY_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_TROPHY_DESCRIPTION"), "trophey");
		}

		public static void ShowEarnedMicrochipsCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_MICROCHIPS_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_EARNED_MICROCHIPS_DESCRIPTION"), AtlasManager.GetEntityPicName(EntityType.Microchip));
		}

		public static void ShowEarnedMineralsCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_MINERALS_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_EARNED_MINERALS_DESCRIPTION"), AtlasManager.GetEntityPicName(EntityType.Minerals));
		}

		public static void ShowEarnedCreditsCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_CREDITS_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_EARNED_CREDITS_DESCRIPTION"), AtlasManager.GetEntityPicName(EntityType.Credits));
		}

		public static void ShowEarnedTritiumCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_TRITIUM_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_EARNED_TRITIUM_DESCRIPTION"), AtlasManager.GetEntityPicName(EntityType.Tritium));
		}
		
		public static void ShowLostMinibotsCount()
		{
			Show(AstroLordsLocalization.getValue("END_FIGHT_LOST_MINIBOTS_TITLE"),
			     AstroLordsLocalization.getValue("END_FIGHT_LOST_MINIBOTS_DESCRIPTION"), "minibot_icon_big");
		}
		
		/// <summary>
		/// Icon-only form: no skill icon, no count and no buy buttons.
		/// </summary>
		public static void Show(string title, string description, string spriteName)
		{
			Show(title, description, spriteName, string.Empty, string.Empty, false, false);
		}

		/// <summary>
		/// Passes an empty main sprite so the given sprite fills the skill icon slot.
		/// </summary>
		public static void ShowSkill(string title, string description, string spriteName)
		{
			Show(title, description, string.Empty, spriteName, string.Empty, false, false);
		}

		public static void ShowScienceInfo(Domain.ScienceInfo scienceInfo)
		{
			// The science picture goes to the skill icon slot and the current level's description
			// becomes the body.
			Show(scienceInfo.getLocalizedTitle, scienceInfo.showedCurrentLevelConfig.levelDescription, string.Empty, scienceInfo.getLocalizedPictureName, string.Empty, false, false);
		}

		public static void Show(string title, string description, string spriteName, string skillAtlasSpriteName, string count, bool isBuyButtonsEnable, bool showMainAdvisor)
		{
			var popUp = PopUpController.Instance.showPopUp("General/GeneralInfoPopup")
					.GetComponent<GeneralInfoPopup>();
		
			popUp._title.text = title;
			popUp._description.text = description;
		
			if(popUp._descriptionDraggable != null)
			{
				popUp._descriptionDraggable.ResetPosition();
			}
		
		
			// The count row starts hidden and is set again below from count.
			popUp._countablesLabel.transform.parent.gameObject.SetActive(false);

			// The skill icon is used only when no main sprite is given; with both empty, neither
			// icon is shown.
			if(string.IsNullOrEmpty(spriteName))
			{
				popUp._ico.gameObject.SetActive(false);

				if(popUp._skillIco != null)
				{
					if(string.IsNullOrEmpty(skillAtlasSpriteName))
					{
						popUp._skillIco.gameObject.SetActive(false);
					}
					else
					{
						popUp._skillIco.spriteName = skillAtlasSpriteName;
						popUp._skillIco.gameObject.SetActive(true);
						popUp._skillIco.MakePixelPerfect();
					}
				}
			}
			else
			{		
				if(popUp._skillIco != null)
				{
					popUp._skillIco.gameObject.SetActive(false);
				}
				
				string atlasName;

				// Mobile UI looks in MobileAtlas and falls back to MobileIconsAtlas; otherwise it
				// looks in HangarAtlas and falls back to MainGUIAtlas. The fallback atlas is not
				// checked for the sprite.
				if(Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI)
				{
					if(AtlasManager.GetAtlasByName("MobileAtlas").GetSprite(spriteName) != null)
					{
						atlasName = "MobileAtlas";
					}
					else
					{
						atlasName = "MobileIconsAtlas";
					}
				}
				else
				{
					if(AtlasManager.GetAtlasByName("HangarAtlas").GetSprite(spriteName) != null)
					{
						atlasName = "HangarAtlas";
					}
					else
					{
						atlasName = "MainGUIAtlas";
					}
				}

				var atlas = AtlasManager.GetAtlasByName(atlasName);
			
				popUp._ico.atlas = atlas;
				popUp._ico.spriteName = spriteName;	
				popUp._ico.gameObject.SetActive(true);
				popUp._ico.gameObject.SetActive(true);
				popUp._ico.MakePixelPerfect();
				
				// Runs after MakePixelPerfect, which resets the sprite to its own pixel size and
				// would undo a clamp applied before it.
				popUp._ico.ClampSpriteScaleRelatively(150,150);
			}

			if(!string.IsNullOrEmpty(count))
			{
				popUp._countablesLabel.text = count;
				popUp._countablesLabel.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				popUp._countablesLabel.transform.parent.gameObject.SetActive(false);
			}

			popUp.transform.localScale = Vector3.one;
			popUp._buyButtons.SetActive(isBuyButtonsEnable);
		}

		/// <summary>
		/// Passes empty sprite names, so no icon is shown.
		/// </summary>
		public static void ShowWithMainAdvisor(string title, string description)
		{
			Show(title, description, string.Empty, string.Empty, string.Empty, false, true);
		}		
		
		public void Close()
		{
			PopUpController.Instance.closePopup();
		}

		/// <summary>
		/// Closes only this popup before navigating, unlike the shop item popup, which empties the
		/// whole popup stack first.
		/// </summary>
		private void OpenShop()
		{
			PopUpController.Instance.closePopup();
			AstroLords.Shop.ShopView2.Show();
		}

		private void OpenMarket()
		{
			PopUpController.Instance.closePopup();
			AstroLords.Buildings.View.BuildingPopup.OpenMarket();
		}
	
		#endregion

	}
}
