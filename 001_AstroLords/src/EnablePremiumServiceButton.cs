/*
 * Shows and toggles whether one durable premium service is active or suspended, using a checkbox,
 * a slider or both, for a service tied either to a lord or to a base. Init stores the owner id,
 * subscribes to the whole premium service collection and to the matching service, and then draws
 * the widgets. UpdateData is the observer callback. It picks up a service that appears later and
 * rewrites the widget state, with _sliderProgrammaticalChange set so that the slider events it
 * causes are not taken as user input. Clicks and slider moves both go through TrySetEnabled.
 * Destroy undoes the subscriptions made by Init and must be paired with it.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Base;
using AstroLords.Premium;
using Assets.Scripts.Base.Logic;

public abstract class EnablePremiumServiceButton : MonoBehaviour, IObserver
{
	[SerializeField] private UICheckbox _activeCheckbox;
	[SerializeField] private UISlider _activeSlider;

	private DurablePremiumService _observedService;
	private long _lordId;
    private long _baseId;
    private bool _isBaseRrelated;
	private bool _isInited;

	private bool _sliderProgrammaticalChange;

	protected abstract string GetObservedServiceName();

    public bool IsInited
    {
        get
        {
            return _isInited;
        }
    }

    public long BaseId
    {
        get
        {
            return _baseId;
        }
    }

    public long LordId
    {
        get
        {
            return _lordId;
        }
    }

    public void Init(long Id, bool isBaseRelated)
    {
        _isBaseRrelated = isBaseRelated;
        // Only the owner kind being used gets the real id and the other gets -1, so in
        // GetObservedService only the matching id check is meant to succeed. For example, Init(42,
        // true) gives BaseId 42 and LordId -1.
        _lordId = (isBaseRelated ? -1 : Id);
        _baseId = (isBaseRelated ? Id : -1);
		
        // Subscribing to the whole collection means UpdateData runs when a service is added later,
        // for example right after it is bought.
        BaseModel.PremiumServices.AddObserver(this);
		
		_observedService = GetObservedService();
		if (_observedService != null)
		{
			_observedService.AddObserver(this);
		}
		// The widgets are drawn while _isInited is still false, so OnSliderChanged ignores any
		// slider event raised during this first draw.
		UpdateData(null);
		_isInited = true;
	}

	void Awake()
	{
		_sliderProgrammaticalChange = true;	//avoiding on change event while awaking
	}

	void Start()
    {
		// The flag set in Awake is cleared only one frame after Start, so slider change events
		// raised during the first frame are not treated as user input.
		MonoBehaviourInstance.ExecuteAtNextFrame(() => { _sliderProgrammaticalChange = false; });
	}

	public void Destroy()
	{
		// This guard makes repeated calls harmless, for example OnDisable running without a
		// matching Init, so observers are never removed twice.
		if (!_isInited) return;
		_isInited = false;

		BaseModel.PremiumServices.RemoveObserver(this);

		if (_observedService != null)
        {
            _observedService.RemoveObserver(this);
		    _observedService = null;
        }
    }

    private DurablePremiumService GetObservedService()
    {
		var services = BaseModel.PremiumServices.GetServices(GetObservedServiceName());
		foreach (var service in services)
		{
			var durable = service as DurablePremiumService;
			if (durable == null) continue;

			// Services that are not durable are skipped. The first durable service whose owner id
			// matches wins, in the order the collection returns them.
			if (durable is LordRelatedPremiumService && (durable as LordRelatedPremiumService).LordId == LordId) return durable;
            if (durable is BaseRelatedPremiumService && (durable as BaseRelatedPremiumService).BaseId == BaseId) return durable;
		}
        return null;
	}

    protected virtual void ShowBuyProposition()
    {
		PremiumServicesView.ShowBuyServiceProposition(string.Empty, GetObservedServiceName());
	}

    private void OnClick()
    {
        var service = GetObservedService();
        // A missing service counts as disabled, so a click asks to enable it, and TrySetEnabled
        // then offers the purchase.
        var serviceIsEnabled = service != null && !service.IsSuspended;
        TrySetEnabled(!serviceIsEnabled);
	}

    private void OnSliderChanged()
    {
	    if (_sliderProgrammaticalChange || !_isInited) return;

		// Slider position 0 means active and 1 means suspended, matching the values UpdateData
		// writes.
		bool enabled = _activeSlider.IntValue() == 0;
		TrySetEnabled(enabled);
    }

    private void TrySetEnabled(bool enabled)
    {
        var service = GetObservedService();
        if (service == null)
        {
			if (enabled)
            {
				ShowBuyProposition();
            }
        }
        else
        {
            var suspended = !enabled;
            // A request is sent only when the state actually differs, and !service.IsSuspended
            // here equals the wanted suspended value.
            if (service.IsSuspended != suspended)
            {
                PremiumServicesController.Instance.ChangeSuspendState(service.Id, !service.IsSuspended, null);
            }
        }

		// The widgets are redrawn at once from the service's current IsSuspended value.
		UpdateData(null);
	}

    public void UpdateData(IObservable data)
    {
		_sliderProgrammaticalChange = true;
		// This lazily subscribes to a service that did not exist when Init ran.
		if (_observedService == null)
		{
			_observedService = GetObservedService();
			if (_observedService != null)
			{
				_observedService.AddObserver(this);
			}
		}
		var service = GetObservedService();
		if (service == null)
		{
			// With no service, both widgets show the off position: unchecked, and the slider at 1.
			if (_activeCheckbox != null) _activeCheckbox.isChecked = false;
            if (_activeSlider != null) _activeSlider.sliderValue=1;
		}
        else
        {
		    if (_activeCheckbox != null) _activeCheckbox.isChecked = !service.IsSuspended;
		    if (_activeSlider != null) _activeSlider.sliderValue = service.IsSuspended? 1 : 0;
        }
		_sliderProgrammaticalChange = false;
	}
}
