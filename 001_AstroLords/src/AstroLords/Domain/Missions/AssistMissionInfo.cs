using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Own lords joining an ally's attack: the ally's mission is "assistMissionId", the lords are
	/// sent as ids in "lords" and looked up among the player's lords by MissionsModel.
	/// </summary>
	public class AssistMissionInfo : RobberyMissionInfo
	{
		public string assistMissionId;
		public int[] lordIds = new int[0];

		public AssistMissionInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			assistMissionId = data.GetString ("assistMissionId", string.Empty);
		}

		protected override void ParseLords (CommandData data)
		{
			lordIds = ArrayUtils.convertArrayListTo<int> (data.GetArray ("lords", new ArrayList ()));
			if (getLords == null) {
				getLords = new List<ExtendedLordInfo> ();
			}
		}
	}
}
