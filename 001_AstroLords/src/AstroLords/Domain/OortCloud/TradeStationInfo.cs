using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI.Oort;
using Assets.Scripts.Clean.Configuration;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// A trade station; its market is known by the station's "baseId".
	/// </summary>
	public class TradeStationInfo : DynamicSectorEntity
	{
		public readonly long baseId;

		public TradeStationInfo (CommandData data) : base(OortEntityType.TRADE_STATION, data)
		{
			baseId = data.GetLong ("baseId", -1);
		}

		public override StarMapEntity starMapType {
			get {
				return StarMapEntity.TRADE_STATION;
			}
		}

		/// <summary>
		/// The station as a base of the trade station "player" named after it.
		/// </summary>
		public DiplomacyBaseInfo ToBaseInfo ()
		{
			DiplomacyRelationInfo relation = new DiplomacyRelationInfo (name);
			relation.userName = name.ToUpper ();
			relation.name = name;
			relation.relationship = DiplomacyRelationship.TRADE_STATION;
			DiplomacyBaseInfo baseInfo = new DiplomacyBaseInfo (baseId, id, relation, location, BasesConfig.BaseType.NONE);
			baseInfo.name = name;
			relation.ApplyBase (baseInfo);
			return baseInfo;
		}
	}
}
