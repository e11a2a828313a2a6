/*
 * One row of the icon dropdown: an icon sprite, a label, a selection marker and a tinted back,
 * each optional and skipped when unassigned. Show(item) copies another row's icon and text into
 * this one without marking it selected, which is how the dropdown mirrors its chosen item.
 */
using UnityEngine;


public class PopupListWithIconsItem : MonoBehaviour
{
    [SerializeField]
    private UISprite _ico;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private GameObject _selected;
    [SerializeField]
    private UISprite _back;

    public string AtlasName { get { return _ico == null ? string.Empty : _ico.atlas.name; } }

    public void Show(string spriteName, string text, bool selected)
    {
        if (_ico != null)
        {
            // An empty name hides the icon object, but the name is still written to the sprite.
            if(string.IsNullOrEmpty(spriteName))
                _ico.gameObject.SetActive(false);
            else
                _ico.gameObject.SetActive(true);

            _ico.spriteName = spriteName;
        }

        ChangeText(text);
        SetSelected(selected);
    }
    public void Show(PopupListWithIconsItem item)
    {
        // The source row needs a label; a source without an icon gives an empty name, which hides
        // the icon here.
        string icon = item._ico == null ? string.Empty : item._ico.spriteName;
        Show(icon, item._text.text, false);
    }

    public void ChangeText(string text)
    {
        if (_text != null)
        {
            _text.text = text;
        }
    }

    public void SetSelected(bool selected)
    {
        if (_selected != null)
        {
            _selected.SetActive(selected);
        }
    }

    public void SetColor(Color color)
    {
        if (_back != null)
        {
            _back.color = color;
        }
    }
}
