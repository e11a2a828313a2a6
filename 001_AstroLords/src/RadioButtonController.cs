using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps at most one of the radio buttons below it checked: checking one unchecks the others.
/// UpdateContents picks up buttons added or removed since.
/// </summary>
public class RadioButtonController : MonoBehaviour
{
    private readonly List<RadioButtonHandler> _handlers = new List<RadioButtonHandler>();

    private void Awake()
    {
        UpdateContents();
    }

    public void UpdateContents()
    {
        _handlers.Clear();
        foreach (RadioButtonHandler handler in GetComponentsInChildren<RadioButtonHandler>(true))
        {
            handler.Controller = this;
            _handlers.Add(handler);
        }
    }

    public void OnChecked(RadioButtonHandler checkedHandler)
    {
        foreach (RadioButtonHandler handler in _handlers)
        {
            if (handler != null && handler != checkedHandler)
            {
                handler.SetCheckProgramatically(false);
            }
        }
    }
}
