/*
 * Displays one resource count on a label and opens that resource's info popup on click. The count
 * comes from CalcTargetCount, which picks free workers, free energy, or per-type or per-category
 * amounts. For a player whose IsAlien is set, it uses what the shown base has to be robbed. With
 * _indissolable set, the label shows an IndissolubleNumber that moves toward that target each
 * frame, together with up and down indicators. While enabled, the view observes shown-base changes
 * and also refreshes on a timer with a random start, but only while ShouldUpdate allows it.
 * Viewers with too little access see UnknownCount.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Result = AstroLords.Domain.Missions.Result;

public class ResourceInfoPopupButton : MonoBehaviour, IObserver
{
	public const string UnknownCount = "???";
	private const float ChangeSpeed = 2f;

    [SerializeField] private EntityCategory _category = EntityCategory.NotRelatedToAnyStorage;
    [SerializeField] private float _updateInterval = 1.0f;
    [SerializeField] private UILabel _count;
    [SerializeField] private EntityType _resource;
    [SerializeField] private bool _indissolable;
    
    private IndissolubleNumber _indissolableCount = new IndissolubleNumber(ChangeSpeed, 0);
    [SerializeField] private GameObject _changingDownParent;
    [SerializeField] private GameObject _changingUpParent;
    private bool _inited;

    private float _elapsedTime;

    void IObserver.UpdateData(IObservable data)
    {
        // Clearing _inited makes the next SetTargetValue call pass true, as happens on first
        // enable.
        _inited = false;
        UpdateIndissolableTarget();
        UpdateView();
    }

    private void OnClick()
    {
        InfoPopups.Show(_resource);
    }
    
    private void OnEnable()
    {
        _inited = false;
        UpdateView();
        // Starting at a random fraction of the interval spreads the timed refreshes of many
        // buttons over different frames. With a 1 s interval and Random.value 0.3, the first
        // refresh comes about 0.7 s later.
        _elapsedTime = _updateInterval * Random.value;
        BaseView2.ShownBaseChanges.AddObserver(this);
    }
    
    private void OnDisable()
    {
        BaseView2.ShownBaseChanges.RemoveObserver(this);
    }

    private void Update()
    {
        // The animated value advances every frame, even while timed refreshes are paused.
        UpdateIndissolable();

        if (!ShouldUpdate)
        {
            return;
        }

        _elapsedTime += Time.deltaTime;
        // Example: with interval 1, elapsed 0.98 and delta 0.03, the total is 1.01, which is over
        // 1, so the view refreshes and elapsed resets to 0. The 0.01 overshoot is dropped.
        if (_elapsedTime > _updateInterval)
        {
            UpdateView();
            UpdateIndissolableTarget();
            _elapsedTime = 0;
        }
    }

    private bool ShouldUpdate
    {
        get
        {
            // On mobile UI, refreshes run only while the top panel is shown. Elsewhere they run
            // only while no popup is open.
            if (AppGlobalVariables.MobileUI)
            {
                return SceneGUIHider.TopPanelShown;
            }
            
            return PopUpController.Instance.CountOpenedPopUps == 0;
        }
    }

    private void UpdateView()
    {
        if (_count == null)
        {
            return;
        }
        if (!EnoughAccess)
        {
            _count.text = UnknownCount;
            _count.color = Color.white;
	        return;
        }

        string countStr;
        Color countColor;
        EntityCategory category;
        if (_resource == EntityType.Energy)
        {
            // Energy reads as free energy over generation, with negative free energy shown as 0.
            // For example, free energy 40 and generation 100 give the two formatted values joined
            // by a slash.
            countStr = Mathf.Max(0, GetCount()).ToResourceString() + "/" + BaseView2.ShownBase.EnergyGeneration.ToResourceString();
            // Energy is never marked as over capacity.
            category = EntityCategory.NotRelatedToAnyStorage;
        }
        else
        {
           countStr = GetCount().ToResourceString();
            if (_resource != EntityType.None)
            {
                category = Entity.EntityTypeToCategory(_resource);
            }
            else
            {
                // With no resource type set, the serialized category decides which storage is
                // checked.
                category = _category;
            }
        }

        var isOvercapacity = category != EntityCategory.NotRelatedToAnyStorage && BaseView2.ShownBase.IsOverlimit(category);
        // An over-limit storage turns the count red.
        countColor = isOvercapacity ? Color.red : Color.white;

        _count.text = countStr;
        _count.color = countColor;
    }

    private int GetCount()
    {
        // With _indissolable set, the animated value is shown; otherwise the live count is
        // computed.
        return _indissolable ? _indissolableCount.IntValue : CalcTargetCount();
    }

    private int CalcTargetCount()
    {
        if (_resource == EntityType.None)
        {
            // For a player whose IsAlien is set, counts come from the base's ResourcesToBeRobbed
            // rather than its stored amounts. The same choice is made per type below.
            if (BaseView2.ShownPlayer.IsAlien)
            {
                return BaseView2.ShownBase.ResourcesToBeRobbed.GetQuantityByCategory(_category);
            }
            else
            {
                return BaseView2.ShownBase.EntitiesCountByCategoryOnBase(_category);
            }
        }
        else if (_resource == EntityType.Worker)
        {
            return BaseView2.ShownBase.FreeWorkers;
        }
        else if (_resource == EntityType.Energy)
        {
            return BaseView2.ShownBase.FreeEnergy;
        }
        else
        {
            if (BaseView2.ShownPlayer.IsAlien)
            {
                return BaseView2.ShownBase.ResourcesToBeRobbed.GetQuantityInEntityType(_resource);
            }
            else
            {
                return BaseView2.ShownBase.EntitiesCountOnBase(_resource);
            }
        }
    }

    /// <summary>
    /// Full control sees every count. Access above NONE sees only category totals and types that
    /// are not user storable. No base, or NONE, shows UnknownCount.
    /// </summary>
    private bool EnoughAccess
    {
        get
        {
            if (BaseView2.ShownBase == null)
            {
                return false;
            }
	        if(BaseView2.ShownBase.AccessLevel == Result.ObtainedAccessLevel.FULL_CONTROLL)
	        {
		        return true;
	        }
            if (BaseView2.ShownBase.AccessLevel > Result.ObtainedAccessLevel.NONE)
            {
                if (_resource == EntityType.None || !Entity.IsUserStorable(_resource))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    private void UpdateIndissolable()
    {
        if (!_indissolable)
        {
            return;
        }
        if (_indissolableCount.IsChanging)
        {
            _indissolableCount.Update();
            UpdateView();
            // Only the up parent is null-checked, so both indicator parents must be assigned
            // together.
            if (_changingUpParent != null)
            {
                // Comparing the current value to the target picks the indicator. A rising value
                // shows the up parent and hides the down one, and a falling value does the
                // reverse.
                var up = _indissolableCount.IntValue < _indissolableCount.IntTargetValue;
                _changingUpParent.SetActive(up);
                _changingDownParent.SetActive(!up);
            }
        }
        else
        {
            if (_changingUpParent != null)
            {
                _changingUpParent.SetActive(false);
                _changingDownParent.SetActive(false);
            }
        }
    }

    private void UpdateIndissolableTarget()
    {
        if (BaseView2.ShownBase == null)
        {
            return;
        }
        // The first call after enable or a data update passes true; later timed calls pass false.
        // Without a shown base, the target is left as it was.
        _indissolableCount.SetTargetValue(CalcTargetCount(), !_inited);
        _inited = true;
    }
}
