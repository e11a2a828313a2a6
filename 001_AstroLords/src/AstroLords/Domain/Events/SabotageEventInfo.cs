/*
 * Sabotage event carrying the sabotage type, the target base name and a whole-number percentage.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using UnityEngine;

namespace AstroLords.Domain.Events
{
	public sealed class SabotageEventInfo: BaseEventInfo {
		
		public readonly SabotageType sabotageType;
		public readonly string baseName;
		public readonly int percentage;
		
		public SabotageEventInfo(CommandData commandData): base(commandData){
			sabotageType = (SabotageType)commandData.GetInt("sabotageType");
			baseName = commandData.GetString("baseName");
			// The fraction becomes a rounded whole percent, e.g. 0.347 gives 34.7, stored as 35.
			percentage = Mathf.RoundToInt(commandData.GetFloat("percentage")*100);
		}
	}
}
