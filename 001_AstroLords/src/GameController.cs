/*
 * Runs as a singleton that survives scene loads and drives many game subsystems each frame once
 * the player is logged in. It also offers deferred calls that run when a condition becomes true.
 * WaitingConditionAndCallAction queues actions and either runs them at once or polls the condition
 * at each frame end through MonoBehaviourInstance's coroutine runner. Two shared waiters gate
 * calls on popups being initialised and on not being inside a battle.
 * ExecuteAfterConditionSatisfied builds a separate one-off waiter for each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;
using AstroLords.Quests;
using AstroLords.Premium;
using AstroLords.Generals;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController Instance { get; private set; }

    void Awake()
    {
        // A second instance destroys its object. Awake still goes on to subscribe, and that
        // instance's OnDestroy removes the handler again.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            BaseClient.DontDestroyOnLoad(gameObject, false);
        }        

        NetworkCommandsProcessor.Instance.OnLoginWiaWeb += OnLoginWiaWebResponse;
    }

    void OnDestroy()
    {
        NetworkCommandsProcessor.Instance.OnLoginWiaWeb -= OnLoginWiaWebResponse;
    }

    /// <summary>
    /// Only logs a failure; success needs no action here.
    /// </summary>
    void OnLoginWiaWebResponse(CommandData data)
    {
        bool success = NetworkCommandsProcessor.GetSuccess(data);
        if (!success)
        {
            Debug.Log("OnLoginWiaWeb failed");
        }
    }
	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Actions queued while the condition is false are kept until a later check sees it true. They
    /// then all run together in enqueue order.
    /// </summary>
    class WaitingConditionAndCallAction
    {
        private readonly Func<bool> _condition;
        private readonly List<Action> _actions = new List<Action>();

        public WaitingConditionAndCallAction(Func<bool> condition)
        {
            _condition = condition;
        }

        public void Enqueue(Action action)
        {
            _actions.Add(action);
            // Each Enqueue made while the condition is false starts its own polling coroutine. The
            // first one to see the condition true runs the whole queue, and the rest find it
            // empty.
            if (_condition())
            {
                CallMethods();
            }
            else
            {
                MonoBehaviourInstance.Instance.StartCoroutine(WaitingForConditionAndCallAction());
            }
        }

        private IEnumerator WaitingForConditionAndCallAction()
        {            
            while (!_condition())
            {
                yield return new WaitForEndOfFrame();
            }

            CallMethods();
        }

        private void CallMethods()
        {
            // Copying and clearing first lets an action enqueue more work without changing the
            // list being iterated. That new work is handled by its own Enqueue pass.
            List<Action> actions = new List<Action>(_actions);
            _actions.Clear();
            foreach (Action action in actions)
            {
                if (action != null)
                {
                    action();
                }
            }
        }
    }

    private WaitingConditionAndCallAction _popupsInitedWaiter = new WaitingConditionAndCallAction(() => PopUpController.Instance.PopupsInitedNotBetweenScene);
    public void WaitForPopupsInitedAndCall(Action method)
    {
        _popupsInitedWaiter.Enqueue(method);
    }

    /// <summary>
    /// True outside the "fight" scene, or inside it before the battle is entered.
    /// </summary>
    private WaitingConditionAndCallAction _notBattleWaiter = new WaitingConditionAndCallAction(() => Scene.CurrentSceneName != "fight" || !BattleClient.BattleEntered);
    public void WaitForNotBattleAndCall(Action method)
    {
        _notBattleWaiter.Enqueue(method);
    }

    public static void ExecuteAfterConditionSatisfied(Func<bool> condition, Action action)
    {
        WaitingConditionAndCallAction waitingAndTask = new WaitingConditionAndCallAction(condition);
        waitingAndTask.Enqueue(action);
    }
	
	// Update is called once per frame
	void Update () {
        // The debug switch and the login check each stop all per-frame subsystem updates.
        if (DebugPanel.GetSwitchEnabled(DebugPanel.SwitchsEnum.BlockGameControllerUpdate))
        {
            return;
        }

        if (!BaseModel.LoggedIn)
        {
            return;
        }

        if (PremiumServicesController.Instance != null)
        {
            PremiumServicesController.Instance.Update();
        }

        QuestsController.Instance.Update();
        GeneralController.Update();
        AstroLords.OortCloud.OortController2.Update();
        AstroLords.Science.ScienceController2.Update();
        BuildingStateVisualizationController.UpdateDebug();
        BuildingStateVisualizationView.Instance.Update();
        if (AstroLords.Shop.ShopController2.Instance != null)
        {
            AstroLords.Shop.ShopController2.Instance.Update();
        }
        PlayerShortInfoManager.Update();
        MissionController.Update();
        AstroLords.Fractions.FractionController.Update();
        AstroLords.Quests.QuestNotificationsManager.Update();
        ChatController.Update();
        CaptainsPanel.ShowHireFirstGeneralPopupIfNeeded();

        if (AdvisorNotificationController.Instance != null)
        {
            AdvisorNotificationController.Instance.Update();
        }
	}
}
