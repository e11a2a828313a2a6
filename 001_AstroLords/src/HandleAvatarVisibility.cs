/*
 * In LateUpdate, enables the avatar texture only while its parent widget's centre is visible in
 * the widget's panel, changing enabled only when it differs.
 */
using UnityEngine;

public sealed class HandleAvatarVisibility
    : MonoBehaviour
{
    [SerializeField]
    private UITexture _avatarTexture;
    
    [SerializeField]
    private UIWidget _parentWidget;
    [SerializeField]
    private UIPanel _panel;

    private void Start()
    {
        // Replaces the serialized panel with the parent widget's own panel.
        _panel = _parentWidget.panel;
    }

    private void LateUpdate()
    {
        if (_parentWidget == null ||
            _avatarTexture == null ||
            _panel == null)
        {
            return;
        }

        if (!_panel.IsVisibleByCenter(_parentWidget) && _avatarTexture.enabled)
        {
            _avatarTexture.enabled = false;
        }
        else if (_panel.IsVisibleByCenter(_parentWidget) && !_avatarTexture.enabled)
        {
            _avatarTexture.enabled = true;
        }
    }
}
