/*
 * One player's row in the battle results table. InitItem reads the player's CommandData, fills the
 * name, avatar, team colour, kills, deaths, shots, minibots, trophies, experience and collected
 * resources, and adds each value to the parent RowInBattleWindowContainer's team totals. For the
 * current player's general with a known base, the collected resources also go to
 * BattleResultController. ParseShipName builds the display name from whichever keys are present.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using Battle;
using UnityEngine;

public class RowInBattleResultWindow : MonoBehaviour
{
	[SerializeField]
	private UITexture _avatarTexture;

	[SerializeField]
	private UISprite _avatarSprite;

	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private OpenProfileButton _openProfile;

	[SerializeField]
	private UILabel _numKilled;

	[SerializeField]
	private UILabel _numDied;

	[SerializeField]
	private UILabel _shootsCount;

	[SerializeField]
	private UILabel _minibotsLost;

	[SerializeField]
	private UILabel _minibotsDestroyed;

	[SerializeField]
	private UILabel _trophyCollected;

	[SerializeField]
	private UILabel _microchipsCollected;

	[SerializeField]
	private UILabel _creditsCollected;

	[SerializeField]
	private UILabel _crystalCollected;

	[SerializeField]
	private UILabel _experienceCollected;

	[SerializeField]
	private UILabel _anotherPrizeCollected;

	[SerializeField]
	private GameObject _highLight;

	[SerializeField]
	private UISprite _back;

	/// <summary>
	/// Kept so ShowUsedWeapons can read the shots per weapon type later.
	/// </summary>
	private CommandData _playerData;

	private Material _avatarMaterial;

	private void Awake()
	{
		// Every label starts at "0" until InitItem fills it.
		this._nameLabel.text = "0";
		this._numDied.text = "0";
		this._numKilled.text = "0";
		this._minibotsLost.text = "0";
		this._trophyCollected.text = "0";
		this._microchipsCollected.text = "0";
		this._creditsCollected.text = "0";
		this._crystalCollected.text = "0";
		this._experienceCollected.text = "0";
		this._shootsCount.text = "0";
		this._anotherPrizeCollected.text = "0";
		// The avatar gets its own material instance, which OnDestroy destroys.
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		this._avatarTexture.shader = shader;
		this._avatarMaterial = new Material(shader);
		this._avatarTexture.material = this._avatarMaterial;
		// Keeps the local x and y but sets z to 0.
		base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, 0f);
	}

	private void OnDestroy()
	{
		if (this._avatarMaterial != null)
		{
			Destroy(this._avatarMaterial);
			this._avatarMaterial = null;
		}
	}

	/// <summary>
	/// Cases are tried in a fixed order and the first match wins: a preset name; a general or
	/// starbase with user and lord names plus title; an alien general with both names; a ship name
	/// with no type (alien) or Boss type; a base with no user name; an alien general with neither
	/// name; a starbase with user and base name. E.g. user "abc", lord "Rex", level 5, a General
	/// type gives a colour-tagged "ABC" line, then "Rex (5)" and the title.
	/// </summary>
	public static string ParseShipName(CommandData data)
	{
		string userName = null;
		string preset = string.Empty;
		if (data.ContainsKey("preset"))
		{
			preset = data.GetString("preset");
		}
		if (data.ContainsKey("username"))
		{
			// The upper-cased username is passed with the preset to LocalizeShipNameIfNeeded.
			userName = ShipBase.LocalizeShipNameIfNeeded(data.GetString("username").ToUpper(), preset);
		}
		string lordName = null;
		if (data.ContainsKey("lordName"))
		{
			lordName = data.GetString("lordName");
		}
		string shipName = null;
		if (data.ContainsKey("shipName"))
		{
			shipName = data.GetString("shipName");
		}
		EntityType entityType = EntityType.None;
		string lordTitle = string.Empty;
		if (data.ContainsKey("lordType"))
		{
			entityType = Entity.NameToEntityType(data.GetString("lordType"));
			// Starbases take their localization key from BattleResultPlayerView.GetStarbaseName,
			// and other types use LORDS_<type>_TITLE.
			lordTitle = AstroLordsLocalization.getValue((!StarbaseModel.IsStarbase(entityType)) ? string.Format("LORDS_{0}_TITLE", entityType.ToString()) : BattleResultPlayerView.GetStarbaseName(entityType));
		}
		string baseName = null;
		if (data.ContainsKey("baseName"))
		{
			baseName = data.GetString("baseName");
		}
		bool isAlien = false;
		if (data.ContainsKey("alien"))
		{
			isAlien = data.GetBool("alien");
		}
		// Read without a ContainsKey check, unlike the other keys.
		int level = data.GetInt("level");
		string alienKey = "GAME_ALIEN";
		string bossKey = "GAME_BOSS";
		// A preset wins over every other case: its localized name is returned.
		if (!string.IsNullOrEmpty(preset))
		{
			return AstroLordsLocalization.getValue(preset);
		}
		if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(lordName) && (Entity.EntityTypeToCategory(entityType) == EntityCategory.General || StarbaseModel.IsStarbase(entityType)))
		{
			return string.Format("[{0}]{1}[-]\n{2} ({3}) {4}", new object[]
			{
				"CCCCCC",
				userName,
				lordName,
				level,
				lordTitle
			});
		}
		if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(lordName) && Entity.EntityTypeToCategory(entityType) == EntityCategory.AlienGeneral)
		{
			return string.Format("[{0}]{1}[-]\n{2} ({3}) {4}", new object[]
			{
				"CCCCCC",
				userName,
				lordName,
				level,
				AstroLordsLocalization.getValue(alienKey)
			});
		}
		if (!string.IsNullOrEmpty(shipName) && entityType == EntityType.None)
		{
			return string.Format("{0} ({1})", AstroLordsLocalization.getValue(alienKey), level);
		}
		if (!string.IsNullOrEmpty(shipName) && entityType == EntityType.Boss)
		{
			return string.Format("{0} ({1})", AstroLordsLocalization.getValue(bossKey), level);
		}
		// Base rows without a user name show the localized alien label instead when the alien flag
		// is set.
		if (string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(baseName))
		{
			if (isAlien)
			{
				userName = AstroLordsLocalization.getValue(alienKey);
			}
			return string.Format("[{0}]{1}[-]\n{2} ({3})", new object[]
			{
				"CCCCCC",
				userName,
				baseName,
				level
			});
		}
		if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(lordName) && Entity.EntityTypeToCategory(entityType) == EntityCategory.AlienGeneral)
		{
			return string.Format("{0} ({1})", AstroLordsLocalization.getValue(alienKey), level);
		}
		if (!string.IsNullOrEmpty(userName) && StarbaseModel.IsStarbase(entityType))
		{
			return string.Format("[{0}]{1}[-]\n{2} ({3}) {4}", new object[]
			{
				"CCCCCC",
				userName,
				baseName,
				level,
				lordTitle
			});
		}
		Debug.LogError("ship name cant be defined");
		return "name format not defined";
	}

	/// <summary>
	/// Upper-cased username when present, otherwise the raw shipName.
	/// </summary>
	public static string ParseUserName(CommandData data)
	{
		string result;
		if (data.ContainsKey("username"))
		{
			result = data.GetString("username").ToUpper();
		}
		else
		{
			result = data.GetString("shipName");
		}
		return result;
	}

	public void InitItem(CommandData data, RowInBattleWindowContainer parentContainer, EntityType anotherPrizeType)
	{
		this._playerData = data;
		// Overwritten below for rows without a username.
		string shipName = RowInBattleResultWindow.ParseShipName(data);
		string playerName;
		if (data.ContainsKey("username"))
		{
			playerName = data.GetString("username").ToUpper();
			PlayerShortInfoManager.GetAvatar(playerName, this._avatarTexture, null);
		}
		else
		{
			shipName = data.GetString("shipName");
			playerName = shipName;
			// Ship names containing "StarBase" are labelled with the localized alien name, which
			// also feeds the highlight check.
			if (shipName.Contains("StarBase"))
			{
				playerName = AstroLordsLocalization.getValue("GAME_ALIEN");
			}
			PlayerShortInfoManager.GetAvatar("1", this._avatarTexture, null);
		}
		if (this._highLight != null)
		{
			// Highlighted only when the resolved player name equals the current player's name.
			NGUITools.SetActive(this._highLight, playerName == PlayerModel.CurrPlayer.Name);
		}
		// Team "blue" gets a fixed colour and any other team yellow, both at 0.3 alpha.
		if (data.GetString("teamName") == "blue")
		{
			this._back.color = new Color(0f, 0.54901963f, 1f);
		}
		else
		{
			this._back.color = Color.yellow;
		}
		this._back.alpha = 0.3f;
		bool isWin = data.GetBool("isWin");
		// The preset value picks a bot avatar sprite when one is configured.
		this.UpdateQuestBattleAvatar(data.GetString("preset", string.Empty));
		EntityContainer entityContainer = new EntityContainer(data.GetCommandData("resources"));
		// The extra prize column is hidden when the prize type is Unknown.
		this._anotherPrizeCollected.transform.parent.gameObject.SetActive(anotherPrizeType != EntityType.Unknown);
		this._microchipsCollected.text = entityContainer.GetQuantityInEntityType(EntityType.Microchip).ToString();
		this._crystalCollected.text = entityContainer.GetQuantityInEntityType(EntityType.Minerals).ToString();
		this._creditsCollected.text = entityContainer.GetQuantityInEntityType(EntityType.Credits).ToString();
		this._anotherPrizeCollected.text = entityContainer.GetQuantityInEntityType(anotherPrizeType).ToString();
		this._nameLabel.text = RowInBattleResultWindow.ParseShipName(data);
		if (data.ContainsKey("username"))
		{
			this._openProfile.SetUsername(data.GetString("username").ToUpper());
		}
		else
		{
			this._openProfile.SetUsername("1");
		}
		this._numDied.text = data.GetInt("died").ToString();
		this._numKilled.text = data.GetInt("frags").ToString();
		this._minibotsLost.text = data.GetInt("minibots").ToString();
		this._minibotsDestroyed.text = data.GetInt("damage").ToString();
		this._trophyCollected.text = data.GetInt("trophies").ToString();
		this._experienceCollected.text = data.GetInt("exp").ToString();
		// Only for winners whose expFactor is 10: the label becomes the experience divided by
		// DefaultFactor plus an X suffix, e.g. exp 300 with DefaultFactor 3 shows "100 X3".
		if (data.ContainsKey("expFactor") && isWin)
		{
			int expFactor = data.GetInt("expFactor");
			if (expFactor == 10)
			{
				this._experienceCollected.text = Mathf.RoundToInt((float)(int.Parse(this._experienceCollected.text) / ConfigLordExperience.DefaultFactor) + 0.01f).ToString() + string.Format(" X{0}", ConfigLordExperience.DefaultFactor);
			}
		}
		this._shootsCount.text = data.GetInt("shootsQuantity").ToString();
		// Team totals add up across rows and reach the labels only when SetLables runs.
		if (parentContainer != null)
		{
			parentContainer.MicrochipsCollected += entityContainer.GetQuantityInEntityType(EntityType.Microchip);
			parentContainer.CrystalCollected += entityContainer.GetQuantityInEntityType(EntityType.Minerals);
			parentContainer.CreditsCollected += entityContainer.GetQuantityInEntityType(EntityType.Credits);
			parentContainer.AnotherPrizeCollected += entityContainer.GetQuantityInEntityType(anotherPrizeType);
			parentContainer.TotalDied += data.GetInt("died");
			parentContainer.TotalKilled += data.GetInt("frags");
			parentContainer.MinibotsLost += data.GetInt("minibots");
			parentContainer.MinibotsDestroyed += data.GetInt("damage");
			parentContainer.TropheCollected += data.GetInt("trophies");
			parentContainer.ExperienceCollected += data.GetInt("exp");
			parentContainer.TotalShootCount += data.GetInt("shootsQuantity");
		}
		// lordId defaults to -1 when the key is absent.
		long lordId = data.GetLong("lordId", -1L);
		LordInfo generalById = PlayerModel.CurrPlayer.GetGeneralById(lordId, false);
		// A base id of -1 means no base, so those resources are not passed on.
		if (playerName == PlayerModel.CurrPlayer.Name && generalById != null && generalById.position.BaseId != -1L)
		{
			BattleResultController.Instance.UpdateResources(entityContainer, generalById.position.BaseId);
		}
	}

	/// <summary>
	/// Shows the configured bot avatar sprite instead of the texture when this key has one;
	/// otherwise shows the texture avatar.
	/// </summary>
	private void UpdateQuestBattleAvatar(string playerName)
	{
		BotPresetVisualization botPresetVisualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(playerName);
		if (botPresetVisualization != null && !string.IsNullOrEmpty(botPresetVisualization.AvatarSpriteName))
		{
			this._avatarTexture.gameObject.SetActive(false);
			this._avatarSprite.gameObject.SetActive(true);
			this._avatarSprite.spriteName = botPresetVisualization.AvatarSpriteName;
		}
		else
		{
			this._avatarSprite.gameObject.SetActive(false);
			this._avatarTexture.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the weapon usage popup only when the row data has shots by type.
	/// </summary>
	public void ShowUsedWeapons()
	{
		if (this._playerData.ContainsKey("shootsByType"))
		{
			UsedWeaponsPopup.Show(new WeaponContainer(this._playerData), true);
		}
	}
}
