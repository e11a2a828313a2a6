/*
 * Pulls only the mission id out of the nested "data" object of a command payload; a payload
 * without "missionId" leaves missionId null.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;
using UnityEngine;
namespace AstroLords.Domain.Missions
{
	public class BaseMissionInfo : ICommandAdapter
	{
		public string missionId;
		public BaseMissionInfo ()
		{
		}
		
		public BaseMissionInfo (CommandData data)
		{
			ApplyCommandData (data);
		}
		
		public void ApplyCommandData (CommandData data)
		{
			data = data.GetCommandData ("data");
			missionId = data.ContainsKey("missionId") ? data.GetString ("missionId") : null;
		}
		
	}
}
