/*
 * An object of the whole cloud that the server sends with the cloud's objects (OortGetObjects):
 * {"type" (OortEntityType), "id", "name", "location": {"lng", "lat"}, "radius"}; radius is the
 * size of its area in the units of the cloud radius (OortCloudConfig.oortCloudRadius).
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
	public abstract class DynamicSectorEntity : SectorEntity
	{
		public readonly float radius;

		protected DynamicSectorEntity (OortEntityType type, CommandData data)
			: base(type, data.GetString ("id", string.Empty), data.GetString ("name", string.Empty), new BaseLocationInfo (data.GetCommandDataOrNull ("location") ?? new CommandData ()))
		{
			radius = data.GetFloat ("radius", 0f);
		}

		public abstract StarMapEntity starMapType { get; }

		/// <summary>
		/// A nebula or a trade station from the server data; null for another type.
		/// </summary>
		public static DynamicSectorEntity Create (CommandData data)
		{
			OortEntityType type = EnumUtils.parse<OortEntityType> (data.GetInt ("type", (int)OortEntityType.UNKNOWN));
			switch (type) {
			case OortEntityType.NEBULA:
				return new NebulaInfo (data);
			case OortEntityType.TRADE_STATION:
				return new TradeStationInfo (data);
			default:
				return null;
			}
		}
	}
}
