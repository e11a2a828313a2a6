/*
 * Read-only views of a base and its parts. IReadonlyBaseModel ties them together: it exposes
 * buildings, a construction line, a location, a movement model, the starbase and main building. It
 * also exposes resource counts, energy and worker balance, storage capacity, access level and
 * owner. Movement leads to the current maneuver and from there to an Oort location, while
 * conveyors lead back to their parent building. Most members are getters, and several interfaces
 * extend IObservable from AstroLords.Observers.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;

namespace AstroLords.Base
{
	/// <summary>
	/// Internal to the assembly. AutoPaused is the only property in this file with a setter, and
	/// the interface carries its own base and player ids.
	/// </summary>
	internal interface IAutoPausable
	{
		int EnergyConsumption
		{
			get;
		}

		int WorkerConsumption
		{
			get;
		}

		bool AutoPaused
		{
			get;
			set;
		}

		bool ManualPaused
		{
			get;
		}

		int AutoPausableWorkersConsumption
		{
			get;
		}

		int AutoPausableEnergyConsumption
		{
			get;
		}

		long BaseId
		{
			get;
		}

		long PlayerId
		{
			get;
		}
	}

	public interface IReadonlyConveyorModel : IObservable
	{
		BaseLogic.ProductConfig Config
		{
			get;
		}

		BaseLogic.ConveyorSlotConfig SlotConfig
		{
			get;
		}

		int WorkerConsumption
		{
			get;
		}

		int EnergyConsumption
		{
			get;
		}

		int MaxOrderCount
		{
			get;
		}

		EntityType ResultType
		{
			get;
		}

		/// <summary>
		/// Two parent-building links are exposed, ObsoleteParentBuilding and ParentBuilding, both
		/// typed IReadonlyBuildingModel.
		/// </summary>
		IReadonlyBuildingModel ObsoleteParentBuilding
		{
			get;
		}

		IReadonlyBuildingModel ParentBuilding
		{
			get;
		}

		long BuildingId
		{
			get;
		}

		bool IsAssigned
		{
			get;
		}

		int OrderedCount
		{
			get;
		}

		bool IsPaused
		{
			get;
		}

		bool AutoPaused
		{
			get;
		}

		bool ManualPaused
		{
			get;
		}

		int AutoPausableWorkersConsumption
		{
			get;
		}

		int AutoPausableEnergyConsumption
		{
			get;
		}

		bool IsCompleted
		{
			get;
		}

		long Id
		{
			get;
		}

		long RequiredPoints
		{
			get;
		}

		long CompletedPoints
		{
			get;
		}

		long RemainingTime
		{
			get;
		}

		long DurationPerOneProduct
		{
			get;
		}

		long InitialDurationPerOneProduct
		{
			get;
		}

		bool IsInQueue
		{
			get;
		}

		long EstimatedCompletionTime
		{
			get;
		}

		/// <summary>
		/// Three yes/no checks. Only the entity check takes an EntityType; the energy and worker
		/// checks take no arguments.
		/// </summary>
		bool EnoughEntitiesOnShownBase(EntityType inType);

		bool EnoughEnergyWhenActive();

		bool EnoughWorkersWhenActive();

		/// <summary>
		/// Order-size limits come in two forms: by price with no argument, or by a given spent
		/// resource type.
		/// </summary>
		int MaxOrderSizeByPrice();

		long Performance
		{
			get;
		}

		float ProductsPerSecond
		{
			get;
		}

		string TimeLeft
		{
			get;
		}

		float Progress
		{
			get;
		}

		EntityType GetMaterialType();

		int MaxOrderSizeByType(EntityType spentResourceType);

		EntityContainer Price
		{
			get;
		}
	}

	public interface IReadonlyOortLocationModel
	{
		float Longitude
		{
			get;
		}

		float Latitude
		{
			get;
		}

		bool IsEmpty
		{
			get;
		}

		/// <summary>
		/// Clone returns the concrete OortLocationModel rather than this interface.
		/// </summary>
		OortLocationModel Clone();

		string ToFormattedString();

		BaseLocationInfo ToBaseLocation();
	}

	public interface IReadonlyManeurModel
	{
		int StartBearing
		{
			get;
		}

		int StartSpeed
		{
			get;
		}

		bool Accelerated
		{
			get;
		}

		IReadonlyOortLocationModel TargetLocation
		{
			get;
		}

		int EndBearing
		{
			get;
		}

		int EndSpeed
		{
			get;
		}

		int BearingShift
		{
			get;
		}

		int SpeedShift
		{
			get;
		}

		long EndPhaseTime
		{
			get;
		}

		int EnergyConsumption
		{
			get;
		}

		/// <summary>
		/// The outputs come in the order speed, then bearing, which is the reverse of the method
		/// name, so callers must match that order.
		/// </summary>
		void GetBearingSpeed(long time, out int speed, out int bearing);

		long EndTime
		{
			get;
		}
	}

	public interface IReadonlyMovementModel : IObservable
	{
		IReadonlyManeurModel CurrManeur
		{
			get;
		}

		int CurrBearing
		{
			get;
		}

		int CurrSpeed
		{
			get;
		}

		int EnergyConsumption
		{
			get;
		}
	}

	/// <summary>
	/// Two id lists, the line and the queue. Each has a membership test, an index getter that
	/// returns a building id, a reverse lookup from id to index, a count and a capacity.
	/// </summary>
	public interface IReadonlyConstructionLine : IObservable
	{
		bool QueueContains(long id);

		bool LineContains(long id);

		long GetBuildingInLine(int ind);

		long GetBuildingInQueue(int ind);

		int BuildingsInLineCount
		{
			get;
		}

		int BuildingsInQueueCount
		{
			get;
		}

		int ConstructionLineCapacity
		{
			get;
		}

		int ConstructionQueueCapacity
		{
			get;
		}

		int GetIndInQueue(long id);

		int GetIndInLine(long id);
	}

	public interface IReadonlyBaseModel : IObservable
	{
		/// <summary>
		/// Three count-changing methods on an otherwise read-only model. Each takes a type and an
		/// amount and returns an int.
		/// </summary>
		int AddToEntitiesCountOnBase(EntityType type, int val);

		int SubtractEntitiesCountOnBase(EntityType type, int val);

		int ChangeEntitiesCountOnBase(EntityType type, int val);

		IEnumerable<IReadonlyBuildingModel> Buildings
		{
			get;
		}

		int BuildingsCount
		{
			get;
		}

		IObservable BuildingsObservable
		{
			get;
		}

		bool ContainsBuilding(long buildingId);

		IReadonlyBuildingModel GetBuildingById(long id);

		long Id
		{
			get;
		}

		int Index
		{
			get;
		}

		Assets.Scripts.Clean.Configuration.BasesConfig.BaseType Type
		{
			get;
		}

		string Name
		{
			get;
		}

		IReadonlyOortLocationModel Location
		{
			get;
		}

		IReadonlyBuildingModel GetBuildingByType(EntityType buildingType);

		IEnumerable<IReadonlyBuildingModel> GetBuildingsByType(EntityType buildingType);

		IReadonlyConstructionLine ConstructionLine
		{
			get;
		}

		int EntitiesCountOnBase(EntityType type);

		int FreeEntitiesCountOnBase(EntityType type);

		bool EnoughResources(EntityType resource, int amount);

		/// <summary>
		/// Two forms: one resource with an amount, or a whole EntityContainer of prices.
		/// </summary>
		bool EnoughResources(EntityContainer prices);

		IEnumerable<EntityType> CountableEntitiesOnBase();

		int FreeEnergy
		{
			get;
		}

		int FreeWorkers
		{
			get;
		}

		int EnergyConsumption
		{
			get;
		}

		int WorkersConsumption
		{
			get;
		}

		int ScienceGeneration
		{
			get;
		}

		int EnergyGeneration
		{
			get;
		}

		float MissionSpeed
		{
			get;
		}

		/// <summary>
		/// Energy and science generation are also given as BuffableInt values, and so is storage
		/// capacity per category.
		/// </summary>
		BuffableInt EnergyGenerationBuffClone
		{
			get;
		}

		BuffableInt ScienceGenerationBuffClone
		{
			get;
		}

		long MineralsIncomePerHour
		{
			get;
		}

		int GetStorageCapacity(EntityCategory category);

		BuffableInt GetStorageCapacityBuffClone(EntityCategory category);

		bool IsOverlimit(EntityCategory entity);

		long MineralPontsPerOneMineral
		{
			get;
		}

		IReadonlyStarbaseModel Starbase
		{
			get;
		}

		IReadonlyBuildingModel MainBuilding
		{
			get;
		}

		int EntitiesCountByCategoryOnBase(EntityCategory type);

		void AddResourceObserver(IObserver observer);

		void RemoveResourceObserver(IObserver observer);

		/// <summary>
		/// A start and end pair around resource changes, separate from the calls above that add and
		/// remove resource observers.
		/// </summary>
		void StartResourcesBatchChange();

		void EndResourcesBatchChange();

		ObtainedAccessLevel AccessLevel
		{
			get;
		}

		bool FullControl
		{
			get;
		}

		EntityContainer ResourcesToBeRobbed
		{
			get;
		}

		EntityContainer BaseResources
		{
			get;
		}

		long ExpirationTime
		{
			get;
		}

		/// <summary>
		/// Another pair of mutators, one for the name and one for the expiration time.
		/// </summary>
		void ChangeName(string newName);

		long InspectionTime
		{
			get;
		}

		bool Inspected
		{
			get;
		}

		long NextUpdateInspectionTime
		{
			get;
		}

		void ChangeExpirationTime(long newExpirationTime);

		long SpoilInterval
		{
			get;
		}

		float SpoilCoeficient
		{
			get;
		}

		IReadonlyMovementModel Movement
		{
			get;
		}

		long PlayerId
		{
			get;
		}

		/// <summary>
		/// The owner is a concrete PlayerModel, while PlayerId gives only the id.
		/// </summary>
		PlayerModel Owner
		{
			get;
		}

		OortAsteroidModel OortModel
		{
			get;
		}
	}
}
