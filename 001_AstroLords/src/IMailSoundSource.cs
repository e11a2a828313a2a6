/*
 * Sound source with a single event for newly arrived mail.
 */
using System;

public interface IMailSoundSource
{
    event Action OnNewMail;
}
