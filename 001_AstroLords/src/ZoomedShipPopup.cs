/*
 * A popup that shows the common and premium ship for a pilot skill side by side on tabs, each as a
 * rendered 3D model with its battle stats. Show opens the prefab and calls Init. Init works out
 * both ship types from the skill name, loads both models and builds a fresh ShipModel for each to
 * supply the stats. It then opens the tab that matches the lord's ownership and decides whether to
 * show the buy-premium button. While the popup is enabled, it listens for hangar responses so the
 * buy button disappears once the premium ship is owned.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class ZoomedShipPopup : MonoBehaviour
{
	[SerializeField] private RenderedObjectTexture _shipTexture;
	[SerializeField] private UITab _commonTabButton;
	[SerializeField] private UITab _premiumTabButton;
	[SerializeField] private BuyPremiumShipButton _buyPremiumShipButton;
	private Transform _commonShip;
	private Transform _premiumShip;
	private ShipModel _shipModel;
	private ShipModel _premiumShipModel;
	private SkillInfo _skill;
	
	[SerializeField]
	private ShipBattleStatsView _battleStats;
	
	public static void Show(SkillInfo skill, long lordId, EntityType lordType)
	{
		GameObject popup = PopUpController.Instance.showPopUp("Hangar/ZoomedShipPopup");
		popup.GetComponent<ZoomedShipPopup>().Init(skill, lordId, lordType);
	}
	
	private void Init(SkillInfo skill, long lordId, EntityType lordType)
	{
		ShipType commonShipType = SkillNameToShipType(skill.Name, false);
		ShipType premiumShipType = SkillNameToShipType(skill.Name, true);
		_skill = skill;
		
		_commonShip = GetShipModel(commonShipType).transform;
		_premiumShip = GetShipModel(premiumShipType).transform;
		// Both stat models are built with level 0 and empty weapon lists for the shown base and
		// player.
		_shipModel = new ShipModel(commonShipType, BaseView2.ShownBaseId, lordId, BaseView2.ShownPlayer.Id, lordType, 0, new List<ShipWeaponInfo>(), new List<ShipWeaponInfo>());
		_premiumShipModel = new ShipModel(premiumShipType, BaseView2.ShownBaseId, lordId, BaseView2.ShownPlayer.Id, lordType, 0, new List<ShipWeaponInfo>(), new List<ShipWeaponInfo>());
		
		// The common tab is opened first, before the lord lookup, and the tab is then chosen again
		// from ownership.
		OnCommonTabPressed(null);
		
		LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId);
		// If the lord cannot be found, the skill is treated as having no premium ship.
		bool isPremium = lord != null ? lord.IsShipPremiumByInd(skill.GetConfig().SkillIndInTree) : false;
		
		if (isPremium)
			OnPremiumTabPressed(null);
		else
			OnCommonTabPressed(null);
		
		SetDescription(isPremium);
		
		// The buy button appears only when the premium ship is not owned and the lord has learned
		// this pilot skill to at least level 1.
		if (!isPremium && lord != null && lord.GetSkill(TreeSkillCategory.PILOT, skill.Name).Level > 0)
		{
			_buyPremiumShipButton.gameObject.SetActive(true);
			_buyPremiumShipButton.UpdateAccessibility(skill);
		}
		else
		{
			_buyPremiumShipButton.gameObject.SetActive(false);
		}
		
		// The handler is removed in OnDisable, so each Init has to be paired with a disable.
		HangarService.OnGetHangarResponseHandler += HandleBuyPremiumButtonVisibility;
	}
	
	private ShipType SkillNameToShipType(string skillName, bool isPremium)
	{
		// Only the last character of the skill name is parsed, so the name must end in a single
		// digit; a name ending in "3" gives (ShipType)3, or (ShipType)103 for the premium ship.
		int typeInd = int.Parse(skillName[skillName.Length-1].ToString());
		if (isPremium)
		{
			return (ShipType)(typeInd + 100);
		}
		return (ShipType)typeInd;
	}
	
	private void SetDescription (bool isPremium)
	{
		var currentShipInfo = isPremium ? _premiumShipModel : _shipModel;
		
		_battleStats.Show(currentShipInfo);
	}
	
	private GameObject GetShipModel(ShipType ship)
	{
		// Prefab paths sit under "Ships/Hangar/" and are loaded from the "ShipsHangar" DLC bundle;
		// an unlisted type logs an error and returns null.
		string value = "Ships/Hangar/";
		switch (ship)
		{
		case ShipType.ATLANTIS:
			value += "ATLANTIS"; // ATLANTIS
			break;
		case ShipType.PREMIUM_ATLANTIS:
			value += "ATLANTIS_PREM"; // ATLANTIS_PREM
			break;
		case ShipType.BATTLESHIP:
			value += "BATTLESHIP"; // BATTLESHIP
			break;
		case ShipType.PREMIUM_BATTLESHIP:
			value += "BATTLESHIP_PREM"; // BATTLESHIP_PREM
			break;
		case ShipType.CRUISER:
			value += "CRUISER"; // CRUISER
			break;
		case ShipType.PREMIUM_CRUISER:
			value += "CRUISER_PREM"; // CRUISER_PREM
			break;
		case ShipType.DESTROYER:
			value += "DESTROYER"; // DESTROYER
			break;
		case ShipType.PREMIUM_DESTROYER:
			value += "DESTROYER_PREM"; // DESTROYER_PREM
			break;
		case ShipType.FRIGATE:
			value += "FRIGATE"; // FRIGATE
			break;
		case ShipType.PREMIUM_FRIGATE:
			value += "FRIGATE_PREM"; // FRIGATE_PREM
			break;
		case ShipType.SCOUT:
			value += "SCOUT"; // SCOUT
			break;
		case ShipType.PREMIUM_SCOUT:
			value += "SCOUT_PREM"; // SCOUT_PREM
			break;
		case ShipType.TITAN:
			value += "TITAN"; // TITAN
			break;
		case ShipType.PREMIUM_TITAN:
			value += "TITAN_PREM"; // TITAN_PREM
			break;
		default:
			Debug.LogError("Could not find ship prefab of type "+ ship);
			return null;
		}
		
		return DLC.Load(value, "ShipsHangar") as GameObject;
	}
	
	public void OnClosePressed (GameObject sender)
	{
		_shipTexture.Hide();
		PopUpController.Instance.closePopup();
	}
	
	public void OnCommonTabPressed (GameObject sender)
	{
		_commonTabButton.SyncOnClick();
		// The rendered texture is hidden before the other ship is shown, so only one model is
		// drawn.
		_shipTexture.Hide();
		_shipTexture.Show(_commonShip);
		SetDescription(false);
	}
	
	public void OnPremiumTabPressed (GameObject sender)
	{
		_premiumTabButton.SyncOnClick();
		_shipTexture.Hide();
		_shipTexture.Show(_premiumShip);
		SetDescription(true);
	}
	
	public void HandleBuyPremiumButtonVisibility()
	{
		// This handler only hides the button once the current lord owns the premium ship; it never
		// shows it again.
		bool isPremium = HangarService.Instance.Model.currentLord.IsShipPremiumByInd(_skill.GetConfig().SkillIndInTree);
		if (isPremium)
		{
			_buyPremiumShipButton.gameObject.SetActive(false);
		}
	}
	
	private void OnDisable()
	{
		HangarService.OnGetHangarResponseHandler -= HandleBuyPremiumButtonVisibility;
	}
}
