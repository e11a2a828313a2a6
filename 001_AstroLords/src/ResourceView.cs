/*
 * Shows the shown base's count of one resource, optionally with its storage capacity, and opens
 * that resource's info popup on click. It observes both the base's resource changes and changes to
 * which base is shown. A resource event for another type is ignored, while a base change moves the
 * resource subscription to the new base.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Base;
using AstroLords.Player;

public class ResourceView : MonoBehaviour, IObserver
{
	public static string GetResourceAndCapacityText(int count, int capacity, bool overcapacity)
	{
		if (overcapacity)
		{
		    // Over capacity, the count is wrapped in an NGUI colour tag so only that part turns
		    // red. For example, count 1200 with capacity 1000 gives a red 1200 followed by /1000.
		    return string.Format("[FF0000]{0}[-]/{1}", count.ToResourceString(), capacity.ToResourceString());
		}
		return string.Format("{0}/{1}", count.ToResourceString(), capacity.ToResourceString());
	}

    [SerializeField]
    UILabel _label;

    [SerializeField]
    EntityType _resource;

    [SerializeField]
    bool _showCapacity;

    private IReadonlyBaseModel _observedBase;

    void OnEnable()
    {
        // The base is stored so that OnDisable and later updates unsubscribe from the same base
        // they subscribed to, even after ShownBase changes.
        _observedBase = BaseView2.ShownBase;
        _observedBase.AddResourceObserver(this);
        BaseView2.ShownBaseChanges.AddObserver(this);
        UpdateView();
    }

    private void OnDisable()
    {
        if (_observedBase != null)
        {
            _observedBase.RemoveResourceObserver(this);
            _observedBase = null;
        }
        BaseView2.ShownBaseChanges.RemoveObserver(this);
    }

    #region IObserver implementation
    public void UpdateData(IObservable data)
    {
        var oneResourceEvt = data as OneResourceObservable;
        if (oneResourceEvt != null)
        {
            // A resource event with EntityType.None applies to every resource view.
            if (oneResourceEvt.Type != _resource && oneResourceEvt.Type != EntityType.None)
                return;
        }
		else
        {
            // Any notification that is not a single-resource event is treated as a change of the
            // shown base.
            if (_observedBase != null)
            {
                _observedBase.RemoveResourceObserver(this);
                _observedBase = null;
            }
            
            _observedBase = BaseView2.ShownBase;

            _observedBase.AddResourceObserver(this);
        }

        UpdateView();
    }
    #endregion

    private void UpdateView()
    {
        if (_showCapacity)
        {
            var category = Entity.EntityTypeToCategory(_resource);
            _label.text = GetResourceAndCapacityText(
				BaseView2.ShownBase.EntitiesCountOnBase(_resource),
				BaseView2.ShownBase.GetStorageCapacity(category),
				BaseView2.ShownBase.IsOverlimit(category));
        }
        else
        {
            _label.text = BaseView2.ShownBase.EntitiesCountOnBase(_resource).ToResourceString();
        }
            
    }

    private void OnClick()
    {
        InfoPopups.Show(_resource);
    }
}
