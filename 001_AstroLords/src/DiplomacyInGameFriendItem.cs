/*
 * A friend list entry for a friend who already plays the game. It adds an in-game name, a rating
 * and a take-reward button tied to an optional reward quest. The quest is observed alongside the
 * friend model, and both feed into UpdateData. UpdateData redraws the base fields and shows the
 * reward button only while a quest is bound. Clicking that button sends a claim request for the
 * quest's id.
 */
using UnityEngine;
using AstroLords.Quests;
using AstroLords.Observers;

public class DiplomacyInGameFriendItem : DiplomacyFriendItem
{
    // Common
    [SerializeField] private UILabel _playerInGameNameLbl = null;

    // Game
    [SerializeField] private UILabel _playerRatingPositionLbl = null;
    [SerializeField] private UIEventListener _takeRewardButton = null;

    // Possible buttons 
    [SerializeField] private UIEventListener _addToContactsButton = null;
    [SerializeField] private UIEventListener _allianceButton = null;

    protected QuestModel _rewardQuest;

    public virtual void SetRewardQuest(QuestModel rewardQuest)
    {
        // Works like SetFriend: the observer is swapped only when the quest changes, then the item
        // redraws. Passing null hides the reward button.
        if (_rewardQuest != rewardQuest)
        {
            // Unattach current
            if (_rewardQuest != null)
            {
                _rewardQuest.RemoveObserver(this);
            }

            // Attach new
            _rewardQuest = rewardQuest;
            if (_rewardQuest != null)
            {
                _rewardQuest.AddObserver(this);
            }

            // Update data
            UpdateData(_rewardQuest);
        }
    }

    protected virtual void OnDisable()
    {
        // Detaches the quest first, then the base cleanup drops the friend and unloads the avatar
        // texture.
        if (_rewardQuest != null)
        {
            _rewardQuest.RemoveObserver(this);
            _rewardQuest = null;
        }
        base.OnDisable();
    }

    void Start()
    {
        _takeRewardButton.onClick += OnTakeRewardButtonClicked;
        _addToContactsButton.onClick += OnAddToContactsButtonClicked;
        _allianceButton.onClick += OnAllianceButtonClicked;
    }

    public override void UpdateData(IObservable data)
    {
        base.UpdateData(data);

        // Runs on every update and before the null check, so clearing the quest always hides the
        // button.
        NGUITools.SetActive(_takeRewardButton.gameObject, _rewardQuest != null);

        if (data == null)
            return;

        // Update
        if (data.GetType().IsAssignableFrom(typeof(FacebookFriendModel)))
        {
            var friend = data as FacebookFriendModel;

            _playerRatingPositionLbl.text = "Rating: " + friend.Score;
        }
    }

    private void OnTakeRewardButtonClicked(GameObject go)
    {
        // Ignores clicks after the quest has been cleared by OnDisable or by SetRewardQuest(null).
        if (_rewardQuest == null)
            return;

        QuestsController.Instance.SendClaimRewardRequest(_rewardQuest.Id);
    }

    private void OnAddToContactsButtonClicked(GameObject go)
    {
    }

    private void OnAllianceButtonClicked(GameObject go)
    {
    }
}
