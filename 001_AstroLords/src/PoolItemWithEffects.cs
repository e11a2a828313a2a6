/*
 * Pool item that turns the AftereffectBehaviour components on this object and its children on and
 * off together with the item. The list of effects is gathered in Awake, or on first activation if
 * Awake has not run. A flag keeps OnActivated or OnDeactivated from being sent twice in a row.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolItemWithEffects : PoolItemByName
{
    bool _effectsActivated;
    List<AftereffectBehaviour> _effects;

    public override void Activate()
    {
        base.Activate();

        ActivateEffects();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        DeactivateEffects();
    }

    protected void DeactivateEffects()
    {
        if (!_effectsActivated)
            return;

        foreach (AftereffectBehaviour effect in _effects)
            effect.OnDeactivated();
        _effectsActivated = false;
    }

    protected void ActivateEffects()
    {
        if (_effects == null)
            Init();

        if (_effectsActivated)
            return;

        foreach (AftereffectBehaviour effect in _effects)
            effect.OnActivated();
        _effectsActivated = true;
    }

    protected virtual void Awake()
    {
        Init();
    }

    void Init()
    {
        _effects = new List<AftereffectBehaviour>();

        AftereffectBehaviour effect = GetComponent<AftereffectBehaviour>();
        if (effect != null)
        {
            _effects.Add(effect);
        }
        // Passing true includes inactive children. The Contains check drops the root component
        // added above, because GetComponentsInChildren also returns components on the object
        // itself.
        AftereffectBehaviour[] myEffects = GetComponentsInChildren<AftereffectBehaviour>(true);
        foreach (AftereffectBehaviour myEffect in myEffects)
        {
            if (!_effects.Contains(myEffect))
                _effects.Add(myEffect);
        }

    }
}
