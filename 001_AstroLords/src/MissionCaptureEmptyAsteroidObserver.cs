/*
 * Shows a capture-empty-asteroid mission row with an arrival countdown and a return button that is
 * visible only while the mission is moving to its destination. OnUpdate is hooked to the
 * once-a-second timer from Init to Dealloc and also runs on each data change.
 */
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using UnityEngine;

public class MissionCaptureEmptyAsteroidObserver : BaseRecursiveDataTypeObserverBehaviour<CaptureEmptyAsteroidInfo>
{
    [SerializeField]
    private UILabel _timeLeft;

    [SerializeField]
    private GameObject _returnButton;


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

    protected override void DataHasChanged(string key, CaptureEmptyAsteroidInfo data)
    {
        base.DataHasChanged(key, data);

        OnUpdate();

        if (_returnButton != null)
        {
            _returnButton.SetActive(data.status == CaptureEmptyAsteroidStatus.MOVING_TO_DESTINATION);
        }
    }

    private string ConvertValue(object objValue)
    {
        // Only the hours, minutes and seconds of the value are printed, so a span of 26 hours
        // shows as 02:00:00.
        return string.Format("{0:HH:mm:ss}", objValue);
    }

    private void OnUpdate()
    {
        if (GetData == null)
        {
            return;
        }

        // Canceled missions count down too, but only until nextUpdateDate.
        if (GetData.isInProgress || GetData.canceled)
        {
            if (AppUtils.serverTick < GetData.nextUpdateDate)
            {
                _timeLeft.text = ConvertValue(new System.DateTime().Add(DateUtils.Substract(AppUtils.dateByTimestamp(GetData.arrivalDate), AppGlobalVariables.ShownTime)));
            }
        }
    }
}
