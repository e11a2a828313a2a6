/*
 * Sound source with events for advisor invites, tutorial tips and mail reads.
 */
using System;

public interface IAdvisorNotificationSoundSource
{
    event Action OnInviteToBattleSound;
    event Action OnTutorialTipSound;
    event Action OnMailReadSound;
}
