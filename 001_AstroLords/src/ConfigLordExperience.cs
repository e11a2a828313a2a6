/*
 * Loads lord experience settings from server data: timed experience multipliers, the default
 * factor for first arena battles, and training cost and experience rules. ExperienceTimeContainer
 * looks up its factor in the parent data's experiences section by its server type name.
 * ConvertServerStyleToClient maps those names to ExperienceType values. TrainingConfig turns its
 * base, level multiplier and factor into the experience earned for a number of training intervals.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;


public class ConfigLordExperience : BaseDataConfigInfo
{
	/// <summary>
	/// Entries are appended on every construction and never cleared.
	/// </summary>
	public static List<ExperienceTimeContainer> ExpTimeContainerList = new List<ExperienceTimeContainer>();
	public static TrainingConfig Training;
	public static int DefaultFactor;
	
	public ConfigLordExperience(CommandData data) : base(data)
	{
		var expTimeList = data.GetArray("timedExperiences");
		foreach (CommandData iter in expTimeList)
		{
			var expCont = new ExperienceTimeContainer(iter, data);
			ExpTimeContainerList.Add(expCont);
		}
		// Requires experiences.ARENA_FIRST_BATTLE_DEFAULT.factor to be present in the data.
		DefaultFactor = data.GetCommandData("experiences").GetCommandData("ARENA_FIRST_BATTLE_DEFAULT").GetInt("factor");
		Training = new TrainingConfig(data);
	}

	public static ExperienceType ConvertServerStyleToClient(string type)
	{
		if (type == "ARENA_WON_SURVIVED")
		{
			return ExperienceType.ArenaWonSurvived;
		}
		if (type == "ARENA_WON_NOT_SURVIVED")
		{
			return ExperienceType.ArenaWonNotSurvived;
		}
		if (type == "ARENA_DEFEATED")
		{
			return ExperienceType.ArenaDefeated;
		}
		if (type == "ARENA_KILL")
		{
			return ExperienceType.ArenaKill;
		}
		if (type == "ARENA_DAMAGED")
		{
			return ExperienceType.ArenaDamage;
		}
		if (type == "ARENA_BOSS_LEVEL1_WON_DAMAGED")
		{
			return ExperienceType.ArenaBossLevel1WonDamaged;
		}
		if (type == "ARENA_BOSS_LEVEL2_WON_DAMAGED")
		{
			return ExperienceType.ArenaBossLevel2WonDamaged;
		}
		if (type == "ARENA_BOSS_LEVEL3_WON_DAMAGED")
		{
			return ExperienceType.ArenaBossLevel3WonDamaged;
		}

		if (type == "ARENA_FIRST_BATTLE_DEFAULT")
		{
			return ExperienceType.ArenaFirstBattleDefault;
		}
		if (type == "ARENA_FIRST_BATTLE_1")
		{
			return ExperienceType.ArenaFirstBattle1;
		}
		if (type == "ARENA_FIRST_BATTLE_2")
		{
			return ExperienceType.ArenaFirstBattle2;
		}
		if (type == "ARENA_FIRST_BATTLE_3")
		{
			return ExperienceType.ArenaFirstBattle3;
		}

		if (type == "MISSION_ATTACKER_WON_AND_SURVIVED")
		{
			return ExperienceType.MissiontAtakedWonAndSurvived;
		}
		if (type == "MISSION_ATTACKER_WON_AND_NOT_SURVIVED")
		{
			return ExperienceType.MissiontAtakedWonAndNotSurvived;
		}
		if (type == "MISSION_ATTACKER_DEFEATED_AND_SURVIVED")
		{
			return ExperienceType.MissiontAtakedDefeatedAndSurvived;
		}
		if (type == "MISSION_DEFENDER_WON_AND_SURVIVED")
		{
			return ExperienceType.MissiontDefenderWonAndSurvived;
		}
		if (type == "MISSION_DEFENDER_WON_AND_NOT_SURVIVED")
		{
			return ExperienceType.MissiontDefenderWonAndNotSurvived;
		}
		if (type == "MISSION_DEFENDER_DEFEATED_AND_SURVIVED")
		{
			return ExperienceType.MissiontDefenderDefeatedAndSurvived;
		}
		if (type == "MISSION_ENEMY_EXTERMINATION")
		{
			return ExperienceType.MissionEnemyExtermination;
		}

		// Any name not matched above, including TRAINING, maps to Training.
		return ExperienceType.Training;
	}
}

/// <summary>
/// One timed window with its experience type and factor.
/// </summary>
public class ExperienceTimeContainer
{
	public long StartTime;
	public long EndTime;
	public ExperienceType ExpType;
	public int Factor;
	
	public ExperienceTimeContainer(CommandData data, CommandData parentData)
	{
		StartTime = data.GetLong("startTime");
		EndTime = data.GetLong("endTime");
		var type = data.GetString("type");
		ExpType = ConfigLordExperience.ConvertServerStyleToClient(type);
		// The factor is looked up under the raw server type string, so every timed type needs a
		// matching entry in the experiences section.
		Factor = parentData.GetCommandData("experiences").GetCommandData(type).GetInt("factor");
	}
}

public class TrainingConfig
{
	public readonly long interval;
	public readonly int PricePerInterval;
	public readonly float CancelPaybackFactor;
	public readonly int IntervalsMaxCount;
	public readonly float XPAdditionBase;
	public readonly float XPAdditionLevelMultiplier;
	public readonly float XPAdditionMultiplier;   

    public TrainingConfig(CommandData data) 
	{
		CommandData dataTrainig = data.GetCommandData("training");
        // interval is read with GetInt and widened to long.
        interval = dataTrainig.GetInt("interval");
        var priceCommand = new EntityContainer(dataTrainig.GetCommandData("pricePerInterval"));
        // Only the Deuterium part of the interval price is kept.
        PricePerInterval = priceCommand.Deuterium;
        // Without cancelPaybackFactor the payback factor stays 0.
        if (dataTrainig.ContainsKey("cancelPaybackFactor"))
		{
			CancelPaybackFactor = dataTrainig.GetFloat("cancelPaybackFactor");	
		}
		IntervalsMaxCount = dataTrainig.GetInt("intervalsMaxCount");

	    CommandData xpAdditionData = data.GetCommandData("experiences").GetCommandData("TRAINING");
		XPAdditionBase = xpAdditionData.GetFloat("base");
	    XPAdditionLevelMultiplier = xpAdditionData.GetFloat("multiplier");
		XPAdditionMultiplier = xpAdditionData.GetFloat("factor");
    }

	/// <summary>
	/// Experience is factor × (base + level × multiplier) × intervals, rounded. For example, factor
	/// 1.5, base 10, multiplier 2, level 5 and 3 intervals give 1.5 × 20 × 3 = 90.
	/// </summary>
	public int GetTrainingExp(int generalLevel, int intervalsCount)
	{
		return (int) Math.Round(XPAdditionMultiplier*(XPAdditionBase + generalLevel*XPAdditionLevelMultiplier)*intervalsCount);
	}
}	
