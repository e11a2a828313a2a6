/*
 * Activates a science that is looked up by name when the command is built. It sends the science's
 * name, category and current level, and reports the deuterium involved as changed resources.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public sealed class ActivateScienceCommand : TimeoutCommand, IChangedResourcesCommand
	{

		public readonly ScienceInfo science;

		public ActivateScienceCommand(string name) : base((int)ServerCommand.ScienceActivate)
		{
			this.science = ScienceService.GetScience(name);
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			CommandData science = new CommandData();
			science.SetString("name", this.science.name);
			science.SetInt("category", ((int)this.science.type));
			science.SetInt("level", this.science.level);
			data.SetCommandData("scienceItem", science);
		}

        public List<ResourceInfo>  getChangedResources
		{ 
			get
			{
				// An activated science uses its current level config; otherwise the config shown
				// for the current level is used. That config's deuterium becomes the
				// changed-resource list.
				ScienceLevelConfigInfo levelConfig = science.isActivated ? science.currentLevelConfig : science.showedCurrentLevelConfig;
				return AppUtils.getResourceBy(EntityType.Deuterium, levelConfig.deuterium);
			} 
		}
	}
}
