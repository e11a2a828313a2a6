/*
 * Renders one starbase radar slot. Init stores the read-only radar model and prints its radius,
 * and Update polls the model every frame to show either the radius or the repair controls of a
 * broken radar. Only the repair click handler is wired, in Start, and it is removed in OnDestroy.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class StarBaseRadarItemUI : MonoBehaviour
{
    [SerializeField]
    UILabel _radiusLabel;
    [SerializeField]
    GameObject _radiusGO;

    [SerializeField] UIEventListener _repairBtn;
    [SerializeField] GameObject _finishRepairingBtn;
    [SerializeField] UISlider _repairProgressbar;
    [SerializeField] UILabel _repairTimeLabel;
    
    IReadonlyStarbaseRadarModel data;
    long _endRepairingTime;

    long _startRepairingTime;

    void Start()
    {
        if (_repairBtn != null)
            _repairBtn.onClick += OnRepairClick;
    }

    void OnDestroy()
    {
        if (_repairBtn != null)
            _repairBtn.onClick -= OnRepairClick;
    }

    public void Init(IReadonlyStarbaseRadarModel radarData)
    {
        data = radarData;
        // Only the radius is set here; the broken and repairing state is picked up by Update.
        _radiusLabel.text = radarData.radarRadius.ToString();
        
    }
    
    void Update()
    {
        if (data.broken)
        {
            _radiusGO.SetActive(false);
            _repairProgressbar.gameObject.SetActive(data.repairing);
            _repairBtn.gameObject.SetActive(!data.repairing && BaseView2.ShownBase.FullControl);
            // Unlike the repair button, the finish button depends on whether an alien base is
            // shown, not on the access level.
            _finishRepairingBtn.SetActive(data.repairing && !AppGlobalVariables.getUIStrategy.isAlienBaseShowed);

            _endRepairingTime = data.GetEndRepairingTime;
            _startRepairingTime = data.GetStartRepairingTime;

            if (!data.repairing)
            {
                return;
            }
            // Remaining time is the end time minus the server tick, clamped at zero and treated as
            // milliseconds. Progress is elapsed time over total time, clamped to 0..1, so 1500 of
            // 3000 ms gives 0.5.
            _repairTimeLabel.text = DateUtils.getTimeDate(new System.DateTime().Add(
                new System.TimeSpan(System.Math.Max(0L, _endRepairingTime - AppGlobalVariables.ServerTick) * System.TimeSpan.TicksPerMillisecond)));
            long curTime = AppUtils.serverTick - _startRepairingTime;
            long workTime = _endRepairingTime - _startRepairingTime;
            _repairProgressbar.sliderValue = Mathf.Clamp01((float) curTime/workTime);
        }
        else
        {
            _repairProgressbar.gameObject.SetActive(false);
            _repairBtn.gameObject.SetActive(false);
            _finishRepairingBtn.SetActive(false);
            
            _radiusGO.SetActive(true);
        }
    }

    public void OnClick()
    {
        StarbaseEquipmentInfoPopup.Show(data);
    }

    void OnRepairClick(GameObject sender)
    {
        // Both repair actions require full control of the shown base.
        if (BaseView2.ShownBase.AccessLevel != AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL)
        {
            return;
        }
        StarbaseEquipmentRepairPopup.Show(data);
    }

    void OnFinishRepairingClick()
    {
        if (BaseView2.ShownBase.AccessLevel != AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL)
        {
            return;
        }
        HangarUiController.OnFinishRadarRepairing(data, BaseView2.ShownBaseId);
    }

}
