/*
 * Replay control panel: on enable it shows its parent only while a replay is playing and resets
 * the speed checkboxes. Each button sets the shared static replay speed that
 * BattleRepeatController reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class ReplayView : MonoBehaviour
    {
        [SerializeField] private GameObject _replayParent;
        [SerializeField] private List<UICheckbox> _speedButtons;

        private void OnEnable()
        {
            if (_replayParent != null)
                _replayParent.SetActive(BattleRepeatController.ReplayIsPlaying);

            for (int i = 0; i < _speedButtons.Count; i++)
            {
                // Only the checkbox at index 1 starts checked; every other one is cleared.
                _speedButtons[i].isChecked = i == 1;
            }
        }

        public void OnPausePressed ()
        {
            // Speed 0 pauses because the accumulated time shift then cancels the elapsed client
            // ticks.
            BattleRepeatController.SetSpeed(0);
        }

        public void OnPlayPressed ()
        {
            BattleRepeatController.SetSpeed(1);
        }
        
        public void OnPlay2XPressed ()
        {
            BattleRepeatController.SetSpeed(2);
        }

        public void OnPlay4XPressed ()
        {
            BattleRepeatController.SetSpeed(4);
        }
        
        public void OnPlay8XPressed ()
        {
            BattleRepeatController.SetSpeed(8);
        }
    }
}
