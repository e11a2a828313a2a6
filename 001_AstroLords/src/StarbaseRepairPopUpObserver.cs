/*
 * Repair popup for one starbase radar or cannon. On each data change it pushes the data to
 * listeners and lights an alarm for each resource the shown base lacks: credits, minerals, energy
 * or workers. It also prints the repair time. RepairEquipment closes the popup and then sends a
 * radar or cannon repair request through HangarService, unless an alien base is shown.
 */
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Hangar.Domain.Starbase;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class StarbaseRepairPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<StarbaseRepairPopUpInfo>
{
    [SerializeField] private GameObject _creditAlarmSprite;
    [SerializeField] private GameObject _mineralAlarmSprite;
    [SerializeField] private GameObject _energyAlarmSprite;
    [SerializeField] private GameObject _workerAlarmSprite;
    [SerializeField] private UILabel _requiredDuration;

    protected override void DataHasChanged(string key, StarbaseRepairPopUpInfo data)
    {
        base.DataHasChanged(key, data);
        SetValueToListener(data, gameObject);
        // The alarm shows only when the free amount is strictly below the requirement. For
        // example, 300 free credits against 500 needed lights it, while 500 against 500 does not.
        _creditAlarmSprite.SetActive(BaseView2.ShownBase.FreeEntitiesCountOnBase(EntityType.Credits) < data.EquipmentInfo.repairRequirementInfo.credits);
        _mineralAlarmSprite.SetActive(BaseView2.ShownBase.FreeEntitiesCountOnBase(EntityType.Minerals) < data.EquipmentInfo.repairRequirementInfo.minerals);
        _energyAlarmSprite.SetActive(BaseView2.ShownBase.FreeEntitiesCountOnBase(EntityType.Energy) < data.EquipmentInfo.repairRequirementInfo.energy);
        _workerAlarmSprite.SetActive(BaseView2.ShownBase.FreeEntitiesCountOnBase(EntityType.Worker) < data.EquipmentInfo.repairRequirementInfo.workers);
        _requiredDuration.text = data.GetRepairTime.ToString("HH:mm:ss");
    }

    public void RepairEquipment(StarbaseRepairPopUpInfo equipment)
    {
        // The popup closes first, so it closes even when the repair is skipped below.
        PopUpController.Instance.closePopup();

        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        // The equipment index identifies which radar or cannon on the shown base is repaired.
        if (equipment.isRadarInfo)
        {
            HangarService.Instance.RepairRadar(BaseView2.ShownBaseId, equipment.EquipmentInfo.index);
        }
        else
        {
            HangarService.Instance.RepairCannon(BaseView2.ShownBaseId, equipment.EquipmentInfo.index);
        }
    }
}
