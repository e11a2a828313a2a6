/*
 * Lays out a science tab. Each science item is placed at the grid position
 * SciencesVisualizationConfig gives for its name, unless it is being dragged. After every item
 * update, the link views are resized to the config's link list and redrawn between the mapped
 * positions.
 */
using AstroLords.Domain;
using System.Collections.Generic;
using UnityEngine;

public class TypedSciencesObserver : DataListObserverBehaviour
{
    [SerializeField] private Vector2 _itemSize;
    private ScienceModel _model;

    [SerializeField] private ScienceLinkView _linkPrefab;
    private List<ScienceLinkView> _shownLinks = new List<ScienceLinkView>();

    public Vector2 Size
    {
        get { return _itemSize; }
    }

    public override void Init()
    {
        _model = getModel<ScienceModel>();
        base.Init();
    }

    protected override void SetValueToListener(object newValue, GameObject listener)
    {
        placeItem((ScienceInfo)newValue, listener);

        base.SetValueToListener(newValue, listener);
        UpdateLinks();
    }

    /// <summary>
    /// Left empty; items are positioned in SetValueToListener from config positions instead.
    /// </summary>
    protected override void placeItem(GameObject item, GameObject previousItem)
    {
    }

    private void placeItem(ScienceInfo science, GameObject listener)
    {
        // The dragged item keeps following the pointer and is not snapped back to its grid spot.
        if (_model.dragDropController.isDragged(listener))
        {
            return;
        }

        Vector2 pos = SciencesVisualizationConfig.Instance.GetPos(science.name);

        listener.transform.localPosition = GetScienceScreenPos(pos);
    }

    public Vector3 GetScienceScreenPos(Vector2 posFromConfig)
    {
        // The grid y is negated so rows go downward. Example: config (2,3) with item size (100,80)
        // gives _itemOffset + (200,−240).
        return _itemOffset + new Vector2(posFromConfig.x * _itemSize.x, -posFromConfig.y * _itemSize.y);
    }

    private void UpdateLinks()
    {
        // One view per link start. LinkEnds is read with the same index, so it needs at least as
        // many entries.
        AppUtils.AdjustViewsCount(_shownLinks, gameObject, _linkPrefab, SciencesVisualizationConfig.Instance.LinkStarts.Count);

        for (int i = 0; i < SciencesVisualizationConfig.Instance.LinkStarts.Count; i++)
        {
            Vector2 from = GetScienceScreenPos(SciencesVisualizationConfig.Instance.LinkStarts[i]);
            Vector2 to = GetScienceScreenPos(SciencesVisualizationConfig.Instance.LinkEnds[i]);

            _shownLinks[i].Show(from, to);
        }
    }
}
