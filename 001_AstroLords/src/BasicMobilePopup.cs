/*
 * Per-popup settings read by other code: which scene GUI parts the popup hides, whether it closes
 * popups beneath it, and whether its back is shown, with both flags defaulting to true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BasicMobilePopup : MonoBehaviour
{
    private const float BackgroundAlpha = 1f;

    [SerializeField]
    private List<SceneGUIHider.GUIType> _hiddenGUIParts;

    [SerializeField]
    private List<UISprite> _backs;

    [SerializeField]
    private bool _closesUnderlyingPopups = true;
    public bool ClosesUnderlyingPopups { get { return _closesUnderlyingPopups; } }

    [SerializeField]
    private bool _backVisible = true;
    public bool BackVisible { get { return _backVisible; } }

    public bool HidesGUIPart(SceneGUIHider.GUIType part)
    {
        return _hiddenGUIParts.Contains(part);
    }
}
