/*
 * Slides the scene's top, bottom, left and right GUI panels in and out. Each enabled instance
 * registers itself by panel type in a static dictionary. SetInterfaceShown looks it up and moves
 * its tween to the from position (shown) or the to position (hidden), either instantly or
 * animated. On mobile UI, UpdateView hides the panels that the topmost popup closing those beneath
 * it asks to hide, and shows the rest.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System;

public class SceneGUIHider : MonoBehaviour {
    public enum GUIType
    {
        TopPanel,
        BottomPanel,
        LeftPanel,
        RightPanel
    }

    [SerializeField]
    private GUIType _type;

    [SerializeField]
    private TweenPosition _tween;

    private bool _shown;
    private static Dictionary<GUIType, SceneGUIHider> _instances = new Dictionary<GUIType, SceneGUIHider>();

    private void OnEnable()
    {
        // Every enable starts in the shown state, at the tween's from position.
        _shown = true;
        _tween.transform.localPosition = _tween.from;
        // Only one hider per panel type may be enabled, because Dictionary.Add throws if the type
        // is already registered.
        AppUtils.Assert(!_instances.ContainsKey(_type), "Duplicate SceneGUIHider " + _type);
        _instances.Add(_type, this);
    }

    private void OnDisable()
    {
        _instances.Remove(_type);
    }

    public static void SetInterfaceShown(GUIType type, bool shown, bool instantly)
    {
        SceneGUIHider instance;
        if (!_instances.TryGetValue(type, out instance))
        {
            return;
        }
        // Nothing happens for an unregistered type or when the state does not change.
        if (instance._shown == shown)
        {
            return;
        }

        if (instantly)
        {
            instance._tween.transform.localPosition = shown ? instance._tween.from : instance._tween.to;
        }
        else
        {
            // Hiding plays the tween forward toward to, and showing plays it backward toward from.
            instance._tween.Play(!shown);
        }

        instance._shown = shown;
    }

    public static bool TopPanelShown
    {
        get
        {
	        // The indexer throws KeyNotFoundException if no top panel is enabled.
	        return _instances[GUIType.TopPanel]._shown;
    	}
    }

    public static void UpdateView()
    {
        if (!AppGlobalVariables.MobileUI)
        {
            return;
        }

        BasicMobilePopup topmostMobilePopup = null;
        var underlyingPopup = PopUpController.Instance.GetLastPopupClosingUnderlying();
        if (underlyingPopup != null)
        {
            topmostMobilePopup = underlyingPopup.GetComponent<BasicMobilePopup>();
        }
        foreach (GUIType type in Enum.GetValues(typeof(GUIType)))
        {
            SetInterfaceShown(type,
                topmostMobilePopup == null || !topmostMobilePopup.HidesGUIPart(type), false);
        }
    }
}
