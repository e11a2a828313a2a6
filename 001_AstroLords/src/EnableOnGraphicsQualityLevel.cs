/*
 * Turns components and objects on or off from the current graphics quality level, the
 * AdvancedEffects setting and the current scene. While enabled it observes
 * QualityResourcesController.QualityLevelObservable, and it re-evaluates on each notification and
 * once on enable.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

public class EnableOnGraphicsQualityLevel : MonoBehaviour, IObserver
{
    [SerializeField]
    private int _requiredQualityLevel;

    [SerializeField]
    private bool _exactQualityLevel;

    [SerializeField]
    private bool _requiresAdvancedEffectsEnabled;

    [SerializeField]
    private List<string> _requiredScenes;

    [SerializeField]
    private List<MonoBehaviour> _behavioursToEnable;

    [SerializeField]
    private List<GameObject> _gameObjectsToEnable;

    private void OnEnable()
    {
        QualityResourcesController.QualityLevelObservable.AddObserver(this);
        // Applies the rule at once instead of waiting for the next quality change.
        UpdateData(null);
    }

    private void OnDisable()
    {
        QualityResourcesController.QualityLevelObservable.RemoveObserver(this);
    }

    public void UpdateData(IObservable data)
    {
        bool enable = true;

        // Exact mode needs an equal level; otherwise the level is a minimum. With required 2,
        // level 1 disables and level 3 enables, but in exact mode level 3 disables.
        if (_exactQualityLevel)
        {
            if (QualitySettings.GetQualityLevel() != _requiredQualityLevel)
            {
                enable = false;
            }
        }
        else if (QualitySettings.GetQualityLevel() < _requiredQualityLevel)
        {
            enable = false;
        }
        

        // The scene check is skipped once the effects check has already disabled. A null or empty
        // scene list allows every scene.
        if (_requiresAdvancedEffectsEnabled && !SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects))
        {
            enable = false;
        }
        else if (_requiredScenes != null && _requiredScenes.Count > 0 && !_requiredScenes.Contains(Scene.CurrentScene))
        {
            enable = false;
        }

        if (_behavioursToEnable != null)
        {
            foreach (var behaviour in _behavioursToEnable)
            {
                behaviour.enabled = enable;
            }
        }

        if (_gameObjectsToEnable != null)
        {
            foreach (var go in _gameObjectsToEnable)
            {
                go.SetActive(enable);
            }
        }
    }
}
