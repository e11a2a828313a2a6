/*
 * Fills a post-battle reward popup from a CommandData record and then animates the lord's
 * experience gain. Init reads the win flag, picks a ship or starbase picture, rebuilds the
 * resource reward grid, counts non-basic shots, and passes the XP numbers to InitXPAdding. The
 * animation state is kept in static fields, so InitXPAdding must run before UpdateXPAdding, which
 * Update calls every frame. Every caller of these static methods shares that one state.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using Astrolords.Datatypes;

public class BattleRewardInfoPopup : MonoBehaviour
{
	/// <summary>
	/// Static animation state shared by InitXPAdding, UpdateXPAdding and every popup instance.
	/// </summary>
	private static int _shownLevel;
	private static IndissolubleNumber _shownXP;
	private static bool _XPAddinginProgress;
	private static long _startXP;
	private const float AddXPSpeed = 0.5f;

	private GameObject _detailsContent;

	[SerializeField]
	private GameObject _countableRewardPrefab;
	[SerializeField]
	private GameObject _countablesGrid;
	[SerializeField]
	private GameObject _emptyRewardTip;

	[SerializeField]
	private GameObject _victoryContent;
	[SerializeField]
	private GameObject _defeatContent;

	[SerializeField]
	private UISprite _shipIcon;
	[SerializeField]
	private UISprite _generalIcon;
	[SerializeField]
	private UILabel _generalName;
	[SerializeField]
	private UILabel _generalLevel;
	[SerializeField]
	private UILabel _gainedExp;
	[SerializeField]
	private UISlider _prevExpBar;
	[SerializeField]
	private UISlider _gainedExpBar;

	[SerializeField]
	private UILabel _shootsCountLabel;
	[SerializeField]
	private UILabel _minibotsLostLabel;
	[SerializeField]
	private UIButtonMessage _detailsButton;
	[SerializeField]
	private UIButtonMessage _closeButton;
	
	[SerializeField]
	private UILabel _rewardTip;
	
	[SerializeField]
	private PlayAgainButtonView _playAgain;

	private string _noTrofiesTip = "EMPTY_BATTLE_REWARD_TIP";
	private string _missionBattleTip = "MISSION_BATTLE_REWARD_TIP";

	public void Init(CommandData playerData, bool isMissionBattle, bool isReplay)
	{
		// With no player data the popup keeps whatever it showed before.
		if (playerData == null)
		{
			return;
		}

		_rewardTip.text = AstroLordsLocalization.getValue(isMissionBattle ? _missionBattleTip : _noTrofiesTip);

		var isWin = playerData.GetBool("isWin");
		_defeatContent.SetActive(!isWin);
		_victoryContent.SetActive(isWin);

		AstroLords.Domain.ShipType shipType = AstroLords.Domain.ShipType.NONE;

		long lordId = playerData.GetInt("lordId");
		// A lordId of -1 means the battle was fought by a base, so a starbase picture is shown. If
		// the base name is unknown, the level 1 starbase picture is used.
		if (lordId != -1)
		{
			shipType = AstroLords.Player.PlayerModel.CurrPlayer.GetGeneralById(lordId).ship.shipType;
			AtlasManager.SetBigImageForShip(shipType, _shipIcon);
		}
		else
		{
			var baseName = playerData.ContainsKey("baseName") ? playerData.GetString("baseName") : string.Empty;
			long baseId = AstroLords.Player.PlayerModel.CurrPlayer.GetBaseIdByName(baseName);
			if (baseId == -1)
			{
				_shipIcon.spriteName = AtlasManager.GetBuildingPictureName(EntityType.Starbase, 1);
			}
			else
			{
				AstroLords.Base.Buildings.IReadonlyStarbaseModel starbase = AstroLords.Player.PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase;
				_shipIcon.spriteName = AtlasManager.GetBuildingPictureName(starbase.BuildingType, starbase.Level);
			}
		}

		_shipIcon.MakePixelPerfect();

		EntityType lordType = Entity.NameToEntityType(playerData.GetString("lordType"));
		_generalIcon.spriteName = AtlasManager.GetLordIcon(lordType);

		_generalName.text = playerData.GetStringOrEmpty("lordName");

		_gainedExp.text = ((int) playerData.GetFloat("exp")) + " EXP";
		// The label is hidden here, and InitXPAdding later shows it again and overwrites its text
		// with "0".
		_gainedExp.gameObject.SetActive(false);

		float currentXP = playerData.ContainsKey("currentExp") ? playerData.GetFloat("currentExp") : 0;
		float gainedXP = playerData.GetFloat("exp");

		// The starting XP is rebuilt by subtracting the gain from the current total. For example,
		// currentExp 1500 and exp 300 give a start of 1200 and a gain of 300.
		InitXPAdding((long) (currentXP - gainedXP), (long) gainedXP, _generalLevel, _prevExpBar, _gainedExpBar, _gainedExp);

		// Previous reward items are removed so that calling Init again does not stack a second set
		// in the grid.
		foreach (Transform child in _countablesGrid.transform)
		{
			child.gameObject.SetActive(true);
			GameObject.Destroy(child.gameObject);
		}

		var resourceModel = new AstroLords.Domain.EntityContainer(playerData.GetCommandData("resources"));

		_emptyRewardTip.SetActive(resourceModel.Quantities.Count == 0);

		foreach (EntityType eT in resourceModel.Quantities.Keys)
		{
			GameObject go = NGUITools.AddChild(_countablesGrid, _countableRewardPrefab, false);
			go.SetActive(true);
			var pi = go.GetComponent<AstroLords.Quests.RewardItemView>();
			pi.ShowEnumerableReward(eT, resourceModel.GetQuantityInEntityType(eT));
		}

		_countablesGrid.GetComponent<UIGrid>().repositionNow = true;

		var weapons = new WeaponContainer(playerData);
		int payloadUsed = 0;
		// Only shells outside the Basic sector count, and each adds its used ammo amount to the
		// shot total.
		foreach (var pair in weapons.UsedAmmo)
		{
			if (Battle.Weapons.ShellConfig.GetShellSector(pair.Key) != AstroLords.Domain.WeaponSector.Basic)
			{
				payloadUsed += pair.Value;
			}
		}
		
		_shootsCountLabel.text = payloadUsed.ToString();
		_minibotsLostLabel.text = playerData.GetInt("minibots").ToString();

		_detailsButton.target = transform.parent.gameObject;
		_closeButton.target = transform.parent.gameObject;

		if (_playAgain != null)
		{
			_playAgain.gameObject.SetActive(!isReplay);
		}
	}

	public static void InitXPAdding(long startXP, long gainedXP, UILabel capLevel, UISlider prevExpBar,
		UISlider currExpBar, UILabel gainedExp)
	{
		_shownLevel = 1;

		_startXP = startXP;

		// The gain is capped so that start plus gain never passes the max level's total
		// experience. For example, a cap of 10000 with start 9800 and gain 500 leaves a gain of
		// 200.
		gainedXP = (long) Mathf.Min(gainedXP, (ConfigLord.LevelDictionary[ConfigLord.MaxLevel].Requirements.TotalExperience - startXP));

		// The loop walks up from level 1 until the next level's threshold exceeds startXP, and it
		// stops at MaxLevel so that MaxLevel + 1 is never looked up.
		while (ConfigLord.LevelDictionary[_shownLevel + 1].Requirements.TotalExperience <= startXP)
		{
			++_shownLevel;
			if (_shownLevel >= ConfigLord.MaxLevel)
			{
				break;
			}
		}

		_shownXP = new IndissolubleNumber(AddXPSpeed, startXP, gainedXP / 2f);
		_shownXP.SetTargetValue(startXP + gainedXP, false);

		// When the gain is zero or negative, no animation runs.
		_XPAddinginProgress = gainedXP > 0;

		capLevel.text = _shownLevel.ToString();
		prevExpBar.sliderValue = GetSliderValue(_shownLevel, startXP);
		currExpBar.sliderValue = GetSliderValue(_shownLevel, _shownXP.IntValue);

		gainedExp.gameObject.SetActive(true);
		gainedExp.text = "0";
	}

	/// <summary>
	/// Each frame it advances the shown XP and raises the level for every threshold crossed. After
	/// a level-up the previous-XP bar is reset to 0, because the earlier XP belonged to the lower
	/// level. The animation is only marked finished when a gainedExp label is passed.
	/// </summary>
	public static void UpdateXPAdding(UISlider prevExpBar, UISlider currExpBar, UILabel gainedExp, UILabel generalLevel)
	{
		if (!_XPAddinginProgress)
		{
			return;
		}

		_shownXP.Update();

		if (ConfigLord.LevelDictionary.ContainsKey(_shownLevel + 1))
		{
			while (ConfigLord.LevelDictionary[_shownLevel + 1].Requirements.TotalExperience <= _shownXP.IntValue)
			{
				++_shownLevel;

				generalLevel.text = _shownLevel.ToString();
				prevExpBar.sliderValue = 0;

				if (!ConfigLord.LevelDictionary.ContainsKey(_shownLevel + 1))
				{
					break;
				}
			}
		}

		if (currExpBar != null)
		{
			currExpBar.sliderValue = GetSliderValue(_shownLevel, _shownXP.IntValue);
		}

		if (gainedExp != null)
		{
			gainedExp.text = (_shownXP.IntValue - _startXP) + " EXP";

			if (_shownXP.IntValue == _shownXP.IntTargetValue)
			{
				_XPAddinginProgress = false;

				iTween.PunchScale(gainedExp.gameObject, new Vector3(40, 30, 0), 1);
			}
		}
	}
		
	/// <summary>
	/// Returns the fraction of the way through the current level. With thresholds of 1000 and 2000
	/// and XP of 1500, it returns 0.5. At MaxLevel the upper bound is int.MaxValue, so the bar
	/// stays near empty.
	/// </summary>
	private static float GetSliderValue(int level, long XP)
	{
		int curLevelAmount = ConfigLord.LevelDictionary[level].Requirements.TotalExperience;
		int nextLevelAmount = level < ConfigLord.MaxLevel? ConfigLord.LevelDictionary[level + 1].Requirements.TotalExperience : int.MaxValue;

		return (float)(XP - curLevelAmount) / (nextLevelAmount - curLevelAmount);
	}

	void Update()
	{
		UpdateXPAdding(_prevExpBar, _gainedExpBar, _gainedExp, _generalLevel);
	}
}
