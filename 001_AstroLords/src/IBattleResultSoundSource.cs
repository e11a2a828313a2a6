/*
 * Sound source with a win event and a defeat event for battle results.
 */
using System;

public interface IBattleResultSoundSource
{
    event Action OnBattleResultWin;
    event Action OnBattleResultDefeat;
}
