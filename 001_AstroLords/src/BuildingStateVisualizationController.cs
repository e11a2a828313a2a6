/*
 * Keeps the state shown over each building of the shown base, and tells when a building
 * process finished (a building that showed its builders no longer does).
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;

public static class BuildingStateVisualizationController
{
    /// <summary>
    /// Minimum gap, in ServerTick units, between the timed refreshes that UpdateDebug makes.
    /// </summary>
    private const long RefreshInterval = 1000;

    /// <summary>
    /// Keyed by building id; emptied and refilled from the freshly built map on each recompute.
    /// </summary>
    private static readonly Dictionary<long, BuildingStateVisualizationModel> _states = new Dictionary<long, BuildingStateVisualizationModel>();
    private static readonly Observable _changes = new Observable();
    /// <summary>
    /// Set by every recompute, so a direct call also pushes back the next timed one.
    /// </summary>
    private static long _lastRefresh;

    public static event Action OnBuildingFinished;

    public static IObservable Changes
    {
        get { return _changes; }
    }

    public static IEnumerable<BuildingStateVisualizationModel> States
    {
        get { return _states.Values; }
    }

    /// <summary>
    /// Recomputes the states from the shown base.
    /// </summary>
    public static void UpdateStateVisualizations()
    {
        _lastRefresh = AppGlobalVariables.ServerTick;
        IReadonlyBaseModel shownBase = BaseView2.ShownBase;
        // When no base is shown, the map stays empty; this clears all states and reports a change
        // if any states existed.
        var states = new Dictionary<long, BuildingStateVisualizationModel>();
        if (shownBase != null)
        {
            foreach (IReadonlyBuildingModel building in shownBase.Buildings)
            {
                states[building.Id] = BuildingStateVisualizationModel.Create(building);
            }
        }

        bool finished = false;
        // A count change alone marks a change. This catches removed buildings, which the loop
        // below never sees, since it walks only the new map.
        bool changed = states.Count != _states.Count;
        foreach (KeyValuePair<long, BuildingStateVisualizationModel> pair in states)
        {
            BuildingStateVisualizationModel old;
            if (!_states.TryGetValue(pair.Key, out old))
            {
                changed = true;
                continue;
            }
            if (old.Type != pair.Value.Type || old.Workers != pair.Value.Workers)
            {
                changed = true;
            }
            // Finished means leaving Construction for None or WorkersWorking. Moving to
            // WorkersIdle (paused or queued) is not finished.
            if (old.Type == BuildingStateVisualizationModel.StateVisualization.Construction
                && pair.Value.Type != BuildingStateVisualizationModel.StateVisualization.Construction
                && pair.Value.Type != BuildingStateVisualizationModel.StateVisualization.WorkersIdle)
            {
                finished = true;
            }
        }

        // The swap comes after the comparison, so the loop above still sees the old states.
        _states.Clear();
        foreach (KeyValuePair<long, BuildingStateVisualizationModel> pair in states)
        {
            _states[pair.Key] = pair.Value;
        }
        // Observers hear of the change before the event fires. The event fires once per recompute,
        // however many buildings finished.
        if (changed)
        {
            _changes.NotifyObservers();
        }
        if (finished && OnBuildingFinished != null)
        {
            OnBuildingFinished();
        }
    }

    /// <summary>
    /// Refreshes the states once a second, as processes start and end with time.
    /// </summary>
    public static void UpdateDebug()
    {
        // Example: with the last refresh at tick 5000, tick 5999 is skipped and tick 6000
        // refreshes.
        if (!Assets.Scripts.Base.Logic.BaseModel.LoggedIn || _lastRefresh + RefreshInterval > AppGlobalVariables.ServerTick)
        {
            return;
        }
        UpdateStateVisualizations();
    }

    public static void RemoveAll()
    {
        // Observers are notified only when states existed; the refresh time is left as it was.
        bool hadStates = _states.Count > 0;
        _states.Clear();
        if (hadStates)
        {
            _changes.NotifyObservers();
        }
    }

    public static BuildingStateVisualizationModel GetState(long buildingId)
    {
        BuildingStateVisualizationModel state;
        return _states.TryGetValue(buildingId, out state) ? state : null;
    }
}
