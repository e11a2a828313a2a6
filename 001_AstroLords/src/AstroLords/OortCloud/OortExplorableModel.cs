using AstroLords.Domain.OortCloud;

namespace AstroLords.OortCloud
{
	/// <summary>
	/// Something not yet explored in a radar hex, where pilots can be sent.
	/// </summary>
	public class OortExplorableModel : OortRadarAnchoredModel
	{
		public OortExplorableModel (RadarModel.Hex anchor) : base(OortEntityType.UNDEFINED_OBJECT, anchor)
		{
		}
	}
}
