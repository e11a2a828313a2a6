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

	private CommandData _playerData;

	private Material _avatarMaterial;

	private void Awake()
	{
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
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		this._avatarTexture.shader = shader;
		this._avatarMaterial = new Material(shader);
		this._avatarTexture.material = this._avatarMaterial;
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

	public static string ParseShipName(CommandData data)
	{
		string text = null;
		string text2 = string.Empty;
		if (data.ContainsKey("preset"))
		{
			text2 = data.GetString("preset");
		}
		if (data.ContainsKey("username"))
		{
			text = ShipBase.LocalizeShipNameIfNeeded(data.GetString("username").ToUpper(), text2);
		}
		string text3 = null;
		if (data.ContainsKey("lordName"))
		{
			text3 = data.GetString("lordName");
		}
		string text4 = null;
		if (data.ContainsKey("shipName"))
		{
			text4 = data.GetString("shipName");
		}
		EntityType entityType = EntityType.None;
		string text5 = string.Empty;
		if (data.ContainsKey("lordType"))
		{
			entityType = Entity.NameToEntityType(data.GetString("lordType"));
			text5 = AstroLordsLocalization.getValue((!StarbaseModel.IsStarbase(entityType)) ? string.Format("LORDS_{0}_TITLE", entityType.ToString()) : BattleResultPlayerView.GetStarbaseName(entityType));
		}
		string text6 = null;
		if (data.ContainsKey("baseName"))
		{
			text6 = data.GetString("baseName");
		}
		bool flag = false;
		if (data.ContainsKey("alien"))
		{
			flag = data.GetBool("alien");
		}
		int @int = data.GetInt("level");
		string key = "GAME_ALIEN";
		string key2 = "GAME_BOSS";
		if (!string.IsNullOrEmpty(text2))
		{
			return AstroLordsLocalization.getValue(text2);
		}
		if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text3) && (Entity.EntityTypeToCategory(entityType) == EntityCategory.General || StarbaseModel.IsStarbase(entityType)))
		{
			return string.Format("[{0}]{1}[-]\n{2} ({3}) {4}", new object[]
			{
				"CCCCCC",
				text,
				text3,
				@int,
				text5
			});
		}
		if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text3) && Entity.EntityTypeToCategory(entityType) == EntityCategory.AlienGeneral)
		{
			return string.Format("[{0}]{1}[-]\n{2} ({3}) {4}", new object[]
			{
				"CCCCCC",
				text,
				text3,
				@int,
				AstroLordsLocalization.getValue(key)
			});
		}
		if (!string.IsNullOrEmpty(text4) && entityType == EntityType.None)
		{
			return string.Format("{0} ({1})", AstroLordsLocalization.getValue(key), @int);
		}
		if (!string.IsNullOrEmpty(text4) && entityType == EntityType.Boss)
		{
			return string.Format("{0} ({1})", AstroLordsLocalization.getValue(key2), @int);
		}
		if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text6))
		{
			if (flag)
			{
				text = AstroLordsLocalization.getValue(key);
			}
			return string.Format("[{0}]{1}[-]\n{2} ({3})", new object[]
			{
				"CCCCCC",
				text,
				text6,
				@int
			});
		}
		if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(text3) && Entity.EntityTypeToCategory(entityType) == EntityCategory.AlienGeneral)
		{
			return string.Format("{0} ({1})", AstroLordsLocalization.getValue(key), @int);
		}
		if (!string.IsNullOrEmpty(text) && StarbaseModel.IsStarbase(entityType))
		{
			return string.Format("[{0}]{1}[-]\n{2} ({3}) {4}", new object[]
			{
				"CCCCCC",
				text,
				text6,
				@int,
				text5
			});
		}
		Debug.LogError("ship name cant be defined");
		return "name format not defined";
	}

	public static string ParseUserName(CommandData data)
	{
		string result;
		if (data.ContainsKey("username"))
		{
			result = data.GetString("username").ToUpper();
		}
		else
		{
			string text = data.GetString("shipName");
			result = text;
		}
		return result;
	}

	public void InitItem(CommandData data, RowInBattleWindowContainer parentContainer, EntityType anotherPrizeType)
	{
		this._playerData = data;
		string text = RowInBattleResultWindow.ParseShipName(data);
		string text2;
		if (data.ContainsKey("username"))
		{
			text2 = data.GetString("username").ToUpper();
			PlayerShortInfoManager.GetAvatar(text2, this._avatarTexture, null);
		}
		else
		{
			text = data.GetString("shipName");
			text2 = text;
			if (text.Contains("StarBase"))
			{
				text2 = AstroLordsLocalization.getValue("GAME_ALIEN");
			}
			PlayerShortInfoManager.GetAvatar("1", this._avatarTexture, null);
		}
		if (this._highLight != null)
		{
			NGUITools.SetActive(this._highLight, text2 == PlayerModel.CurrPlayer.Name);
		}
		if (data.GetString("teamName") == "blue")
		{
			this._back.color = new Color(0f, 0.54901963f, 1f);
		}
		else
		{
			this._back.color = Color.yellow;
		}
		this._back.alpha = 0.3f;
		bool @bool = data.GetBool("isWin");
		this.UpdateQuestBattleAvatar(data.GetString("preset", string.Empty));
		EntityContainer entityContainer = new EntityContainer(data.GetCommandData("resources"));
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
		if (data.ContainsKey("expFactor") && @bool)
		{
			int @int = data.GetInt("expFactor");
			if (@int == 10)
			{
				this._experienceCollected.text = Mathf.RoundToInt((float)(int.Parse(this._experienceCollected.text) / ConfigLordExperience.DefaultFactor) + 0.01f).ToString() + string.Format(" X{0}", ConfigLordExperience.DefaultFactor);
			}
		}
		this._shootsCount.text = data.GetInt("shootsQuantity").ToString();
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
		long @long = data.GetLong("lordId", -1L);
		LordInfo generalById = PlayerModel.CurrPlayer.GetGeneralById(@long, false);
		if (text2 == PlayerModel.CurrPlayer.Name && generalById != null && generalById.position.BaseId != -1L)
		{
			BattleResultController.Instance.UpdateResources(entityContainer, generalById.position.BaseId);
		}
	}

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

	public void ShowUsedWeapons()
	{
		if (this._playerData.ContainsKey("shootsByType"))
		{
			UsedWeaponsPopup.Show(new WeaponContainer(this._playerData), true);
		}
	}
}
