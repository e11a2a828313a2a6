/*
 * A dropdown that shows the chosen item in _selectedItemView and the options either in its own
 * tweened list of PopupListWithIconsItem views or, with _useSelectionPopup, in an
 * ElementSelectionPopup. SetItems must come before selection or colour calls: it fills the views
 * or the copied lists, stores the item objects behind SelectedItem, and resets direction and
 * colour state. A click selects an item and notifies _eventReceiver by SendMessage; the built-in
 * list closes when UICamera's selected object moves elsewhere, and opens up or down depending on
 * which half of the screen holds the control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;


public class PopupListWithIcons : MonoBehaviour
{
    [SerializeField]
    private PopupListWithIconsItem _selectedItemView;
    [SerializeField]
    private List<PopupListWithIconsItem> _itemsInPopup;

    [SerializeField]
    private UISprite _popupBack;
    [SerializeField]
    private UIGrid _itemsGrid;

    private int _itemsCount;

    /// <summary>
    /// If true opens Selection Popup
    /// </summary>
    [SerializeField]
    private bool _useSelectionPopup;

    [SerializeField]
    private GameObject _eventReceiver;
    [SerializeField]
    private string _functionName = "OnSelectionChange";

    [SerializeField]
    private UITweener _popupList;

    public bool Locked { get; set; }

    private GameObject _lastHoveredObject;

    private int _selectedInd;
    public int SelectedInd { get { return _selectedInd;} set { SetSelected(value); } }

    private int _count;

    private ArrayList _items;

    private const int BorderHeight = 0;

    private bool _opensDown = true;

    private List<string> _iconsForPopup;
    private List<string> _textsForPopup;
    private List<Color> _itemColors;

    private Vector3 _defaultTweenerOpenedPos;

    private bool _directionInited;

    /// <summary>
    /// The list's local position is saved as the base that opening offsets are added to; in
    /// selection-popup mode _popupList is never used, so it need not be assigned.
    /// </summary>
    void Awake()
    {
        if (_useSelectionPopup)
        {
            return;
        }
        
        _defaultTweenerOpenedPos = _popupList.transform.localPosition;
    }

    public void SetItems(List<string> icons, List<string> texts, int selected)
    {
        SetItems(icons, texts, selected, null);
    }

    /// <summary>
    /// Yields null rather than throwing when no item objects were given or the index is out of
    /// range, including -1.
    /// </summary>
    public object SelectedItem { get { return _items!=null && _selectedInd >-1 && _selectedInd < _items.Count ? _items[_selectedInd] : null; } }
    public object GetItem(int i) { return _items[i]; }

    public void SetItems(List<string> icons, List<string> texts, int selected, ArrayList items)
    {
        _items = items;
        // Without icons, a list of empty names as long as texts is built, which hides the icon in
        // each view.
        if (icons == null)
        {
            icons = new List<string>((IEnumerable<string>)texts);
            for (int i = 0; i < icons.Count; ++i) { icons[i] = string.Empty; }
        }
        if (_popupBack != null)
        {
            // The back grows one grid cell per text, e.g. 4 texts with cellHeight 30 give a y
            // scale of 120.
            _popupBack.transform.localScale = new Vector3(_popupBack.transform.localScale.x, _itemsGrid.cellHeight*texts.Count, 1);
        }

        if (!_useSelectionPopup)
        {
            // The loop below indexes _itemsInPopup up to texts.Count - 1, so AdjustViewsCount has
            // to leave at least that many views.
            AppUtils.AdjustViewsCount(_itemsInPopup, _itemsGrid.gameObject, _selectedItemView, texts.Count, false);
            MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsGrid);
            for (int i = 0; i < texts.Count; ++i)
            {
                _itemsInPopup[i].Show(icons[i], texts[i], i == selected);
            }
            // The list returns to its base position; the opening offset is reapplied on the next
            // click because _directionInited is cleared below.
            _popupList.transform.localPosition = _defaultTweenerOpenedPos;
        }
        else
        {
            _iconsForPopup = new List<string>();
            foreach (var icon in icons)
            {
                _iconsForPopup.Add(icon);
            }
            _textsForPopup = new List<string>();
            foreach (var text in texts)
            {
                _textsForPopup.Add(text);
            }
        }

        _itemsCount = texts.Count;

        // A selected index of -1 or past the end shows an empty selected view.
        var icon_ = icons != null && icons.Count > selected && selected != -1 ? icons[selected] : string.Empty;
        var text_ = texts != null && texts.Count > selected && selected != -1 ? texts[selected] : string.Empty;
        _selectedItemView.Show(icon_, text_, false);
        _selectedInd = selected;
        _count = texts.Count;

        // Clearing these makes the next click recompute the opening offset for the new item count.
        _directionInited = false;
        _opensDown = true;

        // Colours set for a previous item set are dropped.
        _itemColors = null;
    }

    public void ChangeText(int i, string text)
    {
        _textsForPopup[i] = text;
        if (_itemsInPopup.Count > i)
        {
            _itemsInPopup[i].ChangeText(text);
        }
        if (_selectedInd == i)
        {
            _selectedItemView.ChangeText(text);
        }
    }

    public void SetItemColors(List<Color> colors)
    {
        if (_useSelectionPopup)
        {
            return;
        }

        // Colours pair with views by index, so both counts must match.
        AppUtils.Assert(colors.Count == _itemsInPopup.Count, "Colors count should match items count");
        _itemColors = colors;
        UpdateItemColors();
    }

    private void UpdateItemColors()
    {
        if (_itemColors == null || _useSelectionPopup)
        {
            return;
        }

        // The selected view takes the colour at SelectedInd, so that index must be valid for the
        // colour list.
        _selectedItemView.SetColor(_itemColors[SelectedInd]);
        for (int i = 0; i < _itemsInPopup.Count; ++i)
        {
            _itemsInPopup[i].SetColor(_itemColors[i]);
        }
    }

    void Update()
    {
        // Selecting anything other than the selected-item view closes the list, once per change of
        // UICamera.selectedObject.
        if (UICamera.selectedObject != _lastHoveredObject && UICamera.selectedObject != _selectedItemView.gameObject)
        {
            _lastHoveredObject = UICamera.selectedObject;
            OnLooseSelection();
        }
    }

    /// <summary>
    /// Serves both the selected-item view and the list items: the target is compared with each
    /// shown view and SetSelected runs only on a match, but the change message is sent on every
    /// unlocked click, even when the target is the selected-item view.
    /// </summary>
    public void OnItemClicked(GameObject target)
    {
        if (Locked)
        {
            return;
        }

        if (_useSelectionPopup)
        {
            ElementSelectionPopup.Show(_iconsForPopup, _textsForPopup, null, SelectedInd, OnItemInPopupSelected, true, _selectedItemView.AtlasName);
            return;
        }

        UpdateOpeningDirection();

        // _count is the text count from SetItems, so only shown views are compared.
        for(int i=0; i<_count; ++i)
        {
            if (_itemsInPopup[i].gameObject == target)
            {
                SetSelected(i);
            }
        }

        SendSelectionChanged();
    }

    private void OnItemInPopupSelected(int selectedInd)
    {
        SetSelected(selectedInd);
        SendSelectionChanged();
    }

    private void SendSelectionChanged()
    {
        // DontRequireReceiver keeps a missing handler from raising an error; nothing is sent
        // outside play mode.
        if (_eventReceiver != null && !string.IsNullOrEmpty(_functionName) && Application.isPlaying)
        {
            _eventReceiver.SendMessage(_functionName, UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Also reached through the SelectedInd setter; the index must be valid for the current items.
    /// </summary>
    public void SetSelected(int ind)
    {
        _selectedInd = ind;

        if (_useSelectionPopup)
        {
            _selectedItemView.Show(_iconsForPopup[_selectedInd], _textsForPopup[_selectedInd], true);
        }
        else
        {
            // Copies icon and text from the chosen list view, then marks only that view as
            // selected.
            _selectedItemView.Show(_itemsInPopup[_selectedInd]);
            for(int i=0; i<_count; ++i)
            {
                _itemsInPopup[i].SetSelected(i==ind);
            }

            if (_itemColors != null)
            {
                _selectedItemView.SetColor(_itemColors[_selectedInd]);
            }
        }
    }

    private void OnLooseSelection()
    {
        if (_useSelectionPopup)
        {
            return;
        }

        if (_popupList != null)
        {
            _popupList.Play(false);
        }
    }

    private void UpdateOpeningDirection()
    {
        if (_useSelectionPopup)
        {
            return;
        }

        // The list opens downward when the control sits in the upper half of the screen; the
        // offset is only recomputed when that choice flips or after SetItems reset it.
        bool opensDown = UICamera.currentCamera.WorldToScreenPoint(transform.position).y > Screen.height/2;
        if (opensDown == _opensDown && _directionInited)
        {
            return;
        }

        var tableBounds = NGUIMath.CalculateRelativeWidgetBounds(_selectedItemView.transform);
        // The offset is the selected view's height times the item count plus one, e.g. a 30-unit
        // view with 4 items moves the list 150 units down or up.
        var openingHeight = tableBounds.size.y * (_itemsCount + 1);
        var heightVector = Vector3.up * openingHeight;
        if (opensDown)
        {
            heightVector = -(heightVector);
        }

        _popupList.transform.localPosition = _defaultTweenerOpenedPos + heightVector;

        
        // A TweenPosition also gets its target moved, so the tween ends at the offset position.
        var tweenPos = _popupList as TweenPosition;
        if (tweenPos != null)
        {
            tweenPos.to = _defaultTweenerOpenedPos + heightVector;
        }

        _opensDown = opensDown;

        _directionInited = true;
    }
}
