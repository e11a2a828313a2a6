using System;

public interface IQuestsSoundSource
{
    /// <summary>
    /// Raised with the id of a quest the player has just received.
    /// </summary>
    event Action<long> OnNewQuestReceived;
}
