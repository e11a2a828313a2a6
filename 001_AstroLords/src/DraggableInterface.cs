/*
 * A piece of interface the player may drag to another place (the battle's weapon slots). Init
 * names the key its place is kept under and, when asked, moves it to the kept place. While
 * DraggingEnabled, NGUI drags move it and releasing keeps the new place.
 */
using UnityEngine;

public class DraggableInterface : MonoBehaviour
{
    private string _prefsKey;

    public bool DraggingEnabled { get; set; }

    public void Init(bool restoreSavedPosition, string prefsKey)
    {
        _prefsKey = prefsKey;
        if (restoreSavedPosition && !string.IsNullOrEmpty(_prefsKey) && PlayerPrefs.HasKey(_prefsKey + "X") && PlayerPrefs.HasKey(_prefsKey + "Y"))
        {
            Vector3 position = transform.localPosition;
            position.x = PlayerPrefs.GetFloat(_prefsKey + "X");
            position.y = PlayerPrefs.GetFloat(_prefsKey + "Y");
            transform.localPosition = position;
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (!DraggingEnabled)
        {
            return;
        }
        // Screen pixels become local units through the parent's scale.
        Vector3 scale = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
        Vector3 position = transform.localPosition;
        position.x += delta.x / Mathf.Max(scale.x, 0.0001f);
        position.y += delta.y / Mathf.Max(scale.y, 0.0001f);
        transform.localPosition = position;
    }

    private void OnPress(bool pressed)
    {
        if (pressed || !DraggingEnabled || string.IsNullOrEmpty(_prefsKey))
        {
            return;
        }
        PlayerPrefs.SetFloat(_prefsKey + "X", transform.localPosition.x);
        PlayerPrefs.SetFloat(_prefsKey + "Y", transform.localPosition.y);
        PlayerPrefs.Save();
    }
}
