/*
 * Lists the radars of the shown base's starbase as grid items and redraws the list on every
 * starbase notification.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Player;
using System.Collections.Generic;

public class StarbaseRadarsView : MonoBehaviour, IObserver
{
    private IReadonlyStarbaseModel _starbase;
    [SerializeField] StarBaseRadarItemUI _radarPrefab;
    [SerializeField] UIGrid _radarGrid;

    private List<StarBaseRadarItemUI> _shownRadars = new List<StarBaseRadarItemUI>();

    private void OnEnable()
    {
        _radarPrefab.gameObject.SetActive(false);
        IReadonlyStarbaseModel starbase = BaseView2.ShownBase.Starbase;
        // The registration on a previously shown starbase is dropped before switching to the
        // current base's starbase. If there is none, nothing is drawn.
        if (_starbase != null)
        {
            _starbase.RemoveObserver(this);
        }

        _starbase = starbase;
        if (_starbase == null)
        {
            return;
        }

        _starbase.AddObserver(this);
        UpdateView();
    }

    private void OnDisable()
    {        
        if(_starbase != null)
        {
            _starbase.RemoveObserver(this);
        }
    }

    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        // Items are matched to Radars by position, so the pool must hold at least as many items as
        // Radars yields. RadarsCount sets the pool size.
        AppUtils.AdjustViewsCount(_shownRadars, _radarGrid.gameObject, _radarPrefab, _starbase.RadarsCount);
        int counter = 0;
        foreach (IReadonlyStarbaseRadarModel radar in _starbase.Radars)
        {
            _shownRadars[counter].Init(radar);
            ++counter;
        }

        MonoBehaviourInstance.RepositionAfterSmallDelay(_radarGrid);
    }
}
