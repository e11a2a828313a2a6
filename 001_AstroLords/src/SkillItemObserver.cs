/*
 * Shows one skill icon in the skill tree and opens the SkillInfoView popup for it when clicked.
 * Whenever the bound data changes, the icon, the background colour and the optional description
 * are refreshed, and the hangar's current lord is attached to the skill.
 */
using AstroLords.Domain;
using AstroLords.Services;
using UnityEngine;

public class SkillItemObserver : DataObserverBehaviour
{
	[SerializeField] private UISprite _skillIcon;
	[SerializeField] private BuyPremiumShipButton _buyPremiumButton;
	[SerializeField] private UISprite _skillBack;
	[SerializeField] private UISprite _hoverFrame;
	private SkillInfo _shownSkill;
	
	[SerializeField]
	private UILabel _description; // Description label for skill which is shown only in premium popup
	
	private Color _grayColor = new Color(0x50/255f, 0x50/255f, 0x50/255f);
	private Color _greenColor = new Color(0x00/255f, 0x82/255f, 0x00/255f);
	private Color _blueColor = new Color(0x00/255f, 0x78/255f, 0xff/255f);
	
	protected override void DataHasChanged (string key, object data)
	{
		// Any data that is not a SkillInfo becomes null, and then nothing is refreshed.
		_shownSkill = data as SkillInfo;
		base.DataHasChanged (key, data);
		if (_shownSkill == null)
			return;
		
		LordInfo currLord = HangarService.Instance.Model.currentLord;
		// The premium picture is used only for pilot skills whose ship the current lord owns as
		// premium.
		bool isPremium = _shownSkill.GetConfig().Category == TreeSkillCategory.PILOT ? currLord.IsShipPremiumByInd(_shownSkill.GetConfig().SkillIndInTree) : false;
		_skillIcon.spriteName = _shownSkill.GetLocalizedPicName(isPremium);
		
		_shownSkill.lord = currLord;
		// Closed skills show blue, skills still missing required skills for the next level show
		// gray, and the rest show green.
		if (_shownSkill.isClosed)
		{
			_skillBack.color = _blueColor;
		}
		else if (!_shownSkill.AllRequiredSkillsForNextLevelLearned)
		{
			_skillBack.color = _grayColor;
		}
		else
		{
			_skillBack.color = _greenColor;
		}
		
		if (_description != null)
		{
			// Pilot skills use the short description, and other skills use the full one.
			if (_shownSkill.Category == TreeSkillCategory.PILOT)
			{
				_description.text = _shownSkill.GetDescriptionShort;
			}
			else
			{
				_description.text = _shownSkill.GetDescription;
			}
		}
	}
	
	public void OnClick ()
	{
		if (_shownSkill == null)
			return;
		
		LordInfo lord = HangarService.Instance.Model.currentLord;
		// The lord is reassigned at click time so that the popup reflects the current lord, even
		// if it changed since the last data update.
		_shownSkill.lord = lord;
		SkillInfoView.Show(_shownSkill, lord);
	}
}
