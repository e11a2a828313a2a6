/*
 * Shows the countdown for a counter-espionage mission on an ally, together with the button that
 * rejects it. A once-a-second timer handler, subscribed in Init and removed in Dealloc, refreshes
 * the label while the result is unknown and the next update time hasn't passed.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Base;
using UnityEngine;

public class UnionCounterEspionageInProgressObserver : BaseRecursiveDataTypeObserverBehaviour<CounterEspionageOnAllyMissionInfo>
{
    [SerializeField]
    private UILabel _timeLeft;
	[SerializeField]
	private GameObject _rejectButton;
    public override void Init()
    {
        SingleTimer.Instance.OnceASecond += OnUpdate;
        base.Init();
    }

    public override void Dealloc()
    {
        _timeLeft = null;
        SingleTimer.Instance.OnceASecond -= OnUpdate;
        base.Dealloc();
    }

    protected override void DataHasChanged(string key, CounterEspionageOnAllyMissionInfo data)
    {
        base.DataHasChanged(key, data);
		// Refreshes the label at once, so new data doesn't wait for the next timer tick.
		OnUpdate();

		if(_rejectButton != null)
		{
			// Rejecting is offered only while the mission is moving to its destination.
			GameObjectUtils.setActive(_rejectButton, data.status == CounterEspionageStatus.MOVING_TO_DESTINATION);
		}
    }

    private void OnUpdate()
    {
        if (GetData == null) { return; }
        if (GetData.resultStatus == MissionResultStatus.IN_PROGRESS)
        {
			if (AppUtils.serverTick < GetData.nextUpdateDate)
			{
				_timeLeft.text = DateUtils.getTimeDate (((new System.DateTime ()).Add (DateUtils.Substract (AppUtils.dateByTimestamp (GetData.arrivalDate), AppGlobalVariables.ShownTime))));
			}
        }
    }
}
