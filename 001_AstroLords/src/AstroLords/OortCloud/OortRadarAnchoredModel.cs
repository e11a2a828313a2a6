using AstroLords.Domain.OortCloud;

namespace AstroLords.OortCloud
{
	/// <summary>
	/// An object known only as the content of a radar hex, its anchor.
	/// </summary>
	public abstract class OortRadarAnchoredModel : OortEntityModel
	{
		protected OortRadarAnchoredModel (OortEntityType type, RadarModel.Hex anchor) : base(type)
		{
			Anchor = anchor;
		}

		public RadarModel.Hex Anchor { get; private set; }

		public override bool Equals (object obj)
		{
			OortRadarAnchoredModel other = obj as OortRadarAnchoredModel;
			return other != null && other.GetType () == GetType () && other.Type == Type && other.Anchor.Id == Anchor.Id;
		}

		public override int GetHashCode ()
		{
			return Anchor.Id.GetHashCode () ^ (int)Type;
		}
	}
}
