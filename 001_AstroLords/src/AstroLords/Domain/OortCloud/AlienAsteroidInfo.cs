/*
 * Places an alien asteroid in a radar sector, taking its id as text, its name and its shown
 * location from its diplomacy base, which DiplomacyBase hands back unchanged.
 */
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// An alien asteroid in a radar sector.
	/// </summary>
	public class AlienAsteroidInfo : SectorEntity
	{
		public DiplomacyBaseInfo baseInfo;

		public AlienAsteroidInfo (DiplomacyBaseInfo baseInfo)
			: base(OortEntityType.ALIEN_ASTEROID, baseInfo.id.ToString (), baseInfo.name, baseInfo.ShownLocationInfo)
		{
			this.baseInfo = baseInfo;
		}

		public override DiplomacyBaseInfo DiplomacyBase {
			get {
				return baseInfo;
			}
		}
	}
}
