/*
 * Shows one cyborg transport mission while it is under way. Each data change pushes the data to
 * listeners and shows the return button only while the transport is moving to its destination. It
 * also prints the arrival date. Init adds a once-a-second timer handler, and Dealloc removes it;
 * between those calls the handler refreshes the countdown label.
 */
using System;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using UnityEngine;

public class MissionCyborgTransportationInProgress : BaseRecursiveDataTypeObserverBehaviour<CyborgsTransportationInfo>
{
	[SerializeField] private GameObject _returnButton;
    [SerializeField] private UILabel _timeLeft;
    [SerializeField] private UILabel _arivalDateTime;

    public override void Init()
    {
        // This subscription must be matched by the removal in Dealloc. Otherwise OnUpdate keeps
        // firing after teardown.
        SingleTimer.Instance.OnceASecond += OnUpdate;
        base.Init();
    }

    public override void Dealloc()
    {
        _timeLeft = null;
        SingleTimer.Instance.OnceASecond -= OnUpdate;
        base.Dealloc();
    }

	protected override void DataHasChanged(string key, CyborgsTransportationInfo data)
	{
		base.DataHasChanged(key, data);
		SetValueToListener(data, gameObject);

		if (_returnButton != null)
		{
			_returnButton.SetActive(data.status == CyborgsTransportationStatus.MOVING_TO_DESTINATION);
		}

        if (_arivalDateTime != null)
        {
            // Prints the day, short month name, year, two spaces, then the 24-hour time.
            _arivalDateTime.text = string.Format("{0:dd MMM yyyy  HH:mm:ss}", AppUtils.dateByTimestamp(data.arrivalDate));
        }
    }

    private string ConvertValue(object objValue)
    {
        // Only hours, minutes and seconds are printed, so any whole days of the span do not
        // appear.
        return string.Format("{0:HH:mm:ss}", objValue);
    }

    private void OnUpdate()
    {
        // The countdown is refreshed only while the mission is in progress and the server tick is
        // still before nextUpdateDate.
        if (GetData.isInProgress && AppUtils.serverTick < GetData.nextUpdateDate)
        {
            // The span between the arrival date and ShownTime is added to default(DateTime), which
            // is midnight, so the span can be printed as a clock time.
            _timeLeft.text = ConvertValue(new DateTime().Add(DateUtils.Substract(AppUtils.dateByTimestamp(GetData.arrivalDate), AppGlobalVariables.ShownTime)));
        }
    }
}
