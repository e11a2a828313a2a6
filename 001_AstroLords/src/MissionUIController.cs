/*
 * Turns input on the missions screen into model changes, followed by the controller's recompute
 * calls. Filter toggles and tabs edit filterMissionFlag and then call applyFilterMissions. Paging
 * buttons set the page and refresh only when the clamped page actually changes. Sort clicks swap
 * the view's active sort header. The class also keeps a list of mission ids selected for deletion,
 * in step with a select-all checkbox, and opens popups for espionage, attacks, assistance,
 * captains and battle replays.
 */
using System;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Configs;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using AstroLords.Services;

using LitJson;
using UnityEngine;

using AstroLords.UI;
using AstroLords.UI.Missions;

using Battle;

using AstroLords.Player;
using AstroLords.UI.Profile;

using Debug = UnityEngine.Debug;

public class MissionUIController : BaseInternalController<MissionController>
{
    [SerializeField]
    private UnicalUIToggleSectionBehaviour _missionsToogleBehaviour = null;

    /// <summary>
    /// Ids of missions marked for deletion. The list is emptied after each delete and when
    /// select-all is unchecked.
    /// </summary>
    public List<string> MissionsListToDelete = new List<string>();

    [SerializeField]UICheckbox _allMissionsToDelete;

    public override void Init()
    {
        base.Init();
        // The page setter ignores values until filterMissions exists, so this deferred reset takes
        // effect only if filtering has run by the next frame.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            controller.model.page = 1;
            controller.applyPageMissions();
        });
    }

    public void OnEspionageBtn(string userName)
    {
        DiplomacyController.showEspionageByUserName(userName, PlayerType.USER, false, null);
    }

    public void OnAttackBtn(string userName)
    {
        DiplomacyRelationInfo relation = BaseService<DiplomacyService>.instance.getRelation(userName, PlayerType.USER);
        // If there is no diplomacy relation with the user, no popup is opened.
        if (relation != null)
        {
            SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(relation.getUserName, relation.playerType));
        }
    }

    public void OnAssistanceClick(RobberyMissionInfo mission)
    {
        ShowJoinMissionWindow(mission);
    }

    /// <summary>
    /// Builds an assistance popup aimed at the robbed base and carries the mission id with it.
    /// </summary>
    public static void ShowJoinMissionWindow(RobberyMissionInfo mission)
    {
        List<AstroLords.Domain.Base.BaseInfo> baseInfos = new List<AstroLords.Domain.Base.BaseInfo>();
        baseInfos.Add(mission.destination.destinationBase);
        MissionAttackPopUpInfo popupInfo = new MissionAttackPopUpInfo(mission.userName, GoalInfo.AssistanceGoal, baseInfos, mission.id);
        SendMissionWithCaptainsPopup.Show(popupInfo);
    }

    public void OnFilterMissionChange(MissionFilterObserver observer)
    {
        if (controller == null)
        {
            return;
        }

        FilterMissionFlags newFilter = controller.model.filterMissionFlag;

        // All is first expanded into Current plus every other enum value. After that, unchecking
        // one flag leaves all the others set, and the result no longer equals All, so
        // applyFilterMissions uses its bitwise rules.
        if (newFilter == FilterMissionFlags.All)
        {
            newFilter = FilterMissionFlags.Current;
            
            foreach (FilterMissionFlags val in Enum.GetValues(typeof(FilterMissionFlags)))
            {
                if (val == FilterMissionFlags.All)
                {
                    continue;
                }
                newFilter = newFilter | val;
            }
        }

        // A checked observer sets each of its flags, and an unchecked one clears them.
        foreach (FilterMissionFlags listenFlag in observer.listenFlags)
        {
            if (observer.isChecked)
            {
                newFilter = newFilter | listenFlag;
            }
            else
            {
                newFilter = newFilter & ~listenFlag;
            }
        }

        controller.model.filterMissionFlag = newFilter;
        controller.applyFilterMissions();
    }

    /// <summary>
    /// Activations are applied before deactivations, so a flag in both lists ends up cleared.
    /// Unlike filter toggles, All is not expanded here.
    /// </summary>
    public void OnMissionTabClick(MissionTab tab)
    {
        FilterMissionFlags newFilter = controller.model.filterMissionFlag;
        foreach (FilterMissionFlags flag in tab.FlagsToActivate)
        {
            newFilter = newFilter | flag;
        }

        foreach (FilterMissionFlags flag in tab.FlagsToDeactivate)
        {
            newFilter = newFilter & ~flag;
        }

        controller.model.filterMissionFlag = newFilter;
        controller.applyFilterMissions();
    }

    public void onNextPageClick()
    {
        int prevValue = controller.model.page;
        // The setter clamps the value to the last page, so clicking on the last page changes
        // nothing and skips the refresh.
        controller.model.page = controller.model.page + 1;
        if (prevValue != controller.model.page)
        {
            controller.applyPageMissions();
        }
    }

    public void onPreviousPageClick()
    {
        int prevValue = controller.model.page;
        controller.model.page = controller.model.page - 1;
        if (prevValue != controller.model.page)
        {
            controller.applyPageMissions();
        }
    }

    public void onLastPageClick()
    {
        int prevValue = controller.model.page;
        // The setter clamps this to maxPages.
        controller.model.page = Int32.MaxValue;
        if (prevValue != controller.model.page)
        {
            controller.applyPageMissions();
        }
    }

    public void onFirstPageClick()
    {
        int prevValue = controller.model.page;
        // The setter clamps 0 up to 1.
        controller.model.page = 0;
        if (prevValue != controller.model.page)
        {
            controller.applyPageMissions();
        }
    }
    public void onInputPage(string pageNumber)
    {
        int page;
        // Text that is not a number is ignored. Any number is clamped by the setter, and the page
        // is always refreshed.
        if (!Int32.TryParse(pageNumber, out page))
        {
            return;
        }
        controller.model.page = page;
        controller.applyPageMissions();
    }

    public void OnMissionSortClick(GameObject data)
    {
        MissionSortBahaviour sortBehaviour = data.GetComponent<MissionSortBahaviour>();
        if(sortBehaviour == null)
        {
            return;
        }
        bool forward = sortBehaviour.Forward;
        // Clicking the active header again flips its direction. A different header keeps the
        // direction it last had.
        if (controller.view.sortBehaviour == sortBehaviour)
        {
            forward = !forward;
        }
        sortBehaviour.Forward = forward;
        controller.view.sortBehaviour = sortBehaviour;
        controller.applyPageMissions();
    }

   
    public void OnInspectAlienBase(EspionageMissionInfo mission)
    {
        EspionagePopUpBehaviour.WatchPlayerBase(mission.destination.username, mission.destination.destinationBase.id);
    }

    public void OnGeneralClick(MissionResutLordInfo lord)
    {
        CaptainPopup.ShowPopup(lord);
    }

    public void OnGeneralInProgressClick(ExtendedLordInfo lord)
    {
        CaptainPopup.ShowPopup(lord);
    }

    public void OnMissionResultClick(MissionWithResult mission)
    {
        PopUpController.Instance.showPopUpWithData("Missions/attack_results_pop_up", new MissionResultPopUpInfo(mission));
    }

    public void OnSaveBattleRepeatClick(MissionResultPopUpInfo data)
    {
        RepeatInfo repeatInfo = new RepeatInfo(data.BattleId, string.Empty);
        PopUpController.Instance.showPopUpWithData("Profile/ProfileSaveRepeatPopUp", repeatInfo);
    }

    public void OnPlayBattleRepeatClick(MissionResultPopUpInfo missionInfo)
    {      
        string transporterInfo = string.Empty;
        BattleRepeatController.Instance.PlayBattleRepeatRequest(missionInfo.BattleId, transporterInfo, null);
    }

    public void SaveBattleRepeat(RepeatInfo data)
    {        
        AppService.ProfileService.SaveBattleRepeat(data.id, data.name);
    }

    public void ChangeStateToDeleteMission(string id)
    {        
        // Toggles the id. Removing an id also unticks select-all, because the selection is no
        // longer complete.
        if (!MissionsListToDelete.Contains(id))
        {
            MissionsListToDelete.Add(id);
        }
        else
        {
            MissionsListToDelete.Remove(id);
            _allMissionsToDelete.isChecked = false;

        }        
    }
    //call from controls for preventing deselect all checkboxes while using selectAllCheckbox
    private void ChangeStateToDeleteMission(string id, bool needToAdd)
    {
        // Only adds ids and never unticks select-all. The rows that select-all ticks go through
        // this overload, so they do not undo it.
        if (needToAdd && !MissionsListToDelete.Contains(id))
        {
            MissionsListToDelete.Add(id);
        }
    }
    public void DeleteMissionsInUIController(GameObject go)
    {
        // All selected ids go to the controller in one removal. The list is then emptied and
        // select-all is unticked.
        controller.RemoveMissions(MissionsListToDelete);
        MissionsListToDelete.Clear();
        DeselectAllMissions();
    }

    private void DeselectAllMissions()
    {
        _allMissionsToDelete.isChecked = false;
    }

    public void SelectAllCheckboxInMissions(GameObject go)
    {
        // Finds the row observers present in the scene, so each row's checkbox can be set to
        // match.
        var allMissionsCheckboxes = FindObjectsOfType(typeof(MissionDataListObserverBehaviour)) as MissionDataListObserverBehaviour[];
        
        // isChecked already holds the new state here. Unchecked clears the list and unticks every
        // row.
        if (!_allMissionsToDelete.isChecked)
        {
            Debug.Log("removeall");
            MissionsListToDelete.Clear();
            foreach (var allMissionsCheckbox in allMissionsCheckboxes)
            {
                allMissionsCheckbox.SelectAllCheckboxInMissions(false);
            }            
        }
        else
        {            
            // Only missions on the current page that can be deleted are added: finished
            // explorations, and other missions whose result is not IN_PROGRESS.
            foreach (MissionInfo mission in controller.model.pageMissions)
            {
                if (mission is ExplorationMissionInfo)
                {
                    if ((mission as ExplorationMissionInfo).status == ExplorationMissionStatus.FINISHED)
                    {
                    ChangeStateToDeleteMission(mission.id, true);
                    }
                }
                else
                {
                    if (mission.resultStatus != MissionResultStatus.IN_PROGRESS)
                    {
                    ChangeStateToDeleteMission(mission.id, true);
                    }
                }
            }            
            foreach (var oneOfSeveralCheckboxes in allMissionsCheckboxes)
            {
                oneOfSeveralCheckboxes.SelectAllCheckboxInMissions(true);
            }

           
        }
    }
}
