/*
 * Pool item whose deactivation is deferred so that its aftereffects can finish. Deactivate stops
 * the effects at once. A coroutine then waits _aftereffectDuration seconds before it clears the
 * particle systems and runs the base deactivation. ReadyForReusage reports false until that
 * delayed step has run.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.AstroLords.Config;

public class PoolItemWithAftereffect : PoolItemWithEffects
{
    bool _delayedDeactivationInProcess;
    bool _activated;

    [SerializeField]
    float _aftereffectDuration = 5.0f;

    public bool DelayedDeactivationInProcess
    {
        get
        {
            return _delayedDeactivationInProcess;
        }
    }

    public override bool ReadyForReusage
    {
        get
        {
            return !_activated;
        }
    }

    public override void Activate()
    {
        _delayedDeactivationInProcess = false;
        _activated = true;

        base.Activate();
    }

    public override void Deactivate()
    {
        // Repeated calls during the wait, and calls on an item that was never activated, are
        // ignored.
        if (!_activated || _delayedDeactivationInProcess)
            return;

        if (AppGlobalVariables.DebugDrawGeometryInBattle)
            DebugPanel.DrawCircle(transform.position, 30, Color.green, 5.0f);
        
        _delayedDeactivationInProcess = true;
        DeactivateEffects();

        if (!gameObject.activeInHierarchy)
            Debug.LogError("already deactivated");
        WaitAndDeactivate(this);
    }

    static void WaitAndDeactivate(PoolItemWithAftereffect poolItem)
    {
        // The coroutine runs on a shared object, not on this one, so it keeps running even if this
        // GameObject is deactivated.
        MonoBehaviourInstance.Instance.StartCoroutine(WaitingAndDeactivating(poolItem));
    }

    static IEnumerator WaitingAndDeactivating(PoolItemWithAftereffect poolItem)
    {
        yield return new WaitForSeconds(poolItem._aftereffectDuration);
        if (poolItem == null || poolItem.gameObject == null)
            yield break;
        poolItem.EndDelayedDeactivation();
    }

    public void EndDelayedDeactivation()
    {
        // Activate clears the in-process flag, so activating the item again during the wait
        // cancels the pending deactivation.
        if (!_delayedDeactivationInProcess)
            return;
        _delayedDeactivationInProcess = false;
        _activated = false;
        DeactivateBase();
    }

    void DeactivateBase()
    {
        foreach (ParticleSystem parSys in transform.GetComponentsInChildren<ParticleSystem>())
            parSys.Clear();

        base.Deactivate();
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
