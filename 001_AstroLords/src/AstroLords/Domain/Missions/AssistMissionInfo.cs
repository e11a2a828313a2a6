using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Own lords joining an ally's attack: the ally's mission is "assistMissionId", the lords are
	/// sent as ids in "lords" (or as lord data with "lordId") and looked up among the player's
	/// lords by MissionsModel.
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
			var ids = new List<int> ();
			foreach (object lord in data.GetArray ("lords", new ArrayList ())) {
				CommandData lordData = lord as CommandData;
				ids.Add (lordData != null ? lordData.GetInt ("lordId", -1) : System.Convert.ToInt32 (lord));
			}
			lordIds = ids.ToArray ();
			// MissionsModel puts the player's own lords in this list.
			if (!(getLords is List<ExtendedLordInfo>)) {
				var lords = new List<ExtendedLordInfo> ();
				if (getLords != null) {
					foreach (ExtendedLordInfo lord in getLords) {
						lords.Add (lord);
					}
				}
				getLords = lords;
			}
		}

		/// <summary>
		/// The lords are the player's own, known by their ids.
		/// </summary>
		protected override void ParseLords (CommandData data)
		{
		}
	}
}
