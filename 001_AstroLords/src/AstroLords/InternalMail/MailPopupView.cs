/*
 * Drives the mail popup, showing one of four panels at a time: the dialog list, one dialog, the
 * contacts or the writing form. The list is filled from MailModel and redrawn whenever the model
 * notifies while the list is visible. OnEnable registers the view as the static Instance and as a
 * MailModel observer, and OnDisable undoes both, so Instance is non-null only while a popup is
 * enabled. Sending and deleting go through MailController, with callbacks that hide the waiting
 * overlays and switch panels. Deletion removes the selected dialogs one request at a time; each
 * request starts in the previous one's callback.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.InternalMail
{
    /// <summary>
    /// The mail window: the list of dialogs (newest first), one dialog, the contacts, and the
    /// form that writes a letter to a player or, for the administration, to everyone.
    /// </summary>
    public class MailPopupView : MonoBehaviour, IObserver
    {
        [SerializeField]
        private GameObject _dialogsParent;
        [SerializeField]
        private UITable _dialogsTable;
        [SerializeField]
        private MailDialogView _dialogPrefab;
        [SerializeField]
        private GameObject _emptyDialogsParent;
        [SerializeField]
        private GameObject _dialogDetailsParent;
        [SerializeField]
        private MailDialogView _dialogDetails;
        [SerializeField]
        private GameObject _contactsParent;
        [SerializeField]
        private GameObject _writeParent;
        [SerializeField]
        private UILabel _recipient;
        [SerializeField]
        private UIInput _text;
        [SerializeField]
        private UICheckbox _copyToClan;
        [SerializeField]
        private UICheckbox _copyToUnion;
        [SerializeField]
        private WaitingArrowWithBlackout _sendWaiting;
        [SerializeField]
        private WaitingArrowWithBlackout _removeWaiting;

        /// <summary>
        /// Handed to AppUtils.AdjustViewsCount along with the number of dialogs. The refresh loop
        /// then indexes it up to that count.
        /// </summary>
        private readonly List<MailDialogView> _shownDialogs = new List<MailDialogView>();
        /// <summary>
        /// Recipient and mode of the open form. They are kept so the send callback knows which
        /// panel to open afterwards.
        /// </summary>
        private string _writeTo;
        private bool _massMail;
        /// <summary>
        /// Remembered so that dialogs redrawn by UpdateDialogs come up in the current edit state.
        /// </summary>
        private bool _editMode;

        public static MailPopupView Instance { get; private set; }

        public static void Show()
        {
            PopUpController.Instance.showPopUp("InternalMail/MailPopup");
        }

        public static void ShowMessageTo(string playerName)
        {
            // The form is opened only if Instance is set after Show, which means the popup's
            // OnEnable has already run.
            Show();
            if (Instance != null)
            {
                Instance.ShowWriteMessage(playerName, false);
            }
        }

        private void OnEnable()
        {
            Instance = this;
            if (MailModel.Instance != null)
            {
                MailModel.Instance.AddObserver(this);
            }
            if (_dialogPrefab != null)
            {
                // Hides the template so it never appears as a dialog of its own.
                _dialogPrefab.gameObject.SetActive(false);
            }
            ShowDialogs();
        }

        private void OnDisable()
        {
            if (MailModel.Instance != null)
            {
                MailModel.Instance.RemoveObserver(this);
            }
            if (Instance == this)
            {
                Instance = null;
            }
        }

        void IObserver.UpdateData(IObservable data)
        {
            // With no list parent assigned, the list is always refreshed; otherwise it is
            // refreshed only while visible.
            if (_dialogsParent == null || _dialogsParent.activeSelf)
            {
                UpdateDialogs();
            }
        }

        public void ShowDialogs()
        {
            ShowPanel(_dialogsParent);
            UpdateDialogs();
        }

        private void UpdateDialogs()
        {
            if (MailModel.Instance == null || _dialogsTable == null)
            {
                return;
            }
            List<string> names = new List<string>(MailModel.Instance.DialogPlayerNames);
            // Sorts newest first because y is compared with x: a dialog updated at 200 comes
            // before one updated at 100.
            names.Sort((x, y) => MailModel.Instance.GetDialogLastUpdateTime(y).CompareTo(MailModel.Instance.GetDialogLastUpdateTime(x)));
            AppUtils.AdjustViewsCount(_shownDialogs, _dialogsTable.gameObject, _dialogPrefab, names.Count, true);
            for (int i = 0; i < names.Count; i++)
            {
                _shownDialogs[i].Show(names[i]);
                _shownDialogs[i].EnableEditMode(_editMode, true);
            }
            if (_emptyDialogsParent != null)
            {
                _emptyDialogsParent.SetActive(names.Count == 0);
            }
            MonoBehaviourInstance.RepositionAfterSmallDelay(_dialogsTable);
        }

        public void OnShowDialogPressed(string playerName)
        {
            ShowPanel(_dialogDetailsParent);
            if (_dialogDetails != null)
            {
                _dialogDetails.Show(playerName);
            }
        }

        public void OnContactsPressed()
        {
            ShowPanel(_contactsParent);
        }

        /// <summary>
        /// Opens the form for a letter to the player, or to every player when massMail is set.
        /// </summary>
        public void ShowWriteMessage(string playerName, bool massMail)
        {
            _writeTo = playerName;
            _massMail = massMail;
            ShowPanel(_writeParent);
            if (_recipient != null)
            {
                _recipient.text = massMail ? string.Empty : MailLetterView.LocalizeSenderIfNeeded(playerName);
            }
            if (_text != null)
            {
                _text.text = string.Empty;
            }
        }

        public void OnSendPressed()
        {
            string text = _text != null ? _text.text : string.Empty;
            // Nothing is sent when the text is empty, or when a personal letter has no recipient;
            // mass mail needs no recipient.
            if (string.IsNullOrEmpty(text) || (!_massMail && string.IsNullOrEmpty(_writeTo)))
            {
                return;
            }
            if (_sendWaiting != null)
            {
                _sendWaiting.ShowWaiting();
            }
            System.Action<bool> onResponse = success =>
            {
                // The overlay is hidden on failure too; the panels switch only on success.
                if (_sendWaiting != null)
                {
                    _sendWaiting.Hide();
                }
                // Uses Unity's overloaded equality, so nothing is shown if the popup was destroyed
                // before the response arrived. _massMail and _writeTo are read when the response
                // comes, not when the letter was sent.
                if (success && this != null)
                {
                    if (_massMail)
                    {
                        ShowDialogs();
                    }
                    else
                    {
                        OnShowDialogPressed(_writeTo);
                    }
                }
            };
            if (_massMail)
            {
                MailController.SendMassMail(text, onResponse);
            }
            else
            {
                // A copy flag counts as false when its checkbox is not assigned.
                MailController.SendMail(_writeTo, text, _copyToClan != null && _copyToClan.isChecked, _copyToUnion != null && _copyToUnion.isChecked, onResponse);
            }
        }

        public void OnEditPressed()
        {
            EnableEditMode(true);
        }

        public void OnDoneEditPressed()
        {
            EnableEditMode(false);
        }

        private void EnableEditMode(bool enable)
        {
            _editMode = enable;
            foreach (MailDialogView dialog in _shownDialogs)
            {
                dialog.EnableEditMode(enable, false);
            }
        }

        public void OnDeletePressed()
        {
            // The selected names are collected before any removal starts.
            List<string> names = new List<string>();
            foreach (MailDialogView dialog in _shownDialogs)
            {
                if (dialog.Selected)
                {
                    names.Add(dialog.PlayerName);
                }
            }
            if (_removeWaiting != null)
            {
                _removeWaiting.ShowWaiting();
            }
            RemoveDialogs(names);
        }

        /// <summary>
        /// Each call takes the last name off the list and sends one request, and its callback calls
        /// this method again with the shorter list. The result is ignored, so a failed removal does
        /// not stop the rest. With A, B and C, C goes first, then B, then A, and the fourth call
        /// finds the list empty.
        /// </summary>
        private void RemoveDialogs(List<string> names)
        {
            if (names.Count == 0)
            {
                if (_removeWaiting != null)
                {
                    _removeWaiting.Hide();
                }
                // This also runs at once when nothing was selected, so pressing delete with no
                // selection just leaves edit mode.
                EnableEditMode(false);
                return;
            }
            string name = names[names.Count - 1];
            names.RemoveAt(names.Count - 1);
            MailController.RemoveDialog(name, success => RemoveDialogs(names));
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        private void ShowPanel(GameObject panel)
        {
            // Each assigned panel is active only if it is the requested one. A panel outside this
            // array hides all four.
            foreach (GameObject parent in new[] { _dialogsParent, _dialogDetailsParent, _contactsParent, _writeParent })
            {
                if (parent != null)
                {
                    parent.SetActive(parent == panel);
                }
            }
        }
    }
}
