/*
 * Clan popup showing a clan's name, leader, member and invite counts, a grid of member rows
 * followed by rows for outgoing invites, and buttons to invite, leave or buy capacity skills. It
 * observes ClansModel, guarded by a flag so it registers once, and the displayed clan itself. Any
 * notification from either re-runs Init with the current clan. OnDisable undoes both
 * registrations. Skill purchases check the current level against the skill config, confirm the
 * price for the next level, and redraw after a successful buy.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Observers;
using UnityEngine;
using AstroLords.Buffs;

namespace AstroLords.Clans
{
    public class ClanView : MonoBehaviour, IObserver
    {
        #region Serialized Private Fields

        [SerializeField]
        private UILabel _name;
        [SerializeField]
        private AvatarView _leaderView;
        [SerializeField]
        private UILabel _membersCount;
        [SerializeField]
        private UILabel _invitesCount;
        [SerializeField]
        private ClanMemberView _memberViewPrefab;
        [SerializeField]
        private ClanInviteView _invitationViewPrefab;
        [SerializeField]
        private UIGrid _membersParent;

        #endregion

        #region Private Fields

        private ClanModel _clan;
        /// <summary>
        /// Remembers whether this view is registered with ClansModel, so repeated Init calls don't
        /// register it twice and OnDisable knows to unregister.
        /// </summary>
        private bool _observingClansModel;

        [SerializeField]
        private WaitingArrowWithBlackout _buyAdditionalMembersBlackout;
        [SerializeField]
        private WaitingArrowWithBlackout _buyAdditionalInvitesBlackout;

        private List<ClanMemberView> _memberViews = new List<ClanMemberView>();
        private List<ClanInviteView> _invitedPlayerViews = new List<ClanInviteView>();

        #endregion

        #region IObserver

        void IObserver.UpdateData(IObservable data)
        {
            // Redraws with the same clan object, which picks up counts that have changed inside
            // it.
            Init(_clan);
        }

        #endregion

        #region Static Methods

        public static void Show(ClanModel clan)
        {
            ClanView popup = PopUpController.Instance.showPopUp("Clan/ClanPopup").GetComponent<ClanView>();
            popup.Init(clan);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// An empty name is ignored. An unknown name gets an empty placeholder clan with no members
        /// and no skill levels. It is registered as known, so later server data for that name
        /// updates this same object through UpdateFrom.
        /// </summary>
        public void Init(string clanName)
        {
            if (string.IsNullOrEmpty(clanName))
            {
                return;
            }
            ClanModel clan = ClansModel.Instance.GetClan(clanName);
            if(clan == null)
            {
               
                clan = new ClanModel(clanName, new List<ClanMemberModel>(),new Dictionary<string, int>());
                ClansModel.Instance.AddKnownClan(clan);
            }
            Init(clan);
        }


        public void Init(ClanModel clan)
        {
            if (!_observingClansModel)
            {
                _observingClansModel = true;
                ClansModel.Instance.AddObserver(this);
            }
            // Moves the observer from the old clan to the new one, so a view reused for another
            // clan stops reacting to the first.
            if (_clan != null)
            {
                _clan.RemoveObserver(this);
            }

            if (_memberViewPrefab != null)
            {
                // Hides the templates so they don't show up as grid rows.
                _memberViewPrefab.gameObject.SetActive(false);
            }

            if (_invitationViewPrefab != null)
            {
                _invitationViewPrefab.gameObject.SetActive(false);
            }

            _clan = clan;
            if (_clan != null)
            {
                _clan.AddObserver(this);
            }

            if (_clan != null) {
                _name.text = clan.Name;
                if (_leaderView != null) {
                    _leaderView.SetUser(clan.LeaderName);
                }
                if (_membersCount != null) {
                    // Shows used against available slots, for example "3/10" for 3 members out of
                    // a capacity of 10.
                    _membersCount.text = string.Format("{0}/{1}", clan.Members.Count, clan.MembersCapacity);
                }
                if (_invitesCount != null)
                {
                    // Counts the player's outgoing invites against this clan's invite limit.
                    _invitesCount.text = string.Format("{0}/{1}", ClansModel.Instance.InvitesOutcoming.Count, clan.MaxInvites);
                }
                if (_membersParent != null) {
                    AppUtils.AdjustViewsCount(_memberViews, _membersParent.gameObject, _memberViewPrefab, clan.Members.Count);

                    for (int i = 0; i < _clan.Members.Count; i++) {
                        _memberViews[i].Show(_clan.Members.GetValue(i), i+1);
                    }

                    // Invite rows share the grid with member rows and are placed after them.
                    AppUtils.AdjustViewsCount(_invitedPlayerViews, _membersParent.gameObject, _invitationViewPrefab, ClansModel.Instance.InvitesOutcoming.Count, true, clan.Members.Count);

                    for(int i = 0; i < ClansModel.Instance.InvitesOutcoming.Count; i++) {
                        // Numbering continues after the members: with 3 members, the 2 invites get
                        // indexes 4 and 5, so the backgrounds keep alternating across the join.
                        _invitedPlayerViews[i].Show(ClansModel.Instance.InvitesOutcoming[i], i + 1 + _clan.Members.Count);
                    }

                    // Asks the UIGrid to lay out again after rows were added or removed.
                    _membersParent.repositionNow = true;
                }
            }
            else {
                _name.text = string.Empty;
            }
        }

        #endregion

        #region View Callbacks


        #region Private Methods

        private void OnDisable()
        {
            if (_clan != null)
            {
                _clan.RemoveObserver(this);
            }
            if (_observingClansModel)
            {
                _observingClansModel = false;
                ClansModel.Instance.RemoveObserver(this);
            }
        }

        #endregion

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        public void OnInvitePressed() {
            InviteWindow.ShowInviteToClan();
        }

        public void OnLeavePressed() {
            ConfirmationPopup.Show(OnLeaveConfirmed, AstroLordsLocalization.getValue("CLAN_LEAVE_CONFIRMATION"));
        }

        private void OnLeaveConfirmed(bool confirmed) {
            if(!confirmed) {
                return;
            }
            ClanController.SendLeave(OnLeaveResponse);
        }

        private void OnLeaveResponse(bool success) {
            if(success) {
                PopUpController.Instance.closeAllPopups();
                PopUpController.Instance.showAlertWithMessageKey("CLAN_LEFT");
            }
        }


        public void OnEnlargeClanClick() {
            OnBuySkillClick("additionalMembers", _buyAdditionalMembersBlackout);
        }

        public void OnMoreInvitesClick() {
            OnBuySkillClick("additionalInvites", _buyAdditionalInvitesBlackout);
        }

        private void OnBuySkillClick(string skillName, WaitingArrowWithBlackout blackout) {
            // The current level counts levels already bought and is used directly as the index of
            // the next level's config. At level 0, Levels[0] gives the price of level 1. With 3
            // configured levels and level 3 bought, the max-level alert is shown and no index is
            // read.
            var currentLevel = ClansModel.Instance.CurrClan.GetSkillLevel(skillName);
            var maxLevel = ClanSkillsConfig.Instance.GetSkillConfig(skillName).Levels.Count;

            if(currentLevel >= maxLevel) {
                PopUpController.Instance.showAlertWithMessageKey(ClanSkillsConfig.GetLocalizedMaxLevelAlert(skillName));
                return;
            }
            EntityContainer price = ClanSkillsConfig.Instance.GetSkillConfig(skillName).Levels[currentLevel].Price;

            // The lambda captures the skill name and blackout, so both skill buttons share one
            // confirmation handler.
            SpendingConfirmationPopup.Show((confirmed) => OnBuySkillConfirmed(confirmed, skillName, blackout), AstroLordsLocalization.getValue("BUY_SKILL_CONFIRMATION"), price);
        }

        private void OnBuySkillConfirmed(bool confirmed, string skillName, WaitingArrowWithBlackout blackout) {
            if(!confirmed) {
                return;
            }
            blackout.ShowWaiting();
            ClanController.SendBuySkill(skillName, (success) => {
                blackout.Hide();
                if (success) {
                    // Redraws after a successful buy so that the new capacity shows in the "x/y"
                    // labels.
                    Init(_clan);
                }
            });
        }

        #endregion
    }
}
