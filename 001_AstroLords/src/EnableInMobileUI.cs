/*
 * On Awake, switches two lists of objects according to AppGlobalVariables.MobileUI: the first list
 * is active only in mobile UI and the second only outside it. A null list is skipped.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class EnableInMobileUI : MonoBehaviour {

    [SerializeField]
    private List<GameObject> _enabledParent;

    [SerializeField]
    private List<GameObject> _disabledParent;

    private void Awake() {
        if (_enabledParent != null) {
            foreach (var go in _enabledParent) {
                go.SetActive(AppGlobalVariables.MobileUI);
            }
        }

        if (_disabledParent != null) {
            foreach (var go in _disabledParent) {
                go.SetActive(!AppGlobalVariables.MobileUI);
            }
        }
    }
}
