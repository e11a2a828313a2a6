/*
 * Keeps a filter checkbox in sync with the shared mission filter flags and reports user clicks
 * back through the UI message receiver, passing itself so the receiver can read listenFlags and
 * isChecked.
 */
using AstroLords.Domain.Missions;
using UnityEngine;

/// <summary>
/// Updates filter type.
/// </summary>
[RequireComponent(typeof(UICheckbox))]
public class MissionFilterObserver : BaseDataTypeObserverBehaviour<FilterMissionFlags>
{
    // Filter flags to listen.
    [SerializeField]
    private FilterMissionFlags[] _listenFlags;

    // Cache.
    private UICheckbox _checkbox;

   
    public override void Init()
    {
        _checkbox = GetComponent<UICheckbox>();
        base.Init();
        _checkbox.eventReceiver = gameObject;
        _checkbox.functionName = "OnFilterMissionChange";
    }

    public override void Dealloc()
    {
        _checkbox.eventReceiver = null;
        _checkbox = null;
        base.Dealloc();
    }

    public FilterMissionFlags[] listenFlags
    {
        get { return _listenFlags; }
    }

    public bool isChecked
    {
        get { return _checkbox.isChecked; }
    }

    // Called when data has changed.
    protected override void DataHasChanged(string key, FilterMissionFlags data)
    {
        // The receiver is detached while the state is set from data, so this change doesn't reach
        // OnFilterMissionChange.
        _checkbox.eventReceiver = null;

        // The box is checked when the data contains every listened flag, or equals All; e.g.
        // listening to A and B, data A|B checks it and A alone doesn't. With no listened flags it
        // is always checked.
        bool check = true;
        foreach (FilterMissionFlags flag in _listenFlags)
        {
            check = check && (data & flag) != 0;
        }
        _checkbox.isChecked = check || data == FilterMissionFlags.All;

        _checkbox.eventReceiver = gameObject;

        base.DataHasChanged(key, data);
    }

    // Called when checkbox checked/unchecked.
    private void OnFilterMissionChange(bool isChecked)
    {
        // The checkbox's function name is reused as the message name.
        AppFacade.UiSendMessageReceiver.SendMessage(_checkbox.functionName, this);
    }
}
