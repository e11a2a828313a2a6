/*
 * Sound source with a single event for a newly received incoming attack.
 */
using System;

public interface IIncomingAtackSoundSource
{
    event Action OnNewIncomingAtackReceived;
}
