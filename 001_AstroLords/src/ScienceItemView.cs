/*
 * Renders one science entry, either as a compact item placed on the science map (_shortView) or as
 * the detailed info popup opened from it. Show fills labels and state panels from a ScienceInfo
 * and registers the view as a ScienceService observer, whose callbacks re-run Show on the stored
 * science. In the detailed view, UpdateFooter sets up the learn, queue and requirement widgets,
 * and Update refreshes the progress widgets each frame. The button handlers send a ScienceService
 * request, show a waiting overlay until the callback arrives, and close the popup only on success.
 */
using UnityEngine;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Observers;
using System;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;

public class ScienceItemView : MonoBehaviour, IObserver
{
	[SerializeField] private UILabel _name;
	[SerializeField] private UILabel _description;
	[SerializeField] private UIDraggablePanel _descriptionPanel;
	[SerializeField] private UISprite _ico;
	[SerializeField] private UILabel _levelCurrAndMax;

	#region Details View
	[SerializeField] private GameObject _currLevelExistsParent;
	[SerializeField] private GameObject _nextLevelExistsParent;

	[SerializeField] private UILabel _currLevel;
	[SerializeField] private UILabel _nextLevel;
	[SerializeField] private UILabel _currLevelDescription;
	[SerializeField] private UILabel _nextLevelDescription;
	#endregion

	[SerializeField] private GameObject _pauseParent;
	[SerializeField] private GameObject _availableParent;

	[SerializeField] private GameObject _blockedParent;
	[SerializeField] private GameObject _notStartedParent;
	[SerializeField] private GameObject _inProgressParent;
	[SerializeField] private GameObject _completedParent;
	[SerializeField] private GameObject _activationWaiting;
	[SerializeField] private GameObject _isInQueueParent;

	[SerializeField] private UILabel _activationPrice;

	[SerializeField] private TutorialControl _tutorialControl;

	#region Footer
	[SerializeField] private GameObject _startedParent;
	// In notStarted
	[SerializeField] private GameObject _learnButtonsParent;
	[SerializeField] private UIButton _learnButton;
	[SerializeField] private UIButton _inQueueButton;
	// In started
	[SerializeField] private GameObject _inQueueButtonsParent;
	[SerializeField] private UIButton _moveLeftButton;
	[SerializeField] private UIButton _moveRightButton;

	[SerializeField] private GameObject _debugLearnButton;
	[SerializeField] private UILabel _totalResearchPoints;
	[SerializeField] private RequirementView _requiredScience;
	[SerializeField] private RequirementView _requiredScience2;
	[SerializeField] private ResourceRequirementView _deuterium;
	[SerializeField] private UILabel _researchSpeed;
	// In Progress
	[SerializeField] private GameObject _finishTimeParent;
	[SerializeField] private UILabel _finishTime;
	[SerializeField] private UISlider _progressSlider;
	[SerializeField] private UILabel _progressPercent;
	#endregion

	#region AmimationParams
	[SerializeField] private WaitingArrowWithBlackout _learnWaiting;
	[SerializeField] private WaitingArrowWithBlackout _enqueueWaiting;
	[SerializeField] private WaitingArrowWithBlackout _activateWaiting;
	[SerializeField] private WaitingArrowWithBlackout _moveRightWaiting;
	[SerializeField] private WaitingArrowWithBlackout _moveLeftWaiting;
	[SerializeField] private WaitingArrowWithBlackout _moveRemoveFromQueueWaiting;
	#endregion

	[SerializeField] private GameObject _completeArrows;
	[SerializeField] private GameObject _completeParticlePrefab;

	/// <summary>
	/// Last science passed to Show. Observer callbacks, Update and every button handler read it, so
	/// Show must run before any of them.
	/// </summary>
	ScienceInfo _shownShience;

	/// <summary>
	/// Level captured at the last Show, compared on the next Show to detect a level-up.
	/// </summary>
	int _shownLevel;

	/// <summary>
	/// Tracks observer registration so that Show and OnEnable never add this view twice.
	/// </summary>
	bool _observing;

	[SerializeField] private bool _shortView = true;

	/// <summary>
	/// The stored object is shown again, so a level that changed on that same object since the last
	/// Show counts as a level-up.
	/// </summary>
	void IObserver.UpdateData(IObservable data)
	{
		Show(_shownShience);
	}

	/// <summary>
	/// Show in contex [_shortView] or in sciencenfoItem.
	/// </summary>
	/// <param name="scienceInfo">Science info.</param>
	public void Show(ScienceInfo scienceInfo)
	{
		// The completion effect plays only for the same science with a higher level, for example
		// level 2 shown earlier and level 3 now. A different science or an equal level turns the
		// arrows off. scienceInfo must not be null, because its name is read here.
		InitCompleteEffect(_shownShience != null && _shownShience.name == scienceInfo.name && _shownLevel < scienceInfo.level);

		_shownShience = scienceInfo;
		_shownLevel = _shownShience.level;

		var sciencePos = SciencesVisualizationConfig.Instance.GetPos(scienceInfo.name);
		// Compact items place themselves at the screen position that the popup derives from the
		// science's configured map position.
		if(_shortView)
			transform.localPosition = ScienceViewPopup.Instance.GetScienceScreenPos(sciencePos);

		// Apply text//
		if(_name != null) _name.text = scienceInfo.getLocalizedTitle;
		if(_description != null) _description.text = scienceInfo.getLocalizedDescription;
		if(_descriptionPanel != null) _descriptionPanel.ResetPosition();

		// Apply sprite
		_ico.spriteName = scienceInfo.getLocalizedPictureName;

		if(_levelCurrAndMax != null) _levelCurrAndMax.text = string.Format("{0}/{1}", scienceInfo.level, scienceInfo.maxLevel);

		//Apply states
		var state = scienceInfo.State;
		// This check also requires the state to differ from COMPLETED. UpdateFooter's own
		// completed flag uses only the level comparison.
		var completed = scienceInfo.level >= scienceInfo.maxLevel && state != ScienceState.COMPLETED;//field for adjusting this min max level field error

		if(_inProgressParent != null) _inProgressParent.SetActive(state == ScienceState.PROGRESSING);
		if(_pauseParent != null) _pauseParent.SetActive(state == ScienceState.SUSPENDED);

		if(_blockedParent != null) _blockedParent.SetActive(state == ScienceState.Blocked);
		if(_completedParent != null) _completedParent.SetActive(completed);
		if(_activationWaiting != null) _activationWaiting.SetActive(state == ScienceState.IsDisabled);

		// The activation price is written only for disabled sciences and comes from the current
		// level's deuterium.
		if(_activationPrice != null && state == ScienceState.IsDisabled)
			_activationPrice.text = scienceInfo.showedCurrentLevelConfig.deuterium.ToString();

		if(_availableParent != null)
			_availableParent.SetActive((state == ScienceState.Default || state == ScienceState.StartWithoutQueue || state == ScienceState.Start) && !completed);

		if(_isInQueueParent != null) _isInQueueParent.SetActive(scienceInfo.IsInQueue);

		// The first Show subscribes. OnDisable unsubscribes and OnEnable subscribes again later.
		if(!_observing)
		{
			ScienceService.AddObserver(this);
			_observing = true;
		}

		if(_tutorialControl != null)
			TutorialControl.SetTutorialControlName(scienceInfo.name, _tutorialControl.transform);

		// Compact items stop here. Level details and the footer are filled only in the detailed
		// view.
		if(_shortView) return;

		if(_currLevel != null) _currLevel.text = scienceInfo.level.ToString();
		if(_nextLevel != null) _nextLevel.text = (scienceInfo.level + 1).ToString();

		if(_currLevelExistsParent != null) _currLevelExistsParent.SetActive(scienceInfo.level > 0);
		if(_nextLevelExistsParent != null) _nextLevelExistsParent.SetActive(scienceInfo.level < scienceInfo.maxLevel);

		if(_currLevelDescription != null)
			_currLevelDescription.text = scienceInfo.level > 0 ? scienceInfo.config.levels[scienceInfo.level - 1].levelDescription : string.Empty;

		if(_nextLevelDescription != null)
			_nextLevelDescription.text = scienceInfo.level < scienceInfo.maxLevel ? scienceInfo.config.levels[scienceInfo.level].levelDescription : AstroLordsLocalization.getValue("SCIENCE_MAX_LEVEL_REACHED");

		UpdateFooter();
	}

	void OnEnable()
	{
		// Registration happens only once something has been shown, so a callback always has a
		// science to redraw.
		if(!_observing && _shownShience != null)
		{
			ScienceService.AddObserver(this);
			_observing = true;
		}
	}

	void OnDisable()
	{
		if(_observing)
		{
			ScienceService.RemoveObserver(this);
			_observing = false;
		}
	}

	public void OnClick()
	{
		ShowPopup(_shownShience);
	}

	/// <summary>
	/// Opens the info popup prefab and shows the science in the ScienceItemView on that prefab.
	/// That component's own _shortView decides whether details are drawn.
	/// </summary>
	public static void ShowPopup(ScienceInfo science)
	{
		GameObject pop = PopUpController.Instance.showPopUp("Science/ScienceInfoPopup");
		ScienceItemView div = pop.GetComponent<ScienceItemView>();
		div.Show(science);
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}

	#region Footer Reaction
	void UpdateFooter()
	{
		var state = _shownShience.State;
		var completed = _shownShience.level >= _shownShience.maxLevel;

		// The learn block is for a science below max level, in Default, Blocked, Start or
		// StartWithoutQueue, and not in the queue (IndInQueue -1).
		var isLearnInfo = !completed
			&& (state == ScienceState.Default || state == ScienceState.Blocked || state == ScienceState.Start || state == ScienceState.StartWithoutQueue)
			&& _shownShience.IndInQueue == -1;
		var indInQueue = _shownShience.IndInQueue;

		if(_notStartedParent != null)
			_notStartedParent.SetActive(isLearnInfo);

		if(_learnButtonsParent != null)
			_learnButtonsParent.SetActive(isLearnInfo || state == ScienceState.SUSPENDED);

		if(isLearnInfo && _inQueueButton != null)
			_inQueueButton.isEnabled = (state != ScienceState.Blocked
				&& ScienceService.instance.Storage.studiedQueue.Count < ScienceConfig.Instance.maxCountQueue
				&& ScienceService.instance.Storage.studiedScience != null);

		if(isLearnInfo && _learnButton != null)
			_learnButton.isEnabled = (state != ScienceState.Blocked);

		if(_startedParent != null)
			_startedParent.SetActive(state == ScienceState.SUSPENDED || state == ScienceState.PROGRESSING || state == ScienceState.COMPLETED);

		if(_inQueueButtonsParent != null)
			_inQueueButtonsParent.SetActive(indInQueue != -1);

		// Index 0 is the queue front, so it cannot move left.
		if(indInQueue != -1 && _moveLeftButton != null)
			_moveLeftButton.isEnabled = (indInQueue > 0);

		if(indInQueue != -1 && _moveRightButton != null)
			_moveRightButton.isEnabled = indInQueue < ScienceService.instance.Storage.studiedQueue.Count - 1;

		if(_totalResearchPoints != null)
			_totalResearchPoints.text = _shownShience.showedNextLevelConfig.skillPoints.ToString();

		// Both views must exist. The first two requirements of the next level config fill them,
		// and a missing entry clears its view with an empty title and both flags false.
		if(_requiredScience != null && _requiredScience2 != null)
		{
			ScienceInfo reqScience = null;
			if(_shownShience.showedNextLevelConfig.requirements.Count > 0)
				reqScience = _shownShience.showedNextLevelConfig.requirements[0];
			if(reqScience != null)
				_requiredScience.UpdateRequirement(reqScience.GetLocalizedTitleWithLevel(), ScienceService.IsScienceStudied(reqScience.name, reqScience.level), true);
			else
				_requiredScience.UpdateRequirement(string.Empty, false, false);

			if(_shownShience.showedNextLevelConfig.requirements.Count > 1)
				reqScience = _shownShience.showedNextLevelConfig.requirements[1];
			else
				reqScience = null;
			if(reqScience != null)
				_requiredScience2.UpdateRequirement(reqScience.GetLocalizedTitleWithLevel(), ScienceService.IsScienceStudied(reqScience.name, reqScience.level), true);
			else
				_requiredScience2.UpdateRequirement(string.Empty, false, false);
		}

		if(_deuterium != null)
			_deuterium.UpdateResourceRequirement(EntityType.Deuterium, _shownShience.showedNextLevelConfig.deuterium);

		if(_researchSpeed != null)
			_researchSpeed.text = ScienceService.instance.ResearchPoinsGeneration.ToString();

		// force makes the progress widgets refresh once here even when the science is not
		// progressing.
		UpdateProgress(true);

		if(_debugLearnButton != null)
			_debugLearnButton.SetActive(AppGlobalVariables.ClientRole >= ClientRoleType.GAME_MASTER);
	}

	void Update()
	{
		UpdateProgress(false);
	}

	void UpdateProgress(bool force)
	{
		// Per-frame calls do work only while the science is progressing, so other states keep the
		// values from the last forced update.
		if(_shownShience.State != ScienceState.PROGRESSING && !force) return;
		if(_finishTimeParent != null) _finishTimeParent.SetActive(_shownShience.State == ScienceState.PROGRESSING);
		if(_finishTime != null) _finishTime.text = ((long)_shownShience.leftTime).ToDayHourMinutesSecondsString(3);

		var shownLearningProgress = (float)_shownShience.LearningProgress;

		if(_progressPercent != null) _progressPercent.text = _shownShience.ShownDetailedProgress;
		if(_progressSlider != null) _progressSlider.sliderValue = shownLearningProgress;
	}

	public void OnLearnPressed()
	{
		// Learning a science while another is being studied asks for confirmation first, and the
		// message warns that the current science will stop. With no studied science it proceeds
		// directly.
		if(ScienceService.instance.Storage.studiedScience != null)
			ConfirmationPopup.Show(OnLearnConfirmed,
				AstroLordsLocalization.getValue("ARE_YOU_SURE_TO_STOP_CURRENT_SCIENCE"));
		else
			OnLearnConfirmed(true);
	}

	private void OnLearnConfirmed(bool confirmed)
	{
		if(!confirmed)
			return;

		// The overlay stays until the server callback arrives. On failure it is hidden and the
		// popup stays open.
		_learnWaiting.ShowWaiting();
		ScienceService.instance.SendLearnScience(_shownShience.name, (bool success) =>
		{
			_learnWaiting.Hide();
			if(success)
			{
				PopUpController.Instance.closePopup();
			}
		});
	}

	public void OnEnqueuePressed()
	{
		_enqueueWaiting.ShowWaiting();
		ScienceService.instance.SendAddToQueue(_shownShience.name, (bool success) =>
		{
			_enqueueWaiting.Hide();
			if(success)
			{
				PopUpController.Instance.closePopup();
			}
		});
	}

	public void OnActivatePressed()
	{
		// Activation always asks for confirmation. The message is formatted with the
		// title-with-level and the current level's deuterium price.
		ConfirmationPopup.Show(
			(bool confirmed) =>
			{
				if(!confirmed)
					return;

				_activateWaiting.ShowWaiting();
				ScienceService.instance.SendActivateScience(_shownShience.name, (bool success) =>
				{
					_activateWaiting.Hide();
					if(success)
					{
						PopUpController.Instance.closePopup();
					}
				});
			},
			String.Format(AstroLordsLocalization.getValue("ARE_YOU_SURE_TO_ACCELERATE_SCIENCE"),
				_shownShience.GetLocalizedTitleWithLevel(), _shownShience.showedCurrentLevelConfig.deuterium));
	}

	public void OnMoveLeftPressed()
	{
		_moveLeftWaiting.ShowWaiting();
		ScienceService.instance.SendMoveForwardInQueue(_shownShience.name, (bool success) =>
		{
			_moveLeftWaiting.Hide();
			if(success)
			{
				PopUpController.Instance.closePopup();
			}
		});
	}

	public void OnMoveRightPressed()
	{
		_moveRightWaiting.ShowWaiting();
		ScienceService.instance.SendMoveBackwardInQueue(_shownShience.name, (bool success) =>
		{
			_moveRightWaiting.Hide();
			if(success)
			{
				PopUpController.Instance.closePopup();
			}
		});
	}

	public void OnRemoveFromQueuePressed()
	{
		_moveRemoveFromQueueWaiting.ShowWaiting();
		ScienceService.instance.SendRemoveFromQueue(_shownShience.name, (bool success) =>
		{
			_moveRemoveFromQueueWaiting.Hide();
			if(success)
			{
				PopUpController.Instance.closePopup();
			}
		});
	}

	/// <summary>
	/// The debug request shows no waiting overlay, unlike the other handlers.
	/// </summary>
	public void OnDebugLearnPressed()
	{
		ScienceService.instance.SendDebugLearn(_shownShience.name, (bool success) =>
		{
			if(success)
			{
				PopUpController.Instance.closePopup();
			}
		});
	}

	void InitCompleteEffect(bool enabled)
	{
		// Views without arrows skip the effect entirely.
		if(_completeArrows == null) return;
		_completeArrows.SetActive(enabled);

		if(!enabled) return;

		// The coroutine runs on the shared MonoBehaviourInstance, so disabling this view does not
		// stop the animation.
		MonoBehaviourInstance.Instance.StartCoroutine(ScienceInfoObserver.CompleteAnimation(gameObject, _completeArrows, _completeParticlePrefab));
	}

	#endregion
}
