/*
 * Base events that the sound controller plays effects for: building and conveyor work.
 */
using System;

public interface IBaseSoundSource
{
    event Action OnBuildingStarted;
    event Action OnStartConveyor;
    event Action OnBuildingDestoyed;
    event Action OnBuildingFinished;
    event Action OnFinishConveyor;
}
