/*
 * Toggles a list between normal and edit mode and deletes the items ticked in edit mode. Through
 * Init, the owner supplies a function that lists the shown items and a delete callback. Each item
 * exposes an EditableView that switches its own parents and clears its checkbox. Init must be
 * called before any button handler, since the handlers call both delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditModeView : MonoBehaviour
{
    [SerializeField] private GameObject _editModeParent;
    [SerializeField] private GameObject _normalModeParent;
    [SerializeField] private WaitingArrowWithBlackout _removeWaiting;

    private bool _editMode = false;

    private Func<IEnumerable<IItem>> _getShownItems;
    private Action<List<IItem>, Action<bool>> _deleteItems;

    [Serializable]
    public class EditableView
    {
        [SerializeField] private GameObject _editModeParent;
        [SerializeField] private GameObject _normalModeParent;
        [SerializeField] private UICheckbox _selection;

        private bool _editMode = false;

        public bool Selected
        {
            get
            {
                return _selection.isChecked;
            }
        }

        public void EnableEditMode(bool enable, bool force)
        {
            // A repeated call for the same mode is ignored unless force is set. Any call that
            // passes this check clears the checkbox, so no selection survives a mode switch.
            if (_editMode == enable && !force)
            {
                return;
            }
            _editMode = enable;

            if (_selection != null)
            {
                _selection.isChecked = false;
            }

            // The normal parent is switched only when an edit parent is assigned.
            if (_editModeParent != null)
            {
                _editModeParent.SetActive(enable);
                _normalModeParent.SetActive(!enable);
            }
        }
    }

    public interface IItem
    {
        EditableView Editable { get; }
    }

    public void Init(Func<IEnumerable<IItem>> GetShownItems, Action<List<IItem>, Action<bool>> deleteItems)
    {
        _getShownItems = GetShownItems;
        _deleteItems = deleteItems;
        // Forced so both parents are set even though _editMode already starts false.
        EnableEditMode(false, true);
    }

    public void EnableEditMode(bool enable, bool force)
    {
        if (_editMode == enable && !force)
        {
            return;
        }
        _editMode = enable;

        _editModeParent.SetActive(enable);
        _normalModeParent.SetActive(!enable);

        foreach (var item in _getShownItems())
        {
            // Items get force false, so an item already in the requested mode keeps its checkbox
            // state.
            item.Editable.EnableEditMode(enable, false);
        }
    }

    public void OnEditPressed()
    {
        EnableEditMode(true, false);
    }

    public void OnDoneEditPressed()
    {
        EnableEditMode(false, false);
    }

    public void OnDeletePressed()
    {
        List<IItem> itemsToDelete = new List<IItem>();
        foreach (IItem item in _getShownItems())
        {
            if (item.Editable.Selected)
            {
                itemsToDelete.Add(item);
            }
        }

        _removeWaiting.ShowWaiting();
        // Whatever the success flag, the overlay is hidden and the list leaves edit mode.
        RemoveItems(itemsToDelete, success =>
        {
            _removeWaiting.Hide();
            EnableEditMode(false, false);
        });
    }

    private void RemoveItems(List<IItem> itemsToDelete, Action<bool> onComplete)
    {
        // With nothing selected, the method completes with true at once and does not call the
        // delete delegate.
        if (itemsToDelete.Count == 0)
        {
            if (onComplete != null)
            {
                onComplete(true);
            }
            return;
        }
        _deleteItems(itemsToDelete, onComplete);
    }
}
