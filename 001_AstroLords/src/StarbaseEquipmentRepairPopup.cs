/*
 * Shows the repair cost and duration of one starbase equipment item and sends the repair request.
 * Show chooses its path by UI mode. Without the mobile UI, it passes a StarbaseRepairPopUpInfo to
 * the popup controller and Init is not called. With the mobile UI, it opens the popup and fills it
 * through Init, which also stores the equipment that OnRepairPressed later sends.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.UI.Hangar.Domain.Starbase;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using AstroLords.Base.Buildings;
using AstroLords.Buildings.View;
using AstroLords.Base.Buildings.Starbase;

public class StarbaseEquipmentRepairPopup : MonoBehaviour
{
    [SerializeField] UISprite _ico;
    [SerializeField] ResourceRequirementView _creditsRequired;
    [SerializeField] ResourceRequirementView _mineralsRequired;
    [SerializeField] ResourceRequirementView _energyRequired;
    [SerializeField] ResourceRequirementView _workersRequired;
    [SerializeField] RequirementView _timeRequired;
    [SerializeField] WaitingArrowWithBlackout _repairWaiting;
    /// <summary>
    /// Set only by Init.
    /// </summary>
    private IReadonlyStarbaseEquipmentModel _equipment;

    public static void Show(IReadonlyStarbaseEquipmentModel equipment)
    {
        if (!AppGlobalVariables.MobileUI)
        {
            PopUpController.Instance.showPopUpWithData("Hangar/RadarCannonsRepairPopup", new object[] { new StarbaseRepairPopUpInfo(equipment) });
            return;
        }

        StarbaseEquipmentRepairPopup popup = PopUpController.Instance.showPopUp("Hangar/RadarCannonsRepairPopup").GetComponent<StarbaseEquipmentRepairPopup>();
        popup.Init(equipment);
    }

    private void Init(IReadonlyStarbaseEquipmentModel equipment)
    {
        _ico.spriteName = equipment.Ico;
        _equipment = equipment;
        _creditsRequired.UpdateResourceRequirement(EntityType.Credits, equipment.repairRequirementInfo.credits);
        _mineralsRequired.UpdateResourceRequirement(EntityType.Minerals, equipment.repairRequirementInfo.minerals);
        _energyRequired.UpdateResourceRequirement(EntityType.Energy, equipment.repairRequirementInfo.energy);
        _workersRequired.UpdateResourceRequirement(EntityType.Worker, equipment.repairRequirementInfo.workers);
        _timeRequired.UpdateRequirement(equipment.GetRepairDuration().ToDayHourMinutesSecondsString(3), true, true);
    }

    public void OnClosePopupPressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnRepairPressed()
    {
        _repairWaiting.ShowWaiting();
        // The request carries a flag for whether the item is a cannon, plus the shown base, the
        // shown player and the item's index. It relies on Init having set _equipment.
        StarbaseController.SendRepairEqipment((_equipment is IReadonlyStarbaseCannonModel), BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, _equipment.index, delegate(CommandData responseData, CommandData requestData) {
            // The waiting overlay is hidden on every response. The popup closes only on success,
            // so a failed repair leaves it open for another attempt.
            _repairWaiting.Hide();
            if (!NetworkCommandsProcessor.GetSuccess(responseData))
            {
                return;
            }
            PopUpController.Instance.closePopup();                
        });
    }
}
