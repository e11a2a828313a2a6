/*
 * Draws one row of a battle replay list and handles its buttons. Build fills the result icon,
 * title, index, date, spoiler marker, save/delete buttons and both team rosters from a RepeatInfo.
 * It runs again after the replay is marked spoiled so the rosters redraw. Play and results
 * requests go through BattleRepeatController with decorations chosen by the battle preset, and
 * each shows its own group of waiting indicators until its response comes back. Row clicks are
 * passed to the parent RepeatBattleTableBehaviour, and TweenSlot opens or closes the row.
 */
using System.Collections.Generic;
using AstroLords.Tutorial;
using AstroLords.UI.Profile.Domain;
using UnityEngine;
using Astrolords.Datatypes;
using Battle;
using Assets.Scripts.AstroLords.Net;

public class BattleRepeatSlot : MonoBehaviour
{
    [SerializeField]
    private UISprite _victorySprite;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UILabel _date;

    [SerializeField]
    private RepeatsType _type = RepeatsType.Saved;

    [SerializeField] private UIButtonTween _tween;

    [SerializeField]
    private UILabel _id;

    [SerializeField] private GameObject _saveButton;
    [SerializeField] private GameObject _deleteButton;
    [SerializeField] private UITable _buttonsTable;
    [SerializeField] private ViewedEntityView _viewed;
    [SerializeField] private List<WaitingArrowWithBlackout> _resultsWaitings;
    [SerializeField] private List<WaitingArrowWithBlackout> _playWaitings;

    [SerializeField]
    private GameObject _spoilerAlert;

    [SerializeField]
    private ReplayTeamView _redTeam;
    [SerializeField]
    private ReplayTeamView _blueTeam;

    /// <summary>
    /// Whether the tween was last played forward; TweenSlot keeps it in step with the tween.
    /// </summary>
    private bool _open;
    private RepeatBattleTableBehaviour _parent;
    private RepeatInfo _data;
    /// <summary>
    /// Row number, kept so a rebuild after spoiling shows the same number.
    /// </summary>
    private int _ind;

    public void Build(RepeatInfo data, RepeatBattleTableBehaviour parent, RepeatsType type, int id = 0)
    {
        _type = type;
        _parent = parent;
        _data = data;
        _ind = id;

        if (data.isWin)
        {
            _victorySprite.spriteName = "win-mission";
        }
        else
        {
            _victorySprite.spriteName = "defeat-mission";
        }
        _victorySprite.MakePixelPerfect();

        // Without a preset the title key comes from the battle type, ARENA_BATTLE_RESULT_ plus the
        // type; with preset P the key is P_TITLE. The replay's own name follows after a space.
        if (string.IsNullOrEmpty(data.preset))
        {
            _name.text = AstroLordsLocalization.getValue("ARENA_BATTLE_RESULT_" + data.type) + " " + data.name;
        }
        else
        {
            _name.text = AstroLordsLocalization.getValue(data.preset + "_TITLE") + " " + data.name;
        }

        if (_id != null)
        {
            // An id of 3 is shown as "3.".
            _id.text = id + ".";
        }

        _date.text = data.dateFormatted;
        UpdateSpoilerAlert();
        if (_tween != null)
        {
            var tutorial = _tween.GetComponent<TutorialControl>();
            if (tutorial != null)
            {
                // Tags the tween for the tutorial, e.g. a won battle of type T is named "WIN T".
                tutorial.Name = (data.isWin ? "WIN" : "LOSE") + " " + data.type;
            }
        }

        // In the Saved list on one's own profile the row offers delete; everywhere else it offers
        // save.
        _saveButton.SetActive(!OwnSavedReplayShown);
        _deleteButton.SetActive(OwnSavedReplayShown);
        if (_buttonsTable != null)
        {
            // Lays out the buttons again after one of them was switched off.
            _buttonsTable.RepositionAfterSmallDelay();
        }

        var redShips = new List<RepeatInfo.Ship>();
        var blueShips = new List<RepeatInfo.Ship>();


        foreach (var shipData in data.Ships)
        {
            // Only ships whose team name is exactly RED go to the red roster; any other team name
            // goes to blue.
            if (shipData.TeamName == "RED")
            {
                redShips.Add(shipData);
            }
            else
            {
                blueShips.Add(shipData);
            }
        }

      // Both team views get the spoiled flag; the rebuild after OnSpoilReplayClicked passes true.
      bool spoiled = BattleRepliesPopUpController.Instance.GetReplaySpoiled(_data.id);

      _redTeam.Show(redShips,spoiled);
      _blueTeam.Show(blueShips,spoiled);
    }

    bool OwnSavedReplayShown
    {
        get
        {
            return ProfileController.Instance.IsOwnProfile && _type==RepeatsType.Saved;
        }
    }

    public void OnDeleteClick()
    {
        // Deletion runs only after the user confirms; cancelling leaves the replay untouched.
        ConfirmationPopup.Show(confirmed =>
        {
            if (!confirmed)
            {
                return;
            }

            ProfileController.DeleteBattleRepeat(_data);
        }, AstroLordsLocalization.getValue("PROFILE_DELETE_TITLE"));
    }

    public void OnSaveClick()
    {
      OnSaveRepeatPressed(_data.id);
    }

  /// <summary>
  /// Static and keyed only by battle id, so it needs no slot instance; a null or empty name cancels
  /// the save.
  /// </summary>
  public static void OnSaveRepeatPressed(string battleId)
  {
    InputStringPopup.Show(name =>
    {
      if (!string.IsNullOrEmpty(name))
      {
        ProfileController.SaveBattleRepeat(battleId, name);
      }
    }, AstroLordsLocalization.getValue("SAVE_REPLAY_QUESTION"), AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE"));
  }

    /// <summary>
    /// An open slot closes whatever forward is; a closed slot opens only when forward is true, so
    /// TweenSlot(false) on a closed slot does nothing.
    /// </summary>
    public void TweenSlot(bool forward)
    {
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
        _parent.OnSlotClick(this);
    }

  public void OnPlayPressed()
  {
    foreach (var w in _playWaitings)
    {
      w.ShowWaiting();
    }
    // The play indicators stay up until PlayButtonRepeatResponce runs; decorations are picked from
    // the replay's preset.
    var r = BattleRepeatController.Instance.PlayBattleRepeatRequest(this._data.id, 
      BattleVisualizationConfig.GetDecorationsByBattlePreset(this._data.preset),
      success => PlayButtonRepeatResponce(success));
  }

  private void PlayButtonRepeatResponce(bool success)
  {
    foreach (var w in _playWaitings)
    {
      w.Hide();
    }
    if (!success)
    {
      return;
    }
    // On success, asks ProfileController2 to reopen the replays for the profile's player name.
    ProfileController2.OpenRepaysWhenPossible(ProfileController.Instance.PlayerName);
  }
    public void OnResultsPressed()
    {
        foreach (WaitingArrowWithBlackout w in _resultsWaitings)
        {
            w.ShowWaiting();
        }
        BattleRepeatController.Instance.WatchBattleResultsRequest(this._data.id, 
            BattleVisualizationConfig.GetDecorationsByBattlePreset(this._data.preset),
            (responce, request) => WatchBattleResultsResponse(responce, request));
    }

    /// <summary>
    /// Only clears the results indicators; the response and request are not read, so the indicators
    /// hide whatever the outcome.
    /// </summary>
    void WatchBattleResultsResponse(CommandData responce, CommandData request)
    {
        foreach (var w in _resultsWaitings)
        {
            w.Hide();
        }
    }


    void UpdateSpoilerAlert()
    {
        // The spoiler marker stays visible until the replay is marked spoiled.
        _spoilerAlert.SetActive(!BattleRepliesPopUpController.Instance.GetReplaySpoiled(_data.id));
    }

    public void OnSpoilReplayClicked()
    {
        // Marks the replay spoiled, then rebuilds the whole row so the team rosters redraw with
        // the new flag.
        BattleRepliesPopUpController.Instance.SetReplaySpoiled(_data.id);
        UpdateSpoilerAlert();
        Build(_data, _parent, _type, _ind);
    }



}
