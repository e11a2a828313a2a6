/*
 * Binds a captain's hangar panel: it toggles the start-training and training-in-progress buttons,
 * shows training progress each frame, and wires the ship zoom and unload-all-shells actions. The
 * bound LordInfo only supplies the id; _lord fetches the live record from the shown player every
 * time it is read.
 */
using AstroLords.Generals;
using AstroLords.Hangar;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Hangar;

public class GeneralObserver : BaseRecursiveDataTypeObserverBehaviour<LordInfo>
{
	[SerializeField]
	private UISlider _trainingProgress;
	
	[SerializeField]
	private UILabel _trainigTimeLeftLabel;

	[SerializeField]
	private GameObject _trainingButton;

	[SerializeField]
	private GameObject _trainingInProgressButton;

    [SerializeField]
    private ShipViewNotBattle _autoLoadView;

    [SerializeField]
    private WaitingArrowWithBlackout _unloadAllWaiting;

    /// <summary>
    /// Returns null when nothing is bound or no player is shown, and the guards in DataHasChanged
    /// and Update rely on that.
    /// </summary>
    private LordInfo _lord
    {
        get
        {
            if (GetData == null || BaseView2.ShownPlayer == null)
            {
                return null;
            }

            return BaseView2.ShownPlayer.GetGeneralById(GetData.Id, false);
        }
    }

    protected override void DataHasChanged(string key, LordInfo data)
	{
		base.DataHasChanged (key, data);
        if (data == null || _lord == null)
        {
            return;
        }
		// On the player's own base exactly one of the two buttons is active, chosen by whether
		// training is running; on another base both are hidden.
		_trainingButton.SetActive(BaseView2.IsPlayersBase && _lord.Training == null);
		_trainingInProgressButton.SetActive(BaseView2.IsPlayersBase && _lord.Training != null);

        _autoLoadView.SetObservedCaptain(data);
	}

	void Update()
	{
        if (GetData != null && _lord != null && _lord.Training != null)
		{
		    // Runs every frame while training exists, so progress and time left stay current
		    // without notifications.
		    _trainingProgress.sliderValue = _lord.Training.TrainingProgress;
            _trainigTimeLeftLabel.text = _lord.Training.LocalizedTimeLeft;
		}
	}
    
    public override void OnDisable()
    {
        base.OnDisable();
        _autoLoadView.Hide();
    }

    public void OnShipIconPressed()
    {
        ZoomedShipPopup.Show(_lord.GetSkill(TreeSkillCategory.PILOT, _lord.BestPilotingSkill.Name), _lord.Id, _lord.type);
    }

    public void OnUnloadAllShellsPressed()
    {
        if (_unloadAllWaiting != null)
        {
            _unloadAllWaiting.ShowWaiting();
        }

        // The waiting indicator is hidden when the callback arrives, whether or not the unload
        // succeeded.
        ShipHangarController.RemoveAllShellsFromShip(_lord.Id, delegate(bool success) 
            {
                if (_unloadAllWaiting != null)
                {
                    _unloadAllWaiting.Hide();
                }
            });
    }
}
