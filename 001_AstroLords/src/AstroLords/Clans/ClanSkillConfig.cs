/*
 * Builds a read-only description of one clan skill from server config data: its name and an
 * ordered list of levels. Each level has a price, the buffs it grants and the skills it requires.
 * Levels are read from keys counting up from "1", and the list index of a level is its number
 * minus one.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Clans {
	public class ClanSkillConfig {
		public readonly string Name;
		public readonly ReadonlyList<LevelConfig> Levels;

		public ClanSkillConfig(string name, CommandData data) {
			Name = name;
			List<LevelConfig> levels = new List<LevelConfig>();
			var skillLevels = data.GetCommandData("clanSkillLevels");
			// Stops at the first missing key, so keys "1", "2" and "4" give only levels 1 and 2;
			// with no "1" key the list is empty.
			for(var i = 1; skillLevels.ContainsKey(i.ToString()); i++) {
				var level = new LevelConfig(i, skillLevels.GetCommandData(i.ToString()));
				levels.Add(level);
			}
			Levels = new ReadonlyList<LevelConfig>(levels);
		}

		public class SkillRequirement {
			public readonly string Name;
			public readonly int Level;

			public SkillRequirement(CommandData data) {
				Name = data.GetString("name");
				Level = data.GetInt("level");
			}
		}

		public class LevelConfig {
			public readonly int Level;
			public readonly EntityContainer Price;
			public readonly ReadonlyList<SkillRequirement> Requirements;
			public ReadonlyList<BuffConfig> Buffs;

			public LevelConfig(int level, CommandData data) {
				Level = level;
				Price = new EntityContainer(data.GetCommandData("price"), false, false);
	
				List<BuffConfig> buffs = new List<BuffConfig>();
				// "buffs" may be absent; the null default then leaves an empty buff list.
				var buffTypes = data.GetArray("buffs", null);
				if(buffTypes != null) {
					foreach(CommandData type in buffTypes) {
						buffs.Add(new BuffConfig(type));
					}
				}
				Buffs = new ReadonlyList<BuffConfig>(buffs);

				List<SkillRequirement> requirements = new List<SkillRequirement>();
				// The key check makes requirements optional, so a level without them gets an empty
				// list rather than a failed lookup.
				if (data.ContainsKey("requirements")) {
					var rawRequirements = data.GetArray("requirements");
					foreach (CommandData type in rawRequirements) {
						SkillRequirement requirement = new SkillRequirement(type);
						requirements.Add(requirement);
					}
				}
				Requirements = new ReadonlyList<SkillRequirement>(requirements);    
			}
		}
	}
}
