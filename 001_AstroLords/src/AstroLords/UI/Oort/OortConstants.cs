using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	public static class OortConstants
	{
		/// <summary>
		/// Width and row height of a hex of the radar panel (pointy-topped: rows are 0.866 of the
		/// width apart).
		/// </summary>
		public static readonly Vector2 kHexSize = new Vector2 (40f, 40f * 0.866f);

		/// <summary>
		/// The filter of each button of the relationships list, by the button's name: the name of
		/// the filter flag.
		/// </summary>
		public static readonly Dictionary<string, FilterOortBasesFlags> kRelationshipFilterButtons = CreateRelationshipFilterButtons ();

		private static Dictionary<string, FilterOortBasesFlags> CreateRelationshipFilterButtons ()
		{
			var buttons = new Dictionary<string, FilterOortBasesFlags> ();
			foreach (FilterOortBasesFlags flag in Enum.GetValues (typeof(FilterOortBasesFlags))) {
				buttons [flag.ToString ()] = flag;
			}
			return buttons;
		}
	}
}
