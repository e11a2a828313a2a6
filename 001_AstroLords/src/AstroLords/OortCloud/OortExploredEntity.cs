using AstroLords.Domain.OortCloud;

namespace AstroLords.OortCloud
{
	/// <summary>
	/// What pilots found in a radar hex.
	/// </summary>
	public class OortExploredEntity : OortRadarAnchoredModel
	{
		public OortExploredEntity (OortEntityType type, RadarModel.Hex anchor) : base(type, anchor)
		{
		}
	}
}
