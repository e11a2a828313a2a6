/*
 * Wraps a diplomacy base as a sector object, copying its id, name and shown location into the base
 * fields.
 */
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// A player's asteroid in a radar sector.
	/// </summary>
	public class SectorWithBaseEntity : SectorEntity
	{
		public DiplomacyBaseInfo baseInfo;

		public SectorWithBaseEntity (OortEntityType type, DiplomacyBaseInfo baseInfo)
			: base(type, baseInfo.id.ToString (), baseInfo.name, baseInfo.ShownLocationInfo)
		{
			this.baseInfo = baseInfo;
		}

		/// <summary>
		/// Returning the base lets ShouldShowStarbaseInfo look at its starbase.
		/// </summary>
		public override DiplomacyBaseInfo DiplomacyBase {
			get {
				return baseInfo;
			}
		}
	}
}
