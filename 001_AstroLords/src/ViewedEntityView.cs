/*
 * A UI badge that counts how many of its assigned ids of one type ViewedEntitiesModel has not
 * marked viewed. It hides the badge when that count is zero. While enabled it observes the model,
 * so it recounts on each notification.
 */
using UnityEngine;
using AstroLords.Observers;
using System.Collections.Generic;


public class ViewedEntityView : MonoBehaviour, IObserver
{
    [SerializeField]
    private UILabel _notViewedCountLabel;

    [SerializeField]
    private GameObject _notViewedParent;

    [SerializeField]
    private  ViewedEntitiesModel.ViewedEntityType _type;

    /// <summary>
    /// Null until an id is set, which counts as zero unviewed.
    /// </summary>
    private List<string> _ids;

    public void SetViewingEntityId(string id)
    {
        SetViewingEntityId(new List<string> { id });
    }

    public void SetViewingEntityId(List<string> ids)
    {
        _ids = ids;
        UpdateData(null);
    }

    /// <summary>
    /// Recounts on enable because notifications sent while the view was disabled were missed.
    /// </summary>
    protected virtual void OnEnable()
    {
        UpdateData(null);
        ViewedEntitiesModel.Instance.AddObserver(this);
    }

    protected virtual void OnDisable()
    {
        ViewedEntitiesModel.Instance.RemoveObserver(this);
    }

    /// <summary>
    /// The argument is ignored. If ids a, b and c are assigned and only b is viewed, the label
    /// shows 2. Nothing happens when the parent object is not assigned.
    /// </summary>
    public void UpdateData(IObservable data)
    {
        if(_notViewedParent == null)
            return;

        var notViewedCount = 0;
        if (_ids != null)
        {
            foreach (var id in _ids)
            {
                if (!ViewedEntitiesModel.Instance.IsEntityViewed(_type, id))
                {
                    notViewedCount++;
                }
            }
        }
        if (notViewedCount == 0)
        {
            _notViewedParent.SetActive(false);
        }
        else
        {
            _notViewedParent.SetActive(true);
            if (_notViewedCountLabel != null)
                _notViewedCountLabel.text = notViewedCount.ToString();
        }        
    }

    protected virtual void Update()
    {

    }
}
