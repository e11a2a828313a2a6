/*
 * Drives the counter-espionage popup from its CounterEspionagePopUpData. On each data change it
 * records the selected base, refreshes the cooldown timer and shows the send button only when
 * spies are chosen. A once-a-second timer subscription, held while enabled, keeps the remaining
 * banish cooldown label current. The slider buttons step the spy count, and sending creates the
 * counter-espionage through the diplomacy service and closes every popup.
 */
using System;
using System.Linq;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.Utilities;
using UnityEngine;

public class CounterEspionagePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<CounterEspionagePopUpData>
{
    [SerializeField] private GameObject _timeObject;
    [SerializeField] private UILabel _timelabel;
    [SerializeField] private GameObject _btnSendSpies;

    public override void OnEnable()
    {
        base.OnEnable();
        SingleTimer.Instance.OnceASecond += Timer_OnceASecond;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        SingleTimer.Instance.OnceASecond -= Timer_OnceASecond;
    }

    /// <summary>
    /// The current base is copied to previousSelectedBase on each change. The timer is refreshed at
    /// once so the cooldown label does not wait up to a second.
    /// </summary>
    protected override void DataHasChanged(string key, CounterEspionagePopUpData data)
    {
        base.DataHasChanged(key, data);
        data.previousSelectedBase = data.currentBase;
        Timer_OnceASecond();
        GameObjectUtils.setActive(_btnSendSpies, data.spies > 0);
        SetValueToListener(data, gameObject);
    }

    public void OnSendCounterEspionageClick()
    {
        BaseService<DiplomacyService>.instance.CreateCounterEspionage(GetData.currentBase.id, GetData.spies, GetData.interactingUserName, null);
        PopUpController.Instance.closeAllPopups();
    }

    /// <summary>
    /// The time block is hidden while no cooldown remains; otherwise the remaining time is
    /// formatted for the label.
    /// </summary>
    void Timer_OnceASecond()
    {
        if (Data == null) return;
        long time = EspionageRemainngTime;
        _timeObject.SetActive(time > 0); 
        if (time <= 0) return;
        _timelabel.text = DateUtils.getTimeDate(AppUtils.timeByTimestampWithoutZone(Math.Max(0, time)));
    }

    /// <summary>
    /// The remaining time is the last banish attempt plus the configured cooldown minus the current
    /// server tick. With attempt 1000, cooldown 600 and tick 1300, the result is 300; at tick 1700
    /// or later it is zero or negative, so the timer is hidden.
    /// </summary>
    private long EspionageRemainngTime
    {
        get {
            return GetData.banishAttemptDate + ConfigController.Instance.getConfig<DiplomacyConfig>().espionageBanishCooldownInterval - AppUtils.serverTick;
        }
    }

    /// <summary>
    /// The spies setter clamps, so pressing at the upper limit leaves the count unchanged.
    /// </summary>
    public void OnSliderIncrease()
    {
        if (GetData == null) return;
        GetData.spies++;
        UpdateData();
    }

    /// <summary>
    /// The spies setter clamps at zero, so pressing again at zero leaves the count unchanged.
    /// </summary>
    public void OnSliderDecrease()
    {
        if (GetData == null) return;
        GetData.spies--;
        UpdateData();
    }
}
