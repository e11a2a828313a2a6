/*
 * Science event wrapping one item read from the nested "scienceItem" object; the item adds a level
 * and a category, cast from an integer to TreeScienceType, to the base item fields.
 */
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.Events
{
	public sealed class ScienceEventInfo: BaseEventInfo {
		
		public ScienceEventItemInfo scienceItem;
		
		public ScienceEventInfo(Astrolords.Datatypes.CommandData commandData): base (commandData){
			scienceItem = new ScienceEventItemInfo(commandData.GetCommandData("scienceItem"));
		}
	}
	
	public sealed class ScienceEventItemInfo: BaseEventItemInfo {
		
		public readonly int level;
		public readonly TreeScienceType category;

		/// <summary>
		/// Leaves level at 0 and category at the enum default.
		/// </summary>
		public ScienceEventItemInfo(){
		}
		
		public ScienceEventItemInfo(Astrolords.Datatypes.CommandData scienceItemData): base(scienceItemData){
			level = scienceItemData.GetInt("level");
			
			category = (TreeScienceType)scienceItemData.GetInt("category");
		}
	}
}
