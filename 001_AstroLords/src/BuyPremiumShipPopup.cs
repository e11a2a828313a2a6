/*
 * Fills a premium-ship purchase popup from a SkillInfo. It shows the ship icon, the premium buffs,
 * the deuterium price, and either a buy button or a required-skill notice. Which one appears
 * depends on how the lord's best piloting skill compares with this skill in the skill tree.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Domain;
using AstroLords.Services;
using UnityEngine;

public class BuyPremiumShipPopup : BaseDataTypeObserverBehaviour<SkillInfo>
{
	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _requiredDeuterium;
	[SerializeField] private UILabel _currLevelBuffs;
	[SerializeField] private UIDraggablePanel _descriptionDraggable;
	[SerializeField] private GameObject _requiredSkillParent;
	[SerializeField] private UILabel _requiredSkillLabel;
	[SerializeField] private GameObject _buyButtonParent;
	private SkillInfo _shownSkill;
	
	protected override void DataHasChanged (string key, SkillInfo data)
	{
		if (data == null)
			return;
		
		transform.localScale = Vector3.one;
		_shownSkill = data;
		_icon.spriteName = AtlasManager.PilotSkillToPremiumShipSprite(_shownSkill.Name);
		_icon.MakePixelPerfect();
		// The icon is set to pixel-perfect size first and then clamped into a 330 by 200 area.
		NGUIUtils.ClampSpriteScaleRelatively(_icon, 330, 200);
		SkillConfigInfo skillConfig = data.GetConfig();
		SkillLevelConfigInfo skillLevel = data.currLevelConfig;
		if (skillLevel != null) {
			// Only premium buffs are passed, so the label shows nothing but the premium-coloured
			// block.
			ShowBuffs(_currLevelBuffs, null, skillLevel.GetBuffsForShip(true, skillConfig.ShipConfig));
		} else {
			ShowBuffs(_currLevelBuffs, null, null);
		}
		
		_requiredDeuterium.text = skillConfig.ShipConfig.PremiumShipPrice.Deuterium.ToString();
		LordInfo lord = data.lord;
		int requiredSkillIndexInTree = lord.BestPilotingSkill.SkillIndInTree;
		int curSkillIndexInTree = skillConfig.SkillIndInTree;
		// If the best piloting skill is later in the tree, both the button and the notice are
		// hidden; if it is earlier, a notice names this skill at level 1; only on an exact match
		// can the ship be bought.
		if (requiredSkillIndexInTree > curSkillIndexInTree)
		{
			_buyButtonParent.SetActive(false);
			_requiredSkillParent.SetActive(false);
		}
		else if (requiredSkillIndexInTree < curSkillIndexInTree)
		{
			_buyButtonParent.SetActive(false);
			// Arguments are placed as title, then the localized level text, then 1, giving "title,
			// <level text>1".
			_requiredSkillLabel.text = string.Format("{0}, {2}{1}", 
				skillConfig.GetLocalizedTitle(), 1, 
				AstroLordsLocalization.getValue("HANGAR_SKILLS_LEVEL"));
			_requiredSkillParent.SetActive(true);
		}
		else
		{
			_buyButtonParent.SetActive(true);
			_requiredSkillParent.SetActive(false);
		}
		
		if (_descriptionDraggable != null)
		{
			_descriptionDraggable.ResetPosition();
		}
	}
	
	private void ShowBuffs(UILabel label, List<BuffInfo> buffs, List<BuffInfo> premiumBuffs)
	{
		if (label == null)
			return;
		
		string text = string.Empty;
		
		if (buffs != null) {
			foreach (BuffInfo buff in buffs) { 
				text += buff.GetLocalizedBuffView();
			}
		}
		
		if (premiumBuffs != null) {
			// Premium buffs are wrapped in NGUI colour markup, and "[-]" ends the colour.
			text += "[F800FF]";
			foreach (BuffInfo premiumBuff in premiumBuffs) { 
				text += premiumBuff.GetLocalizedBuffView();
			}
			text += "[-]";
		}
		
		label.text = text;
	}
	
	public void OnClosePressed (GameObject sender)
	{
		PopUpController.Instance.closePopup();
	}
	
	private void OnBuyPressed(GameObject sender)
	{
		// The skill popup is closed too before the purchase request is sent for the shown skill's
		// lord.
		PopUpController.Instance.closePopup();
		SkillInfoView.Close();
		HangarUiController.BuyPremiumShip(_shownSkill.lord);
	}
}
