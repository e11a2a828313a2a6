/*
 * Exploration mission event read from command data on top of the base-linked event fields. The
 * object type is always read; the counts and resource type are optional keys.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.Events
{
	public class ExplorationMissionEventInfo : EventWithBaseInfo
	{
		public readonly OortEntityType objectType;
		public readonly int explored;
		public readonly int obtained;
		public readonly EntityType resourceType;
		public ExplorationMissionEventInfo(CommandData data): base(data)
		{
			   objectType = EnumUtils.parse<OortEntityType>(data.GetInt("objectType"));
               // -1 marks a count whose key ("obtained" or "e") was missing, so it can be told
               // apart from a real zero; a missing resourceType keeps the enum default.
               obtained = -1;
			   explored = -1;
               if (data.ContainsKey("e")){
                    explored = data.GetInt("e");            
               }
               if (data.ContainsKey("obtained")){
						obtained = data.GetInt("obtained");
			   }
               if (data.ContainsKey("resourceType")){
						resourceType = EnumUtils.parse<EntityType>(data.GetInt("resourceType"));
               }
		}
	}
}
