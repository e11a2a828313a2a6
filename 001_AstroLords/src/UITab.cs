/*
 * One tab button: selected, it shows its active look and its page; clicked (or made to act as if
 * clicked by a synchronized tab), it tells its listeners.
 */
using System;
using UnityEngine;

public class UITab : MonoBehaviour
{
    [SerializeField] private GameObject _activeState;
    [SerializeField] private GameObject _inactiveState;
    [SerializeField] private GameObject _content;

    public event Action<UITab> onClick;

    public void SetActive(bool active)
    {
        if (_activeState != null)
        {
            _activeState.SetActive(active);
        }
        if (_inactiveState != null)
        {
            _inactiveState.SetActive(!active);
        }
        if (_content != null)
        {
            _content.SetActive(active);
        }
    }

    public void SyncOnClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    private void OnClick()
    {
        SyncOnClick();
    }
}
