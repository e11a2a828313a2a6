/*
 * A skill detail popup opened through Show. It receives a SkillInfo and a premium-ship flag, and
 * DataHasChanged fills the title, the levels, the current and next level effects, the requirement,
 * and the learn, buy and zoom controls. DataHasChanged also records the popup as the static
 * Instance, which Close uses so that other screens can dismiss it. Learning sends the request
 * through HangarUiController and closes the popup when the response arrives. Controls listed in
 * _hideOnNotOwnCap, and the learn/upgrade row, are shown only when the lord allows equipping.
 */
using System.Collections.Generic;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Services;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class SkillInfoView : Popup2Parameters<SkillInfo, bool>
{
	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _description;
	[SerializeField] private UIDraggablePanel _descriptionPanel;
	[SerializeField] private UILabel _currLevelAndTotal;
	[SerializeField] private UILabel _currLevel;
	[SerializeField] private UILabel _nextLevel;
	[SerializeField] private UILabel _nextLevelTitle;
	[SerializeField] private UILabel _requiredPoints;
	[SerializeField] private UILabel _currLevelBuffs;
	[SerializeField] private UIDraggablePanel _currLevelDraggable;
	[SerializeField] private UILabel _nextLevelBuffs;
	[SerializeField] private UIDraggablePanel _nextLevelDraggable;
	[SerializeField] private RequirementView _requiredSkill;
	[SerializeField] private UIButton _learnButton;
	[SerializeField] private TwoButtonsOrOneInCenter _learnUpgradeButtonsRow;
	[SerializeField] private BuyPremiumShipButton _buyPremiumButton;
	[SerializeField] private GameObject _footer;
	[SerializeField] private string _levelKey;
	[SerializeField] private WaitingArrowWithBlackout _learnWaiting;
	[SerializeField] private GameObject _zoomButton;
	
	/// <summary>
	/// These GameObject's are hided, if player does not own capitol, because it is not allowed to learn skills and equip ships
	/// </summary>
	[SerializeField] private List<GameObject> _hideOnNotOwnCap;
	
	private SkillInfo _skill;

	public static SkillInfoView Instance {
		get;
		private set;
	}
	
	/// <summary>
	/// Does nothing if no popup has been shown yet or if the last one is no longer active in the
	/// hierarchy.
	/// </summary>
	public static void Close()
	{
		if (Instance == null)
			return;
		
		if (!Instance.gameObject.activeInHierarchy)
			return;
		
		PopUpController.Instance.closePopup();
	}
	
	protected override void DataHasChanged (SkillInfo skill, bool isPremiumShip)
	{
		Instance = this;
		transform.localScale = Vector3.one;
		_skill = skill;
		// The skill is at maximum when its level equals the number of configured levels; for
		// example, level 5 of 5 blanks the next-level fields and hides the footer.
		bool isMax = skill.Level == skill.GetConfig().Levels.Count;
		
		// Every UIButton on the learn button object is enabled or disabled together according to
		// whether the skill can be learned.
		foreach(UIButton button in _learnButton.GetComponents<UIButton>())
		{
			button.isEnabled = skill.IsLearnable;
		}
		
		bool isAllowed = skill.lord.EquippingAllowed;
		if (_learnUpgradeButtonsRow != null)
		{
			// The second button in the row is requested only for pilot skills.
			_learnUpgradeButtonsRow.SetVisible(true, skill.GetConfig().Category == TreeSkillCategory.PILOT);
			_learnUpgradeButtonsRow.gameObject.SetActive(isAllowed);
		}
		
		if (_currLevelAndTotal != null)
		{
			_currLevelAndTotal.text = string.Format("{0}/{1}", skill.Level, skill.GetConfig().Levels.Count);
		}
		
		_currLevel.text = skill.Level.ToString();
		_title.text = _skill.GetLocalizedTitle();
		_description.text = _skill.GetDescription;
		if (_descriptionPanel != null)
		{
			_descriptionPanel.ResetPosition();
		}
		
		// The premium flag counts only for pilot-category skills, so other skills always show
		// their common picture and buffs.
		isPremiumShip = isPremiumShip && _skill.GetConfig().Category == TreeSkillCategory.PILOT;
		
		_icon.spriteName = _skill.GetLocalizedPicName(isPremiumShip);
		
		SkillConfigInfo skillConfig = skill.GetConfig();
		SkillLevelConfigInfo skillLevel = skill.currLevelConfig;
		SkillLevelConfigInfo newSkillLevel = skill.nextLevelConfig;
		// Pilot skills show ship buffs for the chosen ship variant, and other skills show the
		// level's text description; with no current level, the zero-level description is used.
		if (skillLevel != null) {
			if (skill.Category != TreeSkillCategory.PILOT)
			{
				_currLevelBuffs.text = skillConfig.GetLevelLocalizedDescription(skillLevel.Level);
			}
			else
			{
				_currLevelBuffs.text = skillLevel.GetLocalizedBuffsForShip(isPremiumShip, skillConfig.ShipConfig);
			}
		} else {
			_currLevelBuffs.text = skillConfig.GetZeroLevelLocalizedDescription();
		}
		
		if (_currLevelDraggable != null)
		{
			_currLevelDraggable.ResetPosition();
		}
		
		// With no next level, the fully-upgraded description is shown instead.
		if (newSkillLevel != null) {
			if (skill.Category != TreeSkillCategory.PILOT)
			{
				_nextLevelBuffs.text = skillConfig.GetLevelLocalizedDescription(newSkillLevel.Level);
			}
			else
			{
				_nextLevelBuffs.text = newSkillLevel.GetLocalizedBuffsForShip(isPremiumShip, skillConfig.ShipConfig);
			}
		} else {
			_nextLevelBuffs.text = skillConfig.GetFullyUpgradedLocalizedDescription();
		}
		
		if (_nextLevelDraggable != null)
		{
			_nextLevelDraggable.ResetPosition();
		}
		
		if (!isMax) {
			_nextLevel.text = (skill.Level + 1).ToString();
			_requiredPoints.text = skill.nextLevelConfig.skillPoints.ToString();
			_nextLevelTitle.gameObject.SetActive(true);
			_footer.SetActive(true);
		} else {
			_nextLevel.text = string.Empty;
			_requiredPoints.text = string.Empty;
			_nextLevelTitle.gameObject.SetActive(false);
			_footer.SetActive(false);
		}
		
		// Skills without a ship config have no premium button and no zoom button.
		if (skillConfig.ShipConfig == null)
		{
			_buyPremiumButton.gameObject.SetActive(false);
			if (_zoomButton != null)
			{
				_zoomButton.SetActive(false);
			}
		}
		else
		{
			_buyPremiumButton.UpdateAccessibility(_skill);
			_buyPremiumButton.gameObject.SetActive(true);
			if (_zoomButton != null)
			{
				_zoomButton.SetActive(true);
			}
		}
		
		SkillInfo requiredSkillNotLearned = skill.NotLearnedRequiredSkillForNextLevel;
		SkillInfo requiredSkill = skill.RequiredSkillForNextLevel;
		if (_requiredSkill != null)
		{
			bool haveRequied = requiredSkill != null;
			string requirement = string.Empty;
			if (haveRequied)
			{
				// The text reads as title, then the localized level text from _levelKey, then the
				// required level.
				requirement = string.Format("{0}, {2}{1}", requiredSkill.GetLocalizedTitle(), requiredSkill.Level, 
					AstroLordsLocalization.getValue(_levelKey));
			}
			// The second argument is true when the next level has no unlearned required skill, and
			// the third is true when any requirement exists.
			_requiredSkill.UpdateRequirement(requirement, skill.NotLearnedRequiredSkillForNextLevel == null, requiredSkill != null);
		}
		
		
		foreach (GameObject obj in _hideOnNotOwnCap)
		{
			obj.SetActive(isAllowed);
		}
	}
	
	public void OnClosePressed (GameObject sender)
	{
		PopUpController.Instance.closePopup();
	}
	
	private void OnLearnPressed (GameObject sender)
	{
		_learnWaiting.ShowWaiting();
		// The lord's current copy of the skill is fetched again, and it replaces the shown one if
		// the level has changed since the popup opened, so the request is based on the present
		// level.
		int currLevel = _skill.lord.GetSkill(_skill.Category, _skill.Name).Level;
		if (currLevel != _skill.Level)
			_skill = _skill.lord.GetSkill(_skill.Category, _skill.Name);
		
		HangarUiController.LearnSkillClick(_skill, _skill.lord, onResponse);
	}
	
	/// <summary>
	/// The waiting indicator is hidden and the popup is closed for every response, whatever it
	/// contains.
	/// </summary>
	private void onResponse(CommandData responseData, CommandData requestData)
	{
			_learnWaiting.Hide();
			PopUpController.Instance.closePopup();
	}
	
	public void ShowZoomedShipPopup(GameObject sender)
	{
		// The zoomed ship view opens only when the DLC flag is off.
		if (!AppGlobalVariables.UseDLC)
			ZoomedShipPopup.Show(_skill, _skill.lord.Id, _skill.lord.type);
	}
	
	public static void Show (SkillInfo skill, LordInfo lord)
	{
		// The second popup parameter tells whether the lord already owns the premium ship at this
		// skill's tree index.
		ShowPopup2Parameters("Hangar/SkillInfoPopup", skill, lord.IsShipPremiumByInd(skill.GetConfig().SkillIndInTree));
	}
}
