/*
 * Sound source with events for the start and the end of a science.
 */
using System;

public interface IScienceSoundSource
{
    event Action OnScienceStarted;
    event Action OnScienceFinished;
}
