/*
 * A popup that offers a list of elements (an icon and a text each) to choose from: a click on
 * one reports its index and closes the popup; closing it without a choice reports -1. The smiles
 * popup offers the chat smiles instead: its smile buttons (SmileyButtonMessage) send their symbol
 * sequence to OnSmileSelected, which reports it and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElementSelectionPopup : MonoBehaviour
{
    private const string PopupName = "General/ElementSelectionPopup";
    private const string SmilesPopupName = "General/SmilesSelectionPopup";

    [SerializeField]
    private GameObject _itemsParent;
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private Color _selectedColor = Color.yellow;

    private readonly List<GameObject> _items = new List<GameObject>();
    private Action<int> _onSelected;
    private Action<string> _onSmileSelected;

    /// <summary>
    /// Icons and texts may each be null; the element count is the longer list's. Icons are sprite
    /// names in the named atlas when useAtlas is set, in the main interface atlas otherwise. The
    /// caller maps the reported index to its data.
    /// </summary>
    public static ElementSelectionPopup Show(List<string> icons, List<string> texts, List<object> data, int selectedInd,
        Action<int> onSelected, bool useAtlas = false, string atlasName = null)
    {
        GameObject popUp = PopUpController.Instance.showPopUp(PopupName);
        ElementSelectionPopup popup = popUp != null ? popUp.GetComponent<ElementSelectionPopup>() : null;
        if (popup == null)
        {
            if (onSelected != null)
            {
                onSelected(-1);
            }
            return null;
        }
        UIAtlas atlas = AtlasManager.GetAtlasByName(useAtlas && !string.IsNullOrEmpty(atlasName) ? atlasName : AtlasManager.MainGUIAtlas);
        popup.Init(icons, texts, selectedInd, onSelected, atlas);
        return popup;
    }

    public static ElementSelectionPopup ShowSmiles(Action<string> onSelected)
    {
        GameObject popUp = PopUpController.Instance.showPopUp(SmilesPopupName);
        ElementSelectionPopup popup = popUp != null ? popUp.GetComponent<ElementSelectionPopup>() : null;
        if (popup == null)
        {
            if (onSelected != null)
            {
                onSelected(null);
            }
            return null;
        }
        popup._onSmileSelected = onSelected;
        return popup;
    }

    private void Init(List<string> icons, List<string> texts, int selectedInd, Action<int> onSelected, UIAtlas atlas)
    {
        _onSelected = onSelected;
        ClearItems();

        int count = Mathf.Max(icons != null ? icons.Count : 0, texts != null ? texts.Count : 0);
        for (int i = 0; i < count; ++i)
        {
            GameObject item = NGUITools.AddChild(_itemsParent, _itemPrefab);
            item.name = i.ToString("D3");
            item.SetActive(true);

            UISprite icon = item.GetComponentInChildren<UISprite>();
            if (icon != null)
            {
                bool hasIcon = icons != null && i < icons.Count && !string.IsNullOrEmpty(icons[i]);
                icon.gameObject.SetActive(hasIcon);
                if (hasIcon)
                {
                    if (atlas != null)
                    {
                        icon.atlas = atlas;
                    }
                    icon.spriteName = icons[i];
                }
            }
            UILabel label = item.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = texts != null && i < texts.Count ? texts[i] : string.Empty;
                if (i == selectedInd)
                {
                    label.color = _selectedColor;
                }
            }

            int index = i;
            UIEventListener.Get(item).onClick = go => Select(index);
            _items.Add(item);
        }

        UIGrid grid = _itemsParent.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.RepositionAfterSmallDelay();
        }
        UITable table = _itemsParent.GetComponent<UITable>();
        if (table != null)
        {
            table.RepositionAfterSmallDelay();
        }
    }

    private void ClearItems()
    {
        foreach (GameObject item in _items)
        {
            item.SetActive(false);
            Destroy(item);
        }
        _items.Clear();
    }

    private void Select(int index)
    {
        Action<int> onSelected = _onSelected;
        _onSelected = null;
        PopUpController.Instance.closePopup();
        if (onSelected != null)
        {
            onSelected(index);
        }
    }

    /// <summary>
    /// Sent by the smile buttons with their symbol sequence.
    /// </summary>
    public void OnSmileSelected(string smile)
    {
        Action<string> onSmileSelected = _onSmileSelected;
        _onSmileSelected = null;
        PopUpController.Instance.closePopup();
        if (onSmileSelected != null)
        {
            onSmileSelected(smile);
        }
    }

    /// <summary>
    /// The close button: nothing chosen.
    /// </summary>
    public void OnClosePressed()
    {
        Action<int> onSelected = _onSelected;
        Action<string> onSmileSelected = _onSmileSelected;
        _onSelected = null;
        _onSmileSelected = null;
        PopUpController.Instance.closePopup();
        if (onSelected != null)
        {
            onSelected(-1);
        }
        if (onSmileSelected != null)
        {
            onSmileSelected(null);
        }
    }
}
