/*
 * Detail popup for one learned science. On each data change it derives a display state with
 * stateByScience, turns on the matching footer, and sizes the background by whether the max level
 * is reached. It fills the requirement groups for linked sciences, skill points and deuterium.
 * Game masters also get a debug-learn button that asks ScienceService to learn the science and
 * then closes the popup.
 */
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.UI.Science;
using Assets.Scripts.AstroLords.Config;
using System.Collections.Generic;
using UnityEngine;

public class ScienceInfoPopUp : BaseRecursiveDataTypeObserverBehaviour<ScienceInfo>
{
    /// <summary>
    /// Background y scale at max level, when the next-level footer is hidden. WITH_FOOTER_SCALE is
    /// used for every lower level.
    /// </summary>
    private const float NO_FOOTER_SCALE = 406f;
    private const float WITH_FOOTER_SCALE = 550f;

    [SerializeField] private GameObject _objFooterNeeds;
    [SerializeField] private GameObject _objFooterInProgress;
    [SerializeField] private GameObject _objFooterPaused;
    [SerializeField] private GameObject _objFooterNeedsWithoutQueue;
    [SerializeField] private GameObject _objFooterNeedsWithoutStart;
    [SerializeField] private GameObject _objFooterActivated;
    [SerializeField] private GameObject _objNextLevelInfo;
    [SerializeField] private GameObject _objMaxLevelReached;

    [SerializeField] private Transform _background;
    private ScienceModel _model;
    [SerializeField] private GameObject _debugLearn;

    public override void Init()
    {
        base.Init();
        _model = getModel<ScienceModel>();
    }
    public override void Dealloc()
    {
        _model = null;
        base.Dealloc();
    }

    protected override void DataHasChanged(string key, ScienceInfo data)
    {
        SetValueToListener(data, gameObject);
        base.DataHasChanged(key, data);

        CheckFooter(data);
        handleRequirementScience(data);
        handleRequirementSciencePoints(data);
        handleRequirementDeuterium(data);
    }

    private void CheckFooter(ScienceInfo data)
    {
        ScienceState state = stateByScience(data);

        // Each footer matches one derived state. InQueue, COMPLETED and ACTIVATED show none of
        // these five.
        _objFooterNeeds.SetActive(state == ScienceState.Start);
        _objFooterNeedsWithoutQueue.SetActive(state == ScienceState.StartWithoutQueue);
        _objFooterInProgress.SetActive(state == ScienceState.PROGRESSING);
        _objFooterPaused.SetActive(state == ScienceState.SUSPENDED);
        _objFooterNeedsWithoutStart.SetActive(state == ScienceState.Blocked);

        _objNextLevelInfo.SetActive(data.level < data.maxLevel);
        _objMaxLevelReached.SetActive(data.level == data.maxLevel);

        _objFooterActivated.SetActive(state == ScienceState.IsDisabled);

        if (data.level == data.maxLevel)
        {
            _background.setYScale(NO_FOOTER_SCALE);
        }
        else
        {
            _background.setYScale(WITH_FOOTER_SCALE);
        }

        bool showDebugLearnButton = false;

        // Roles from GAME_MASTER up see the debug button, except when the derived state is
        // ACTIVATED, which stateByScience returns for closed sciences.
        if (AppGlobalVariables.ClientRole >= ClientRoleType.GAME_MASTER)
        {
            showDebugLearnButton = true;

            if (state == ScienceState.ACTIVATED)
            {
                showDebugLearnButton = false;
            }
        }

        _debugLearn.SetActive(showDebugLearnButton);
    }

    /// <summary>
    /// Checks run in order, and the first match wins. A blocked link or too high a cost outranks
    /// everything, and inactive sciences come next. Server states come before queue status, but
    /// InQueue is checked before SUSPENDED. Only open, startable sciences reach the queue test.
    /// </summary>
    public static ScienceState stateByScience(ScienceInfo data)
    {


        if (!data.isLinkOpen || data.isExpensive)
        {
            return ScienceState.Blocked;
        }
        if (!data.isActivated)
        {
            return ScienceState.IsDisabled;
        }
        if (data.state == ScienceState.COMPLETED)
        {
            return ScienceState.COMPLETED;
        }
        if (data.state == ScienceState.PROGRESSING)
        {
            return ScienceState.PROGRESSING;
        }
        if (data.IsInQueue)
        {
            return ScienceState.InQueue;
        }
        if (data.state == ScienceState.SUSPENDED)
        {
            return ScienceState.SUSPENDED;
        }
        if (data.isClosed)
        {
            return ScienceState.ACTIVATED;
        }
        // Starting without the queue applies when nothing is being studied, or when the queue is
        // full. Example: with maxCountQueue 3 and three queued sciences, the result is
        // StartWithoutQueue.
        if(ScienceService.instance.Storage.studiedScience == null ||
            ScienceService.instance.Storage.studiedQueue.Count >= ConfigController.Instance.getConfig<ScienceConfig>().maxCountQueue)
        {
            return ScienceState.StartWithoutQueue;
        }
        return ScienceState.Start;
    }

    private void handleRequirementScience(ScienceInfo data)
    {
        // Label groups 1 and 4 show the first and second linked requirement. A missing link hides
        // its group.
        handleLabels("1-label_group_needs", data.isLinkExistByIndex(0), requirementNameByIndex(0, data));
        handleLabels("4-label_group_needs", data.isLinkExistByIndex(1), requirementNameByIndex(1, data));
    }

    private string requirementNameByIndex(int index, ScienceInfo data)
    {
        if (!data.isLinkExistByIndex(index))
        {
            return string.Empty;
        }

        string value = AstroLordsLocalization.getValue("SCIENCE_REQUIREMENT");
        // The color prefix shows whether that requirement's link is already open. The title comes
        // from the next level's requirements.
        value += data.isLinkOpenByIndex(index) ? TextColorsConstants.kStabilizedText : TextColorsConstants.kWarningText;
        value += data.showedNextLevelConfig.requirements[index].GetLocalizedTitleWithLevel();

        return value;
    }

    private void handleRequirementSciencePoints(ScienceInfo data)
    {
        handleLabels("2-label_group_needs", data.currentLevelConfig.skillPoints > 0, data.currentLevelConfig.skillPoints.ToString());
    }

    private void handleRequirementDeuterium(ScienceInfo data)
    {
        // Inactive sciences show the deuterium cost of the level shown, not the current level.
        // Zero hides the group.
        ScienceLevelConfigInfo levelConfig = !data.isActivated ? data.showedCurrentLevelConfig : data.currentLevelConfig;
        handleLabels("3-label_group_needs", levelConfig.deuterium > 0, levelConfig.deuterium.ToString());
    }

    /// <summary>
    /// Every child with this name is toggled, and all UILabels under them get the same text. When
    /// hidden, their text is left unchanged.
    /// </summary>
    private void handleLabels(string childsName, bool isEnable, string value)
    {
        GameObject[] values = gameObject.recursiveChildsByName(childsName);
        List<UILabel> labels = new List<UILabel>();

        foreach (GameObject valueObj in values)
        {
            valueObj.SetActive(isEnable);
            labels.AddRange(valueObj.GetComponentsInChildren<UILabel>());
        }

        if (!isEnable)
        {
            return;
        }

        foreach (UILabel lbl in labels)
        {
            lbl.text = value;
        }
    }

    public void OnDebugLearnPressed()
    {
        // The popup closes when the callback runs, whatever its success value.
        ScienceService.instance.SendDebugLearn(GetData.name, (bool success) =>
        {
            PopUpController.Instance.closePopup();
        });
    }
}
