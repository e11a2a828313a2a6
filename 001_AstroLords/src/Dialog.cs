/*
 * Tracks open dialog windows in a static registry and gives each dialog show, hide and back
 * behaviour wired to serialized close, OK and back buttons. Show and Hide add the instance to, or
 * remove it from, the shared list. DialogShown is raised when the first dialog opens, and
 * AllDialogsClosed when the last one closes. A static current/previous pair records the last two
 * distinct dialogs shown, so a back button can hide the current dialog and reopen the one before
 * it. Show does nothing while the UI strategy denies clicks on buildings.
 */
using System;
using System.Collections;
using UnityEngine;

public class Dialog : MonoBehaviour
{
        /// <summary>
        /// The list is shared by all dialogs. AddOpenedDialog ignores duplicates, so each object is
        /// counted once.
        /// </summary>
        private static readonly ArrayList _dialogs = new ArrayList();
        protected static Dialog _previous = null;
        private static Dialog _current = null;
 
        public static event EventHandler AllDialogsClosed;
        public static event EventHandler DialogShown;
        public event EventHandler onClosed;
        public event EventHandler onShown;

        public static int DialogCount
        {
            get
            {
                return _dialogs.Count;
            }
        }

        public static void RemoveEventListeners()
        {
            // Drops every subscriber of both static events. Static events otherwise keep
            // references to their handlers for the life of the app.
            AllDialogsClosed = null;
            DialogShown = null;
        }

        public static void AddOpenedDialog(object dialog)
        {
            if (_dialogs.Contains(dialog))
            {
                return;
            }
            _dialogs.Add(dialog);
            // The count is checked after adding, so the event fires only on the step from zero to
            // one open dialog.
            if (_dialogs.Count == 1)
            {
                if (DialogShown != null)
                {
                    DialogShown(null, EventArgs.Empty);
                }
            }
        }

        public static void RemoveOpenedDialog(object dialog)
        {
            if (!_dialogs.Contains(dialog))
            {
                return;
            }
            _dialogs.Remove(dialog);
            // Fires only when this removal empties the list. Removing a dialog that was not
            // registered already returned above.
            if (_dialogs.Count == 0)
            {
                if (AllDialogsClosed != null)
                {
                    AllDialogsClosed(null, EventArgs.Empty);
                }
            }
        }
        
        public bool isVisible
        {
            // Reports visible only when the object and all its parents are active.
            get { return gameObject.activeInHierarchy; }
            set
            {
                if (value) Show(); else Hide();
            }
        }
        
        [SerializeField]
        private UIEventListener[] _buttonsClose;
        
        [SerializeField]
        private UIEventListener[] _buttonsOk;
       
        [SerializeField]
        private UIEventListener[] _buttonsBack;
        
        protected virtual void Start()
        {
            // Each serialized listener gets its handler once, in Start. Close and OK only hide the
            // dialog, while back also reopens the previous one.
            foreach (UIEventListener listener in _buttonsClose)
            {
                listener.onClick += OnButtonClose;
            }
            foreach (UIEventListener listener in _buttonsOk)
            {
                listener.onClick += OnButtonOk;
            }
            foreach (UIEventListener listener in _buttonsBack)
            {
                listener.onClick += OnButtonBack;
            }
        }

        protected virtual void OnDestroy()
        {
            // Destroying a dialog hides it, so it leaves the static list. If it was the last one
            // open, AllDialogsClosed fires.
            Hide();
        }
        
        private void OnButtonClose(GameObject go)
        {
            Hide();
        }
        
        private void OnButtonOk(GameObject go)
        {
            Hide();
        }
        
        private void OnButtonBack(GameObject go)
        {
            Hide(true);
        }
        
        public virtual void Show()
        {
            if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.getUIStrategy.isAccessClickOnBuildings)
            {
                return;
            }
            // Showing the current dialog again leaves _previous unchanged. For example, showing A,
            // then B, then B again keeps _previous at A, so back still leads to A.
            if (_current != this)
            {
                _previous = _current;
                _current = this;
            }
            gameObject.SetActive(true);
            AddOpenedDialog(this);
            FireShown();
            Assets.Scripts.AstroLords.Config.AppGlobalVariables.getUIStrategy.handleBuildingDialog(gameObject);
        }
        
        public virtual void Hide(bool goBack = false)
        {
            gameObject.SetActive(false);
            RemoveOpenedDialog(this);
            if (onClosed != null)
            {
                onClosed(this, EventArgs.Empty);
            }
            // Back navigation runs only after onClosed subscribers have been notified.
            if (goBack)
            {
                if (_previous == null)
                {
                    Debug.LogWarning("No previous dialog");
                }
                else
                {
                    ShowPreviousWindow();
                }
            }
        }
        
        protected virtual void ShowPreviousWindow()
        {
            _previous.Show();
        }
        private void FireShown()
        {
            if (onShown != null)
            {
                onShown(this, EventArgs.Empty);
            }
        }
}
