/*
 * The advisor's short notices: a mission has left, a letter has come, an alert for the player.
 * Notices wait in a queue and are shown one at a time, each for ShowTime seconds, with the
 * advisor's sound; Update shows the next one when no battle is on and the popups are ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdvisorNotificationController : IAdvisorNotificationSoundSource
{
    private const float ShowTime = 3f;

    private class Notice
    {
        public string text;
        public Action<AdvisorNotificationController> playSound;
    }

    public static AdvisorNotificationController Instance { get; private set; }

    public event Action OnInviteToBattleSound;
    public event Action OnTutorialTipSound;
    public event Action OnMailReadSound;

    private readonly Queue<Notice> _notices = new Queue<Notice>();
    private float _nextShowTime;

    public static void Init()
    {
        if (Instance == null)
        {
            Instance = new AdvisorNotificationController();
        }
    }

    public void OnMissionDepartured()
    {
        Enqueue(AstroLordsLocalization.getValue("ADVISOR_MISSION_DEPARTURED"), advisor => Raise(advisor.OnTutorialTipSound));
    }

    public void OnMailReceived(string mailId, string text)
    {
        Enqueue(text, advisor => Raise(advisor.OnMailReadSound));
    }

    public void OnAlertShown(string messageKey)
    {
        Enqueue(AstroLordsLocalization.getValue(messageKey), advisor => Raise(advisor.OnInviteToBattleSound));
    }

    public void Update()
    {
        if (_notices.Count == 0 || Time.realtimeSinceStartup < _nextShowTime)
        {
            return;
        }
        if (BattleClient.BattleEntered || PopUpController.Instance == null || !PopUpController.Instance.PopupsInitedNotBetweenScene)
        {
            return;
        }
        Notice notice = _notices.Dequeue();
        _nextShowTime = Time.realtimeSinceStartup + ShowTime;
        notice.playSound(this);
        AutoClosedAlert.Show(notice.text, ShowTime);
    }

    private void Enqueue(string text, Action<AdvisorNotificationController> playSound)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        _notices.Enqueue(new Notice { text = text, playSound = playSound });
    }

    private static void Raise(Action soundEvent)
    {
        if (soundEvent != null)
        {
            soundEvent();
        }
    }
}
