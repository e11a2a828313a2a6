/*
 * Turns the server's nebula record into the star-map look it is drawn with, and fixes that look
 * once in the constructor.
 */
using Astrolords.Datatypes;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// A nebula; "color" (BLUE, CYAN, GREEN or VIOLETE) gives its look.
	/// </summary>
	public class NebulaInfo : DynamicSectorEntity
	{
		private readonly StarMapEntity _starMapType;

		public NebulaInfo (CommandData data) : base(OortEntityType.NEBULA, data)
		{
			// Upper-casing makes the match ignore case, and a missing color reads as BLUE.
			string color = data.GetString ("color", "BLUE").ToUpperInvariant ();
			switch (color) {
			case "CYAN":
				_starMapType = StarMapEntity.CYAN_NEBULA;
				break;
			case "GREEN":
				_starMapType = StarMapEntity.GREEN_NEBULA;
				break;
			case "VIOLETE":
				_starMapType = StarMapEntity.VIOLETE_NEBULA;
				break;
			// BLUE and any unrecognised color both give the blue nebula.
			default:
				_starMapType = StarMapEntity.BLUE_NEBULA;
				break;
			}
		}

		public override StarMapEntity starMapType {
			get {
				return _starMapType;
			}
		}
	}
}
