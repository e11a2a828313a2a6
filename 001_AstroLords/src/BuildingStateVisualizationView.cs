/*
 * Shows the states of the shown base's buildings as groups of workers standing at the buildings,
 * at most as many groups as WorkersVisualizationSettings allows for the quality level, the most
 * important first; and a selection mark at one building for the tutorial.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.Base;
using UnityEngine;

/// <summary>
/// Change notifications only mark the view dirty. The rebuild happens in Update, so several
/// notifications between two Update calls cost one rebuild.
/// </summary>
public class BuildingStateVisualizationView : IObserver
{
    private static readonly BuildingStateVisualizationView SingletonInstance = new BuildingStateVisualizationView();

    private readonly Dictionary<long, WorkersBunchView> _views = new Dictionary<long, WorkersBunchView>();
    private GameObject _root;
    private GameObject _selection;
    private bool _shown;
    private bool _dirty;

    public static BuildingStateVisualizationView Instance
    {
        get { return SingletonInstance; }
    }

    /// <summary>
    /// Runs once, when the static instance is built. It registers with the controller and is never
    /// removed.
    /// </summary>
    private BuildingStateVisualizationView()
    {
        BuildingStateVisualizationController.Changes.AddObserver(this);
    }

    public void Show()
    {
        _shown = true;
        // The recompute may notify synchronously; setting the flag afterwards still forces a
        // rebuild when nothing changed.
        BuildingStateVisualizationController.UpdateStateVisualizations();
        _dirty = true;
    }

    public void UpdateData(IObservable data)
    {
        _dirty = true;
    }

    public void Update()
    {
        if (!_dirty)
        {
            return;
        }
        _dirty = false;
        Refresh();
    }

    private void Refresh()
    {
        BaseAsteroid asteroid = BaseView2.ShownBaseAsteroidModel;
        // Hides everything by destroying all bunches; the root object is kept for later use.
        if (!_shown || asteroid == null)
        {
            ClearViews();
            return;
        }
        if (_root == null)
        {
            _root = new GameObject("BuildingStateVisualization");
        }

        var models = new List<BuildingStateVisualizationModel>();
        foreach (BuildingStateVisualizationModel model in BuildingStateVisualizationController.States)
        {
            // States of None, and buildings with no view on the asteroid, get no bunch.
            if (model.Type != BuildingStateVisualizationModel.StateVisualization.None && asteroid.GetBuildingView(model.BuildingId) != null)
            {
                models.Add(model);
            }
        }

        var shownIds = new HashSet<long>();
        var views = new List<WorkersBunchView>();
        foreach (BuildingStateVisualizationModel model in models)
        {
            WorkersBunchView view;
            // The null check catches a component that Unity has already destroyed while its entry
            // is still in the map.
            if (!_views.TryGetValue(model.BuildingId, out view) || view == null)
            {
                var go = new GameObject("Workers_" + model.BuildingId);
                go.transform.parent = _root.transform;
                view = go.AddComponent<WorkersBunchView>();
                _views[model.BuildingId] = view;
            }
            // Reused views are shown again with the current model on every rebuild.
            view.Show(model, asteroid.GetBuildingView(model.BuildingId).transform);
            views.Add(view);
            shownIds.Add(model.BuildingId);
        }
        // The keys are copied because RemoveView changes the dictionary during the loop.
        foreach (long id in new List<long>(_views.Keys))
        {
            if (!shownIds.Contains(id))
            {
                RemoveView(id);
            }
        }

        // Without settings no view is sorted or limited; each keeps its current active state.
        if (WorkersVisualizationSettings.Instance != null)
        {
            views.Sort(WorkersVisualizationSettings.Instance.CompareViews);
            int maxShown = WorkersVisualizationSettings.Instance.MaxShownWorkers;
            for (int i = 0; i < views.Count; i++)
            {
                // Example: with five views and a limit of three, the first three in sort order
                // stay active and the last two are hidden. A limit of zero or less hides them all.
                views[i].gameObject.SetActive(i < maxShown);
            }
        }
    }

    private void RemoveView(long id)
    {
        // The id must be a key in the map; the indexer throws otherwise.
        WorkersBunchView view = _views[id];
        _views.Remove(id);
        if (view != null)
        {
            // Object here is UnityEngine.Object; the destruction takes effect at the end of the
            // frame.
            Object.Destroy(view.gameObject);
        }
    }

    private void ClearViews()
    {
        foreach (long id in new List<long>(_views.Keys))
        {
            RemoveView(id);
        }
    }

    public void AddOrReplaceSelectionView(long buildingId)
    {
        // Only one selection exists at a time. The old one is removed even when the new building
        // is not found, so an unknown id simply clears the selection.
        RemoveSelectionView();
        BaseAsteroid asteroid = BaseView2.ShownBaseAsteroidModel;
        Building building = asteroid == null ? null : asteroid.GetBuildingView(buildingId);
        if (building == null)
        {
            return;
        }
        _selection = new GameObject("BuildingSelection_" + buildingId);
        // Parented to the building, so the mark follows it and sits at its origin.
        _selection.transform.parent = building.transform;
        _selection.transform.localPosition = Vector3.zero;
    }

    public void RemoveSelectionView()
    {
        if (_selection != null)
        {
            Object.Destroy(_selection);
            _selection = null;
        }
    }
}
