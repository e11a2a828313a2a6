/*
 * One row in a replay list. It shows the replay's name and sends play or results requests, with
 * the battle decorations picked from the replay's preset. Each request shows its own spinner,
 * which is hidden when the response arrives. A click reports to the parent table helper, which
 * expands this row and collapses any other open row.
 */
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using Battle;
using Astrolords.Datatypes;
using UnityEngine;

public class ReplayView : MonoBehaviour
{
	[SerializeField] private UILabel _name;

	[SerializeField] private WaitingArrowWithBlackout _playWaiting;
	[SerializeField] private WaitingArrowWithBlackout _resultsWaiting;

	[SerializeField] private UIButtonTween _tween;
	
	private RepeatInfo _replay;
    private bool _open;

    public void Show(RepeatInfo replay)
    {
        _replay = replay;
        _name.text = replay.name;
    }

    public void OnSaveClick() {
        // Opens the save popup with this replay as its only data item.
        AppFacade.PopUpController.showPopUpWithData("Profile/ProfileSaveRepeatPopUp", new object[] {_replay});
    }

    public void OnPlayPressed() {
        if (_playWaiting != null)
        {
            _playWaiting.ShowWaiting();
        }
		// The spinner is hidden whether or not the request succeeds.
		bool commandSent = BattleRepeatController.Instance.PlayBattleRepeatRequest(_replay.id, BattleVisualizationConfig.GetDecorationsByBattlePreset(_replay.preset), success => { PlayButtonRepeatResponce(success); });
    }
	
	private void PlayButtonRepeatResponce(bool success)
	{
		if (_playWaiting != null) {
			_playWaiting.Hide();
		}
	}

    public void OnResultsPressed()
    {
        if(_resultsWaiting != null)
        {
            _resultsWaiting.ShowWaiting();
        }

        BattleRepeatController.Instance.WatchBattleResultsRequest(_replay.id, BattleVisualizationConfig.GetDecorationsByBattlePreset(_replay.preset),
            (CommandData response, CommandData request) => WatchBattleResultsResponse(response, request));
    }
	
	private void WatchBattleResultsResponse(CommandData responce, CommandData request)
    {
        if(_resultsWaiting != null)
        {
            _resultsWaiting.Hide();
        }
    }

	
    public void TweenSlot(bool forward)
    {
        // Same toggle rule as ProfileToggleItem: an open row always closes, and a closed row opens
        // only when forward is true.
        if (_open)
        {
            _tween.playDirection = AnimationOrTween.Direction.Reverse;
            _tween.Play(true);
            _open = false;
        }
        else if (forward)
        {
            _tween.playDirection = AnimationOrTween.Direction.Forward;
            _tween.Play(true);
            _open = true;
        }
    }

    public void OnSlotClick()
    {
        // Requires the direct parent to carry RepeatBattleTableBehaviour, which decides which row
        // is open.
        transform.parent.GetComponent<RepeatBattleTableBehaviour>().OnSlotClick(this);
    }
}
