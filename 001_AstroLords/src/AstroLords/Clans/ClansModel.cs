/*
 * Holds the client's single shared clan state: the clans it knows about and the player's incoming
 * and outgoing invitation lists. Views read it through read-only wrappers and register as
 * observers. Every change below ends in NotifyObservers, so open clan windows redraw. Server
 * updates enter through UpdateClans, which creates the instance the first time and merges into it
 * afterwards, so Instance stays null until that first call.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;

namespace AstroLords.Clans
{
    public class ClansModel : Observable
    {
        private List<string> _invitesIncoming;
        private List<string> _invitesOutcoming;
        private List<ClanModel> _knownClans; 

        /// <summary>
        /// A null invite list leaves the matching field unassigned. A non-null clan becomes the
        /// first known clan.
        /// </summary>
        private ClansModel(ClanModel currClan, List<string> invitesIncoming, List<string> invitesOutcoming)
        {
            if (invitesIncoming != null)
            {
                _invitesIncoming = invitesIncoming;
            }
            if (invitesOutcoming != null)
            {
                _invitesOutcoming = invitesOutcoming;
            }

            _knownClans = new List<ClanModel>();
            if (currClan != null)
            {
                _knownClans.Add(currClan);
            }

            UpdateReadonlyLists();
        }

        #region Static Fields
        static public ClansModel Instance { get; private set; }

        #endregion

        #region Public Properties

        public ClanModel CurrClan
        {
            // Finds the player's clan by name among the known clans, so it is null until that clan
            // has been added.
            get { return GetClan(Player.PlayerModel.CurrPlayer.ClanName); }
        }

        public ReadonlyList<string> InvitesIncoming { get; private set; }

        public ReadonlyList<string> InvitesOutcoming { get; private set; }
        
        #endregion
        #region Public Functions

        /// <summary>
        /// The first call builds the instance. Later calls keep the same object, so observers that
        /// are already registered keep getting notified.
        /// </summary>
        static public void UpdateClans(ClanModel currClan, List<string> invitesIncoming, List<string> invitesOutcoming)
        {
            if(Instance == null)
            {
                Instance = new ClansModel(currClan, invitesIncoming,invitesOutcoming);
            }
            else
            {
                Instance.UpdateFrom(currClan, invitesIncoming, invitesOutcoming);
            }
        }

        /// <summary>
        /// Rebuilds the wrappers, so it must run whenever a backing list field is replaced.
        /// </summary>
        private void UpdateReadonlyLists()
        {
            InvitesIncoming = new ReadonlyList<string>(_invitesIncoming);
            InvitesOutcoming = new ReadonlyList<string>(_invitesOutcoming);
            KnownClans = new ReadonlyList<ClanModel>(_knownClans);
        }

        /// <summary>
        /// A clan whose name is already known is updated in place, keeping its observers. An
        /// unknown name is added. A null clan leaves the clan list as it is. The invite lists are
        /// always replaced by the given list objects, which the model then adds to and removes
        /// from.
        /// </summary>
        public void UpdateFrom(ClanModel updatedModel, List<string> updatedInvitesIncoming, List<string> updatedInvitesOutcoming)
        {
            if (updatedModel != null)
            {
                ClanModel current = GetClan(updatedModel.Name);
                if (current == null)
                {
                    if (updatedModel != null)
                    {
                        _knownClans.Add(updatedModel);
                    }
                }
                else
                {
                    if (updatedModel != null)
                    {
                        current.UpdateFrom(updatedModel);
                    }
                }
            }
            _invitesIncoming = updatedInvitesIncoming;
            _invitesOutcoming = updatedInvitesOutcoming;
            UpdateReadonlyLists();
            NotifyObservers();
        }

        /// <summary>
        /// Adds to the list that the current wrapper was built from, and does not create a new
        /// wrapper.
        /// </summary>
        public void AddIncomingInvite(string clanName)
        {
            AppUtils.Assert(!string.IsNullOrEmpty(clanName), "Clan name cant be empty");
            _invitesIncoming.Add(clanName);
            NotifyObservers();
        }

        public void AddOutcomingInvite(string playerName)
        {
            AppUtils.Assert(!string.IsNullOrEmpty(playerName), "PlayerName name cant be empty");
            _invitesOutcoming.Add(playerName);
            NotifyObservers();
        }

        /// <summary>
        /// An unknown name returns early, so no observers are notified.
        /// </summary>
        public void WithdrawOutcomingInvite(string playerName) {
            if(!_invitesOutcoming.Contains(playerName)) {
                return;
            }
            _invitesOutcoming.Remove(playerName);
            NotifyObservers();
        }

        /// <summary>
        /// Unlike a withdraw, a missing invite here fails the assertion.
        /// </summary>
        public void RejectInvite(string clanName)
        {
            AppUtils.Assert(_invitesIncoming.Contains(clanName), "Invite should exist");
            _invitesIncoming.Remove(clanName);
            NotifyObservers();
        }

        public ReadonlyList<ClanModel> KnownClans { get; private set; }

        public void AddKnownClan(ClanModel clan) {
            _knownClans.Add(clan);
            NotifyObservers();
        }

        public void DestroyClan(ClanModel clan) {
            _knownClans.Remove(clan);
            NotifyObservers();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. Returns the first match, or null when none
        /// matches.
        /// </summary>
        public ClanModel GetClan(string text) {
            foreach(var clan in _knownClans) {
                if(clan.Name == text) {
                    return clan;
                }
            }
            return null;
        }
        #endregion
    }
}
