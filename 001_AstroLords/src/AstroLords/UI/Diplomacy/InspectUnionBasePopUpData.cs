/*
 * Carries the data for the ally base inspection popup: the inspected user and, optionally, that
 * user's union bases with one chosen as current.
 */
using System.Collections.Generic;
using AstroLords.Domain.Profile;

namespace AstroLords.UI.Diplomacy
{
	public class InspectUnionBasePopUpData
	{
		public readonly string userName;
		public List<ProfileUnionBaseInfo> unionBases;
		public ProfileUnionBaseInfo currentBase;
		
		/// <summary>
		/// With only a name, unionBases and currentBase stay null.
		/// </summary>
		public InspectUnionBasePopUpData(string userName)
		{
			this.userName = userName;
		}
		
		/// <summary>
		/// The list must hold at least one base, because the first one becomes the current
		/// selection.
		/// </summary>
		public InspectUnionBasePopUpData(string userName, List<ProfileUnionBaseInfo> unionBases)
		{
			this.userName = userName;
			this.unionBases = unionBases;
			currentBase = unionBases[0];
		}
	}
}
