/*
 * Parses battle-creation settings from server command data into static lookups for battles against
 * aliens and against lords. ConfigAutoJoinBattle builds one BattleWithEnemyConfig per enemy kind.
 * Each of these maps known battle-type keys to a BattleTypeConfig holding respawn mode, modes,
 * bets and timing. The static getters read those dictionaries, so they depend on a
 * ConfigAutoJoinBattle having been constructed first. ConfigBoss separately fills a level-keyed
 * dictionary of LevelBoss stats.
 */
using System;

using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;

using AstroLords.Domain;
using UnityEngine;
using CommandData = Astrolords.Datatypes.CommandData;

public class ConfigAutoJoinBattle : BaseDataConfigInfo 
{
	
	/// <summary>
	/// Static, so each construction replaces both configs for every caller.
	/// </summary>
	public static BattleWithEnemyConfig BattleWithAliens;
	public static BattleWithEnemyConfig BattleWithLords;
	public ConfigAutoJoinBattle(CommandData data) : base(data)
	{
		BattleWithAliens = new BattleWithEnemyConfig(data.GetCommandData("battlesWithAliens"));
		BattleWithLords = new BattleWithEnemyConfig(data.GetCommandData("battlesWithLords"));
	}

	/// <summary>
	/// Picks the dictionary by enemy kind; both fields are null until the constructor has run.
	/// </summary>
	public static Dictionary<BattleType, BattleTypeConfig> GetBattleCreationConfigs(bool vsAliens)
	{
		return vsAliens ? BattleWithAliens.BattleTypeConfigList : BattleWithLords.BattleTypeConfigList;
	}

	public static BattleTypeConfig GetBattleCreationConfig(bool vsAliens, BattleType type)
	{
		var configDictionary = GetBattleCreationConfigs(vsAliens);
		// The parser never creates a TrainingTutorial entry, so tutorial training is looked up
		// under Training; any absent type returns null.
		if (type == BattleType.TrainingTutorial)
		{
			type = BattleType.Training;
		}
		return configDictionary.ContainsKey(type) ? configDictionary[type] : null;
	}

	/// <summary>
	/// Returns the first key in the dictionary's enumeration order, or Unknown when the dictionary
	/// is empty.
	/// </summary>
	public static BattleType GetDefaultBattleType(bool vsAliens)
	{
		var configDictionary = GetBattleCreationConfigs(vsAliens);
		foreach (var type in configDictionary.Keys)
		{
			return type;
		}
		return BattleType.Unknown;
	}
}



/// <summary>
/// Maps server battle-type keys to BattleTypeConfig entries; only the seven keys checked below are
/// read and any other key is ignored.
/// </summary>
public class BattleWithEnemyConfig
{
	public Dictionary <BattleType, BattleTypeConfig> BattleTypeConfigList;
	public BattleWithEnemyConfig(CommandData data)
	{
		BattleTypeConfigList = new Dictionary<BattleType, BattleTypeConfig>();
		
		foreach (var key in data.GetKeys())
		{
			if (key == "TR")
			{
				var trconf = new BattleTypeConfig(data.GetCommandData("TR"), BattleType.Training);
				BattleTypeConfigList.Add(BattleType.Training, trconf);
			}
			if (key == "TDM")
			{
				var tdmconf = new BattleTypeConfig(data.GetCommandData("TDM"), BattleType.TeamDeathMatch);
				BattleTypeConfigList.Add(BattleType.TeamDeathMatch, tdmconf);
			}
			if (key == "DM")
			{
				var dmconf = new BattleTypeConfig(data.GetCommandData("DM"), BattleType.DeathMatch);
				BattleTypeConfigList.Add(BattleType.DeathMatch, dmconf);
			}
			if (key == "DUEL")
			{
				var duelconf = new BattleTypeConfig(data.GetCommandData("DUEL"), BattleType.Duel);
				BattleTypeConfigList.Add(BattleType.Duel, duelconf);
			}
			if (key == "QUEST")
			{
				var questconf = new BattleTypeConfig(data.GetCommandData("QUEST"), BattleType.Quest);
				BattleTypeConfigList.Add(BattleType.Quest, questconf);
			}
			if (key == "STDM")
			{
				var STDMconf = new BattleTypeConfig(data.GetCommandData("STDM"), BattleType.SmartTeamDeathMatch);
				BattleTypeConfigList.Add(BattleType.SmartTeamDeathMatch, STDMconf);
			}
			if (key == "UNKNOWN")
			{
				var Unknownconf = new BattleTypeConfig(data.GetCommandData("UNKNOWN"), BattleType.Unknown);
				BattleTypeConfigList.Add(BattleType.Unknown, Unknownconf);
			}
		}
	}
}
/// <summary>
/// Settings for one battle type. Missing optional fields fall back to: readLowBet true, no
/// damaged-minibot price, start time -1 and minimum team members 0; a missing mode stays null.
/// </summary>
public class BattleTypeConfig
{
	public RespawnableMode RespMode;
	public List<Bet> Bets;
	public bool IsExtraModeEnabled;
	bool ReadLowBet;
	public int TimeBeforeImmediatelyStart;
	public EntityContainer DamagedMinibotPrice;
	
	public int MinTeamMembersForReady { get; private set; }

	public Mode DefaultMode { get; private set; }
	public Mode ExtraMode { get; private set; }
	public BattleTypeConfig(CommandData data, BattleType type)
	{
		this.RespMode = AppUtils.ConvertServerRespawnableModeToClient(data.GetString("respawnableMode"));
		if (data.ContainsKey("readLowBet"))
		{
			ReadLowBet = data.GetBool("readLowBet");
		}
		else
		{
			ReadLowBet = true;
		}
		if (data.ContainsKey("damagedMinibotPrice"))
		{
			DamagedMinibotPrice = new EntityContainer(data.GetCommandData("damagedMinibotPrice"));
		}
		else
		{
			DamagedMinibotPrice = null;
		}
		if (data.ContainsKey("timeBeforeImmediatelyStart"))
		{
			TimeBeforeImmediatelyStart = data.GetInt("timeBeforeImmediatelyStart");
		}
		else
		{
			TimeBeforeImmediatelyStart = -1;
		}
		if (data.ContainsKey("minTeamMembersForReady"))
		{
			MinTeamMembersForReady = data.GetInt("minTeamMembersForReady");
		}
		else
		{
			MinTeamMembersForReady = 0;
		}
		
		// allowingModes must be present, while its DEFAULT and EXTRA entries are each optional.
		var allowingModes = data.GetCommandData("allowingModes");
		
		if (allowingModes.ContainsKey("DEFAULT"))
		{
			DefaultMode = new Mode(allowingModes.GetCommandData("DEFAULT"));
		}
		else
		{
			DefaultMode = null;
		}

		if (allowingModes.ContainsKey("EXTRA"))
		{
			ExtraMode = new Mode(allowingModes.GetCommandData("EXTRA"));
		}
		else
		{
			ExtraMode = null;
		}

		// Extra mode counts as enabled exactly when an EXTRA entry was parsed.
		IsExtraModeEnabled = ExtraMode != null;
		
		// Bet keys are amounts written as decimal strings and their values are minimum levels;
		// Int32.Parse throws on a non-numeric key.
		var bets = data.GetCommandData("bets");
		Bets = new List<Bet>();
		foreach (var key in bets.GetKeys())
		{
			var amount = Int32.Parse(key);
			var level = bets.GetInt(key);
			// With readLowBet false the amounts 300 and 700 are dropped; keys 300, 700 and 1000
			// then yield a single Bet for 1000.
			if (!ReadLowBet && (amount == 300 || amount == 700))
			{
				continue;
			}
			var bet = new Bet(amount, level);
			Bets.Add(bet);
		}
	}

	/// <summary>
	/// Returns null when the requested mode was absent from allowingModes.
	/// </summary>
	public Mode GetModeConfig(bool extra)
	{
		return extra ? ExtraMode : DefaultMode;
	}
	
	/// <summary>
	/// A missing minTeamMembersForStart becomes 0.
	/// </summary>
	public class Mode
	{
		public Mode(CommandData data)
		{
			if (data.ContainsKey("minTeamMembersForStart"))
			{
				MinTeamMembersForStart = data.GetInt("minTeamMembersForStart");
			}
			else
			{
				MinTeamMembersForStart = 0;
			}
		}

		public int MinTeamMembersForStart { get; private set; }
	}

	public struct Bet
	{
		public readonly int Amount;
		public readonly int MinLevel;
		public Bet(int amount, int minLevel)
		{
			Amount = amount;
			MinLevel = minLevel;
		}
	}

}


/// <summary>
/// Fills a static dictionary keyed by boss level. A later entry with the same level overwrites the
/// earlier one, and entries stay across constructions.
/// </summary>
public class ConfigBoss : BaseDataConfigInfo
{
	public static Dictionary<int, LevelBoss> BossDictionary = new Dictionary<int, LevelBoss>();
	
	public ConfigBoss(CommandData data) : base (data)
	{ 
		var list = data.GetArray("bossConfig");

		foreach (CommandData iter in list)
		{
			LevelBoss l = new LevelBoss(iter);
			BossDictionary[l.Level] = l;
		}
	}
}


/// <summary>
/// Boss stats for one level, filled by attribute-driven deserialization. WeaponType and TypeShip
/// are set by hand afterwards.
/// </summary>
public class LevelBoss
{
	[CommandDeserializable("level")]
	public int Level;
	[CommandDeserializable("accuracy")]
	public int Accuracy;
	[CommandDeserializable("healPointsMin")]
	public int HealPointsMin;
	[CommandDeserializable("healPointsMax")]
	public int HealPointsMax;
	[CommandDeserializable("energyRestoreSpeed")]
	public int EnergyRestoreSpeed;
	[CommandDeserializable("energyMax")]
	public int EnergyMax;
	[CommandDeserializable("fixed")]
	public bool Fixed;
	
	public EntityType WeaponType;
	public ShipType TypeShip;
	
	[CommandDeserializable("moveChance")]
	public float MoveChance;
	[CommandDeserializable("restoreChance")]
	public float RestoreChance;
	
	[CommandDeserializable("chanceTo")]
	public float ChanceTo;
	[CommandDeserializable("chanceFrom")]
	public float ChanceFrom;
	[CommandDeserializable("chanceRandom")]
	public float ChanceRandom;
	
	[CommandDeserializable("asteroidDanger")]
	public float AsteroidDanger;
	
	[CommandDeserializable("openedSlots")]
	public int OpenedSlots;
	
	public LevelBoss (CommandData data)
	{
		CommandDeserializer.Deserialize(this, data);
		
		// weaponType is optional and leaves WeaponType at its default. shipType is required and
		// must match a ShipType name, or Enum.Parse throws.
		if (data.ContainsKey("weaponType"))
		{
			this.WeaponType = Entity.NameToEntityType(data.GetString("weaponType"));
		}
		
		this.TypeShip = (ShipType)System.Enum.Parse(typeof(ShipType), data.GetString("shipType"));
	} 
}
