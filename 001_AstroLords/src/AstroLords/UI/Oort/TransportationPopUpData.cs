using System.Collections.Generic;
using AstroLords.Base;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// The data of the popup that carries resources between own bases: the bases with an
	/// enabled starbase.
	/// </summary>
	public class TransportationPopUpData
	{
		public readonly List<IReadonlyBaseModel> bases;

		public TransportationPopUpData (List<IReadonlyBaseModel> bases)
		{
			this.bases = bases;
		}
	}
}
