/*
 * Read-only views of base buildings, each of them extending IObservable. IReadonlyBuildingModel
 * carries identity, Positions as a HexCoo array, level, the current process and its conveyor,
 * consumption and level configs. The producing, starbase and switchable interfaces extend it with
 * conveyors, with starbase equipment and cards, or with pause state. IReadonlyStarbaseModel
 * reaches its IReadonlyStarbaseSwitch through Switch, and reaches cannon and radar models from the
 * Starbase namespace.
 */
using System.Collections.Generic;
using Assets.Scripts.Datatypes;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Observers;
using AstroLords.OortCloud;
using Astrolords.Datatypes;
using BaseLogic;
using LitJson;

namespace AstroLords.Base.Buildings
{
	/// <summary>
	/// The producing, starbase and switchable interfaces below all inherit this contract.
	/// </summary>
	public interface IReadonlyBuildingModel : IObservable
	{
		long BaseId
		{
			get;
		}

		long Id
		{
			get;
		}

		long PlayerId
		{
			get;
		}

		EntityType BuildingType
		{
			get;
		}

		EntityType BuildingBranchRootType
		{
			get;
		}

		HexCoo[] Positions
		{
			get;
		}

		int Level
		{
			get;
		}

		ProcessType CurrentProcessType
		{
			get;
		}

		/// <summary>
		/// Typed as IReadonlyConveyorModel, whose ParentBuilding and BuildingId refer back to a
		/// building.
		/// </summary>
		IReadonlyConveyorModel CurrProcessConveyor
		{
			get;
		}

		int EnergyConsumption
		{
			get;
		}

		int WorkerConsumption
		{
			get;
		}

		BuildingConfig Configuration
		{
			get;
		}

		BuildingLevelConfig CurrLevelConfig
		{
			get;
		}

		BuildingLevelConfig NextLevelConfig
		{
			get;
		}

		/// <summary>
		/// Takes the process as an argument, whereas CurrLevelConfig and NextLevelConfig are fixed
		/// properties.
		/// </summary>
		ProductConfig GetModificationProcessConfig(ProcessType process);

		void Move(HexCoo[] positions);

		IEnumerable<EntityCategory> StoredCategories
		{
			get;
		}

		bool IsSalvaged
		{
			get;
		}
	}

	public interface IReadonlyProducingBuildingModel : IReadonlyBuildingModel, IObservable
	{
		IEnumerable<IReadonlyConveyorModel> Conveyors
		{
			get;
		}

		int AssignedConveyorsCount
		{
			get;
		}

		int ConveyorsCount
		{
			get;
		}

		/// <summary>
		/// Two conveyor lookup overloads: one by long id, one by EntityType.
		/// </summary>
		IReadonlyConveyorModel GetProducingConveyor(long id);

		IReadonlyConveyorModel GetProducingConveyor(EntityType type);
	}

	public interface IReadonlyStarbaseModel : IReadonlyBuildingModel, IObservable
	{
		IReadonlyCardsHolder CardsHolder
		{
			get;
		}

		IReadonlyStarbaseSwitch Switch
		{
			get;
		}

		IEnumerable<IReadonlyStarbaseCannonModel> Cannons
		{
			get;
		}

		/// <summary>
		/// Cannons and Radars each have an Existing variant and matching counts, plus getters by
		/// index.
		/// </summary>
		IEnumerable<IReadonlyStarbaseCannonModel> ExistingCannons
		{
			get;
		}

		IEnumerable<IReadonlyStarbaseRadarModel> Radars
		{
			get;
		}

		IEnumerable<IReadonlyStarbaseRadarModel> ExistingRadars
		{
			get;
		}

		IReadonlyStarbaseCannonModel GetCannonByIndex(int ind);

		IReadonlyStarbaseRadarModel GetRadarByIndex(int ind);

		int OfficersCapacity
		{
			get;
		}

		int ImprovesCapacity
		{
			get;
		}

		int ArtefactsCapacity
		{
			get;
		}

		int WeaponLimit
		{
			get;
		}

		int HealthLimit
		{
			get;
		}

		int RadarRadius
		{
			get;
		}

		int ShellsCount
		{
			get;
		}

		int CannonsCount
		{
			get;
		}

		int RadarsCount
		{
			get;
		}

		int WorkingCannonsCount
		{
			get;
		}

		int WorkingRadarsCount
		{
			get;
		}

		int ExistingCannonsCount
		{
			get;
		}

		int ExistingRadarsCount
		{
			get;
		}

		bool Enabled
		{
			get;
		}

		/// <summary>
		/// RadarData2 exposes raw CommandData beside the typed RadarContents.
		/// </summary>
		CommandData RadarData2
		{
			get;
		}

		RadarModel RadarContents
		{
			get;
		}

		ShipType ShipType
		{
			get;
		}

		bool RadarCanBeShown
		{
			get;
		}

		List<BuffConfigAndDescriptorPair> CalcBuffsFromStarbase();
	}

	public interface IReadonlySwitchableBuildingModel : IReadonlyBuildingModel, IObservable
	{
		bool AutoPaused
		{
			get;
		}

		bool ManualPaused
		{
			get;
		}

		/// <summary>
		/// Pause is exposed three ways: automatic, manual and the combined Paused. Consumption is
		/// also offered for the unpaused case.
		/// </summary>
		bool Paused
		{
			get;
		}

		int WorkersConsumptionWhenNotPaused
		{
			get;
		}

		int EnergyConsumptionWhenNotPaused
		{
			get;
		}
	}

	/// <summary>
	/// A starbase switching state, with start time, end time and duration held as long values, plus
	/// an Accelerated flag.
	/// </summary>
	public interface IReadonlyStarbaseSwitch : IObservable
	{
		bool Enabled
		{
			get;
		}

		bool Switching
		{
			get;
		}

		bool Accelerated
		{
			get;
		}

		long SwitchingEndTime
		{
			get;
		}

		long SwitchingStartTime
		{
			get;
		}

		long SwitchingDuration
		{
			get;
		}
	}
}
