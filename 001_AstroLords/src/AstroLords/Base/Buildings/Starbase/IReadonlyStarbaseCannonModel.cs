/*
 * Read-only starbase equipment. A shared base carries repair state, timings, repair requirements
 * and localized texts. Cannons extend it with weapon type, quantity and sector, and radars extend
 * it with a radius.
 */
using AstroLords.Domain;

namespace AstroLords.Base.Buildings.Starbase
{
	public interface IReadonlyStarbaseEquipmentModel
	{
		int index
		{
			get;
		}

		bool broken
		{
			get;
		}

		bool repairing
		{
			get;
		}

		long repairingStartDate
		{
			get;
		}

		long repairingEndDate
		{
			get;
		}

		string SpriteName
		{
			get;
		}

		string GetLocalizeSpriteName
		{
			get;
		}

		AstroLords.Domain.Hangar.Starbase.EquipmentRepairRequirementInfo repairRequirementInfo
		{
			get;
		}

		string GetLocalizeDescription
		{
			get;
		}

		string GetLocalizeName
		{
			get;
		}

		/// <summary>
		/// Exposed beside repairingEndDate, and both are long values.
		/// </summary>
		long GetEndRepairingTime
		{
			get;
		}

		long GetStartRepairingTime
		{
			get;
		}

		int accessibleLevel
		{
			get;
		}

		long GetRepairDuration();

		string Ico
		{
			get;
		}
	}

	public interface IReadonlyStarbaseCannonModel : IReadonlyStarbaseEquipmentModel
	{
		EntityType weaponType
		{
			get;
		}

		int quantity
		{
			get;
		}

		int sector
		{
			get;
		}
	}

	public interface IReadonlyStarbaseRadarModel : IReadonlyStarbaseEquipmentModel
	{
		/// <summary>
		/// This is a float, while IReadonlyStarbaseModel.RadarRadius is an int.
		/// </summary>
		float radarRadius
		{
			get;
		}
	}
}
