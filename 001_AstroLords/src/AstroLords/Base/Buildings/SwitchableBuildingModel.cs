/*
 * Models a building that can be paused by hand or automatically, and whose worker and energy use
 * counts only while it is not paused. The two consumption values are buffable objects fetched from
 * the building config for this player, base, building, type and level. They are rebuilt on
 * construction, on every level change and on UpdateFrom, and the old ones are destroyed first.
 * Setting either pause flag notifies observers. The deserializer builds the model either from
 * explicit flags or from the command keys "paused" and "autoPaused".
 */
using Assets.Scripts.Datatypes;
using AstroLords.Buffs;
using Astrolords.Datatypes;

namespace AstroLords.Base.Buildings
{
	internal class SwitchableBuildingModel : BuildingModel, IAutoPausable, IReadonlySwitchableBuildingModel
	{
		private bool _autoPaused;
		private bool _manualPaused;
		private BuffableInt _workersConsumption;
		private BuffableInt _energyConsumption;

		public SwitchableBuildingModel(long id, long baseId, long playerId, EntityType buildingType, HexCoo[] positions, int level, ProcessType currentProcessType, ConveyorModel buildingUpgradingConveyor, bool manualPaused, bool autoPaused) : base(id, baseId, playerId, buildingType, positions, level, currentProcessType, buildingUpgradingConveyor)
		{
			Init(manualPaused, autoPaused);
		}

		/// <summary>
		/// The two flags are independent, so clearing ManualPaused leaves an auto-paused building
		/// paused.
		/// </summary>
		public bool Paused
		{
			get
			{
				if(AutoPaused)
					return true;
				if(ManualPaused)
					return true;
				return false;
			}				
		}

		/// <summary>
		/// The paused-dependent part is added on top of the base value: with 5 when not paused and
		/// a base of 2, the result is 7 while running and 2 while paused.
		/// </summary>
		protected override int EnergyConsumptionVirtual
		{
			get
			{
				int energyConsumption = 0;
				energyConsumption += Paused ? 0 : EnergyConsumptionWhenNotPaused;
				energyConsumption += base.EnergyConsumptionVirtual;
				return energyConsumption;
			}
		}

		protected override int WorkerConsumptionVirtual
		{
			get
			{
				int workerConsumption = 0;
				workerConsumption += Paused ? 0 : WorkersConsumptionWhenNotPaused;
				workerConsumption += base.WorkerConsumptionVirtual;
				return workerConsumption;
			}
		}

		public int WorkersConsumptionWhenNotPaused
		{
			get
			{
				return _workersConsumption.Value;
			}
		}

		public int EnergyConsumptionWhenNotPaused
		{
			get
			{
				return _energyConsumption.Value;
			}
		}

		public bool AutoPaused
		{
			get
			{
				return _autoPaused;
			}
			set
			{
				_autoPaused = value;
				NotifyObservers();
			}
		}

		public bool ManualPaused
		{
			get
			{
				return _manualPaused;
			}
			set
			{
				_manualPaused = value;
				NotifyObservers();
			}
		}

		/// <summary>
		/// Returns the same buffable values as the WhenNotPaused properties, whatever the current
		/// pause state.
		/// </summary>
		public int AutoPausableWorkersConsumption
		{
			get { return _workersConsumption.Value; }
		}

		public int AutoPausableEnergyConsumption
		{
			get { return _energyConsumption.Value; }
		}

		/// <summary>
		/// Destroys the previous buffables before replacing them, so none stay alive after a level
		/// change or a refresh.
		/// </summary>
		private void UpdateConsumptionBuffables()
		{
			DestroyBuffables();

			_workersConsumption = BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(PlayerId, BaseId, Id, BuildingType, Level);
			_energyConsumption = BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(PlayerId, BaseId, Id, BuildingType, Level);	
		}

		private void DestroyBuffables()
		{
			if (_workersConsumption != null) _workersConsumption.Destroy();
			if (_energyConsumption != null) _energyConsumption.Destroy();
		}

		public override void Destroy()
		{
			base.Destroy();
			
			DestroyBuffables();
		}

		/// <summary>
		/// The source must be a SwitchableBuildingModel; any other type makes the as cast return
		/// null, and reading its flags then throws a NullReferenceException. Observers are notified
		/// once, after the flags and buffables have been refreshed.
		/// </summary>
		public override void UpdateFrom(BuildingModel buildingModel)
		{
			base.UpdateFrom(buildingModel);
			
			var switchableBuildingModel = buildingModel as SwitchableBuildingModel;
			Init(switchableBuildingModel.ManualPaused, switchableBuildingModel.AutoPaused);
			
			NotifyObservers();
		}

		/// <summary>
		/// Writes the fields directly rather than through the properties, so it sends no
		/// notifications of its own; the constructor also uses it before any observer is attached.
		/// </summary>
		private void Init(bool manualPaused, bool autoPaused)
		{
			_autoPaused = autoPaused;
			_manualPaused = manualPaused;

			UpdateConsumptionBuffables();
		}

		/// <summary>
		/// Setting the level rebuilds the consumption buffables, because the config values are
		/// fetched per level.
		/// </summary>
		public override int Level
		{
			get
			{
				return base.Level;
			}
			protected set
			{
				base.Level = value;	
				UpdateConsumptionBuffables();
			}
		}

		public override string ToString()
		{
			return base.ToString() + string.Format("; [SwitchableBuildingModel: AutoPaused={0}, ManualPaused={1}, WorkersConsumptionWhenNotPaused={2}, EnergyConsumptionWhenNotPaused={3}]", AutoPaused, ManualPaused, WorkersConsumptionWhenNotPaused, EnergyConsumptionWhenNotPaused);
		}

		/// <summary>
		/// Clones the conveyor only when one exists. The clone builds its own consumption buffables
		/// through the constructor instead of sharing this instance's.
		/// </summary>
		public override BuildingModel Clone()
		{
			ConveyorModel clonedConveyor = CurrProcessConveyor == null ? null : ((ConveyorModel)CurrProcessConveyor).Clone();
			return new SwitchableBuildingModel(_id, _baseId, PlayerId, BuildingType, Positions, Level, CurrentProcessType, clonedConveyor, this._manualPaused, this._autoPaused);
		}
	}

	static class SwitchableBuildingModelDeserializer
	{
		public static BuildingModel Create(long id, long baseId, long playerId, EntityType type, HexCoo[] positions, int level, ProcessType processType, ConveyorModel processConveyor, bool manualPaused, bool autoPaused)
		{
			return new SwitchableBuildingModel(id, baseId, playerId, type, positions, level, processType, processConveyor, manualPaused, autoPaused);
		}

		/// <summary>
		/// The "paused" key becomes the manual flag and "autoPaused" becomes the auto flag.
		/// </summary>
		public static BuildingModel Create(long id, long baseId, long playerId, EntityType type, HexCoo[] positions, int level, ProcessType processType, ConveyorModel processConveyor, CommandData buildingData)
		{
			bool manualPaused = buildingData.GetBool("paused");
			bool autoPaused = buildingData.GetBool("autoPaused");

			return Create(id, baseId, playerId, type, positions, level, processType, processConveyor, manualPaused, autoPaused);
		}
	}
}
