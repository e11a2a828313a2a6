/*
 * Keeps a per-quality-level limit on how many worker groups are drawn, and ranks pairs of
 * worker-group views for display. Awake publishes the instance and fills two priority tables.
 * Update polls the quality level and asks BuildingStateVisualizationView to refresh whenever the
 * limit changes. CompareViews ranks two groups by their process state when the states differ, and
 * otherwise by the type of the building each group belongs to on the shown base.
 */
using UnityEngine;
using AstroLords.Domain;
using System.Collections.Generic;

public class WorkersVisualizationSettings : MonoBehaviour {
    public static WorkersVisualizationSettings Instance { get; private set; }
	public List<int> MaxShownWorkersByQualityLevel;
	public int MaxShownWorkers {
		get {
			// Indexed by the current quality level, so the inspector list needs an entry for every
			// level; a shorter list throws when a higher level is active.
			return MaxShownWorkersByQualityLevel[ QualitySettings.GetQualityLevel() ];
		}
	}

	int _prevMaxShownWorkers;

	void Awake() {
		// Cached so Update reacts only to a change in the limit instead of refreshing every frame.
		_prevMaxShownWorkers = MaxShownWorkers;
		Instance = this;

		// States missing from this table, like building types missing from the one below, rank as
		// 0.
		prioritiesByProcesses = new Dictionary<BuildingStateVisualizationModel.StateVisualization, int>();
		prioritiesByProcesses.Add(BuildingStateVisualizationModel.StateVisualization.Construction, 3);
		prioritiesByProcesses.Add(BuildingStateVisualizationModel.StateVisualization.WorkersWorking, 2);
		prioritiesByProcesses.Add(BuildingStateVisualizationModel.StateVisualization.WorkersIdle, 1);

		prioritiesByBuildings = new Dictionary<EntityType, int>();
		prioritiesByBuildings.Add(EntityType.MinibotsPlant, 1);
		prioritiesByBuildings.Add(EntityType.Habitat, 1);
		prioritiesByBuildings.Add(EntityType.LaserPlant, 1);
		prioritiesByBuildings.Add(EntityType.BomberPlant, 1);
		prioritiesByBuildings.Add(EntityType.RocketPlant, 1);
		prioritiesByBuildings.Add(EntityType.Desintegrator, 1);
	}

    void Update() {
		if (_prevMaxShownWorkers != MaxShownWorkers) {
			_prevMaxShownWorkers = MaxShownWorkers;
			BuildingStateVisualizationView.Instance.UpdateData(null);
		}
    }

	#region view comparing

	Dictionary<EntityType, int> prioritiesByBuildings;
    Dictionary<BuildingStateVisualizationModel.StateVisualization, int> prioritiesByProcesses;

	/// <summary>
	/// Returns -1 when the first view has the higher priority, so an ascending sort puts it first.
	/// Example: Construction (3) against WorkersIdle (1) gives -1. For two idle groups, one on a
	/// Habitat (1) and one on an unlisted building (0), the result is also -1.
	/// </summary>
	public int CompareViews(WorkersBunchView one, WorkersBunchView another) {
		int p1 = 0;
		int p2 = 0;
		if (one.Model.Type != another.Model.Type) {
			if (prioritiesByProcesses.ContainsKey(one.Model.Type)) {
				p1 = prioritiesByProcesses[one.Model.Type];
			}
			if (prioritiesByProcesses.ContainsKey(another.Model.Type)) {
				p2 = prioritiesByProcesses[another.Model.Type];
			}
		} else {
			EntityType type1 = EntityType.None;
			// A missing building view leaves the type at None, which has no table entry and so
			// ranks 0.
			Assets.Scripts.Base.Building b = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(one.Model.BuildingId);
			if (b != null) {
				type1 = b.BuildingType;
			}

			EntityType type2 = EntityType.None;
			Assets.Scripts.Base.Building b2 = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(another.Model.BuildingId);
			if (b2 != null) {
				type2 = b2.BuildingType;
			}

			if (prioritiesByBuildings.ContainsKey(type1)) {
				p1 = prioritiesByBuildings[type1];
			}
			if (prioritiesByBuildings.ContainsKey(type2)) {
				p2 = prioritiesByBuildings[type2];
			}
		}

		if (p1 == p2) {
			return 0;
		}
		return (p1 - p2 > 0) ? -1 : 1;
	}

	#endregion
}
