/*
 * Popup listing the player's incoming clan invitations as rows cloned from a prefab into a table.
 * While enabled it observes ClansModel, and every model change calls UpdateView. UpdateView
 * resizes the row list to the invite count, fills each row with a clan name, and updates the "has
 * invites" indicator and the count label.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Clans
{
    
    public class ClanInvitationsView : MonoBehaviour, IObserver
    {
        #region Serialized Private Fields

        [SerializeField]
        private ClanInvitationView _invitationPrefab;
        [SerializeField]
        private UITable _table;
        [SerializeField]
        private GameObject _invitationsExistParent;
        [SerializeField]
        private UILabel _invitationsCount;

        #endregion

        #region Private Fields
        
        private List<ClanInvitationView> _invitationViews = new List<ClanInvitationView>();

        #endregion

        #region IObserver

        void IObserver.UpdateData(IObservable data)
        {
            UpdateView();
        }

        #endregion

        #region Public Methods

        public static void Show()
        {
            ClanInvitationsView invitationsView = PopUpController.Instance.showPopUp("Clan/ClanInvitationsPopup").GetComponent<ClanInvitationsView>();
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        #endregion

        #region Private Methods

        private void OnEnable()
        {
            // Draws once before subscribing, so the popup is filled even when no model change
            // comes.
            UpdateView();
            ClansModel.Instance.AddObserver(this);
        }

        private void OnDisable()
        {
            // Unsubscribing here means a hidden popup does not redraw on model changes.
            ClansModel.Instance.RemoveObserver(this);
        }

        private void UpdateView()
        {
            if (_invitationPrefab != null)
            {
                // Hides the template so it never appears as an extra row.
                _invitationPrefab.gameObject.SetActive(false);
                AppUtils.AdjustViewsCount(_invitationViews, _table.gameObject, _invitationPrefab, ClansModel.Instance.InvitesIncoming.Count);

                // The loop assumes AdjustViewsCount left at least Count views. Row i shows invite
                // i, in model order.
                for (int i = 0; i < ClansModel.Instance.InvitesIncoming.Count; i++)
                {
                    _invitationViews[i].Show(ClansModel.Instance.InvitesIncoming.GetValue(i));
                }
            }

            if (_invitationsExistParent != null)
            {
                // Each optional widget is checked for null, so the same script works in layouts
                // that leave some of them out.
                _invitationsExistParent.SetActive(ClansModel.Instance.InvitesIncoming.Count > 0);
            }
            
            if (_invitationsCount != null)
            {
                _invitationsCount.text = ClansModel.Instance.InvitesIncoming.Count.ToString();
            }
        }

        #endregion
    }

}
