/*
 * Parses lord level progression from server data into static lookups. ConfigLord reads levels
 * stored under consecutive numeric keys starting at "1" into LevelDictionary. Each LevelConfig
 * builds its RequirementsForLevel from the previous level's total experience, so levels must be
 * added in ascending order. ScienceRequirements.Satisfied checks a list of required sciences
 * against ScienceService.
 */
using System;

using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;

using AstroLords.Domain;
using CommandData = Astrolords.Datatypes.CommandData;

public class ConfigLord : BaseDataConfigInfo
{
    public static Dictionary<int, LevelConfig> LevelDictionary = new Dictionary<int, LevelConfig>();
    public static ConfigLord Instance { get; private set; }
    public static EntityContainer FirePrice { get; private set; }

	public static int MaxLevel {get; private set;}

    public static ChangeNamePriceConfig ChangeNameConfig;
    public static int NameMaxLength;
        
    public ConfigLord(CommandData data) : base(data)
    {
			
		// Instance points to the latest construction. LevelDictionary is not cleared, so levels
		// from an earlier config stay until they are overwritten.
		Instance = this;

        NameMaxLength = data.GetInt("nameMaxLength");

        ChangeNameConfig = new ChangeNamePriceConfig(data);

		CommandData dataLevels = data.GetCommandData("levelsConfig");
		int level = 1;
		// Stops at the first missing number: keys 1, 2, 3 and 5 load levels 1 to 3, and MaxLevel
		// becomes 3. With no keys at all MaxLevel is 0.
		for (; dataLevels.ContainsKey(Convert.ToString(level)); level++)
		{
			CommandData dataLevel = dataLevels.GetCommandData(Convert.ToString(level));
			LevelConfig l = new LevelConfig(dataLevel, level);
			LevelDictionary[l.Level] = l;
		}

		MaxLevel = level - 1;
        // When firePrice is absent, FirePrice keeps whatever value it had before.
        if (data.ContainsKey("firePrice")) {
            FirePrice = new EntityContainer(data.GetCommandData("firePrice"));
        }
    }
}

public class LevelConfig
{
    [CommandDeserializable("skillPoints")]
    public int SkillPoints;
    [CommandDeserializable("consumeMicrochipsPerHour")]
    public int ConsumeMicrochipsPerHour;
    public int Level;
    public RequirementsForLevel Requirements;

    public LevelConfig(CommandData data, int level) 
	{
        CommandDeserializer.Deserialize(this, data);
		Level = level;
		int expForPrevLevel = 0;
		// Level 1 starts from 0 experience. Higher levels need level - 1 to be in LevelDictionary
		// already, which the ascending loop in ConfigLord provides.
		if (level > 1)
		{
			expForPrevLevel = ConfigLord.LevelDictionary[level - 1].Requirements.TotalExperience;		
		}
		Requirements = new RequirementsForLevel(data.GetCommandData("requirements"), expForPrevLevel);
    } 
}


public class RequirementsForLevel
{
    [CommandDeserializable("experience")]
    public int TotalExperience;
    public List<ScienceRequirements> ScienceRequirementsList;
	public EntityContainer PriceRequirement;
	public readonly int AdditionalExperience;

	public RequirementsForLevel(CommandData data, int expForPrevLevel)
	{
		ScienceRequirementsList = new List<ScienceRequirements>();
		CommandDeserializer.Deserialize(this, data);
		
		if (data.ContainsKey("scienceRequirements"))
		{
			var sciencies = data.GetArray("scienceRequirements");
			foreach (CommandData requirementData in sciencies)
			{
				var sciReq = new ScienceRequirements(requirementData);
				ScienceRequirementsList.Add(sciReq);
			}	
		}
		
		if (data.ContainsKey("price"))
		{
			PriceRequirement = new EntityContainer(data.GetCommandData("price"));	
		}
		// Experience needed within this level: a total of 500 with 300 for the previous level
		// gives 200.
		AdditionalExperience = TotalExperience - expForPrevLevel;
	}
}
	
public class ScienceRequirements
{
	public TreeScienceType category;
    [CommandDeserializable("name")]
    public string name;
    [CommandDeserializable("level")]
    public int level;

    public ScienceRequirements(CommandData data) 
	{
        CommandDeserializer.Deserialize(this, data);
        category = (TreeScienceType)System.Enum.Parse(typeof(TreeScienceType), data.GetString("category"));
    }

    /// <summary>
    /// True only if every requirement is studied at its level; an empty list returns true.
    /// </summary>
    public static bool Satisfied(List<ScienceRequirements> requirements)
    {
		foreach (var requirement in requirements)
		{
			if (!AstroLords.Services.ScienceService.IsScienceStudied(requirement.name, requirement.level))
			{
				return false;
			}
		}
		return true;
    }
}
