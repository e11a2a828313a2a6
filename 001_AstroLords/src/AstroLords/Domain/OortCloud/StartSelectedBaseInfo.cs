using AstroLords.Domain.Base;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// What the Oort screen shows first when it opens for a finished exploration: the base the
	/// pilots left from and the explored sector.
	/// </summary>
	public class StartSelectedBaseInfo
	{
		public BaseInfo baseInfo;
		public bool isNeedToSelectSector;
		public long sectorId = -1;
		public OortEntityType sectorType = OortEntityType.UNKNOWN;
		public bool isNeedToZoom;

		public StartSelectedBaseInfo ()
		{
		}

		public StartSelectedBaseInfo (BaseInfo baseInfo, bool isNeedToSelectSector, long sectorId, OortEntityType sectorType, bool isNeedToZoom)
		{
			this.baseInfo = baseInfo;
			this.isNeedToSelectSector = isNeedToSelectSector;
			this.sectorId = sectorId;
			this.sectorType = sectorType;
			this.isNeedToZoom = isNeedToZoom;
		}
	}
}
