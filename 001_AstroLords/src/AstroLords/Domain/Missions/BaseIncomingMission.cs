/*
 * Reads an incoming-mission notice from command data. The outer payload is kept whole in Data,
 * while the base id, mission id and ownership type come from its nested "data" object.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Missions
{
	public class BaseIncomingMission : ICommandAdapter
	{
		public int baseId;
		public string missionId;
		public CommandData Data;
		/// <summary>
		/// Stays INCOMING_ATTACK unless the payload carries an "ownership" object, because
		/// ApplyCommandData returns before touching it otherwise.
		/// </summary>
		public MissionAccessory accessory = MissionAccessory.INCOMING_ATTACK;
		
		public BaseIncomingMission ()
		{
		}
		
		public BaseIncomingMission (CommandData data)
		{
			ApplyCommandData (data);
		}
		
		public virtual void ApplyCommandData (CommandData data)
		{
			Data = data;
			data = data.GetCommandData ("data");
			// Missing keys give -1 for baseId and null for missionId instead of failing.
			baseId = data.ContainsKey("baseId") ? data.GetInt ("baseId") : -1;
			missionId = data.ContainsKey("missionId") ? data.GetString ("missionId") : null;
			
			var ownership = data.GetCommandDataOrNull ("ownership");
			if (ownership == null) {
				return;
			}
			accessory = EnumUtils.parse<MissionAccessory> (ownership.GetInt ("type"));
		}
		
	}
}
