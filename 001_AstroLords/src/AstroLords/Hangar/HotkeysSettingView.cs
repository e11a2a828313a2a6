/*
 * Runs the hotkey settings panel. A toggle swaps the weapons list for the slot list. While hotkey
 * editing is on, each keypress is bound through ShootingHotkeys to the slot in _selectedSlot, and
 * every slot label is refreshed. Slot clicks change the selection through SetSelectedSlot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Hangar
{
    public class HotkeysSettingView : MonoBehaviour 
    {
        [SerializeField] private GameObject _hotkeysParent;
        [SerializeField] private GameObject _weaponsParent;

        [SerializeField] private UIToggle _enableHotkeysToggle;
        [SerializeField] private List<HotkeysSettingSlotView> _slots;
        private int _selectedSlot;

        
        private bool _hotkeysEnabled;
        
        /// <summary>
        /// Every time the panel opens, the toggle starts unchecked.
        /// </summary>
        void OnEnable()
        {            
            _enableHotkeysToggle.isChecked = false;
        }

        /// <summary>
        /// Re-runs the toggle handler on close, so the panels and _hotkeysEnabled are brought back
        /// in line with the toggle's current state.
        /// </summary>
        void OnDisable()
        {  
            if(_hotkeysEnabled)
                HotkeysToggleChanged();            
        }

        public void HotkeysToggleChanged()
        {
            _hotkeysParent.SetActive(_enableHotkeysToggle.isChecked);
            _weaponsParent.SetActive(!_enableHotkeysToggle.isChecked);
            _selectedSlot = 0;

            _hotkeysEnabled = _enableHotkeysToggle.isChecked;
            if (_enableHotkeysToggle.isChecked)
                SetSelectedSlot(0);
        }

        public void SetSelectedSlot(int slotInd)
        {
            _selectedSlot = slotInd;
            for (int i = 0; i < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount; ++i)
            {
                _slots[i].Init(i == _selectedSlot, i, this);
            }
        }

        void Update()
        {            
            if (!_hotkeysEnabled)
                return;

            if (AstroInput.anyKeyDown)
            {            
                // Every KeyCode value is polled. If several keys are down in one frame, each one
                // is passed in turn to SetHotkeysForSlot for the same slot. The left and right
                // mouse buttons are skipped, so clicking a slot cell does not rebind it.
                foreach (KeyCode key in System.Enum.GetValues (typeof(KeyCode)))
                {
                    if (key == KeyCode.Mouse1 || key == KeyCode.Mouse0)
                        continue;

                    if (AstroInput.GetKeyDown(key) == true)
                    {
						AstroLords.Battle.ShootingHotkeys.SetHotkeysForSlot(key, _selectedSlot);
						
						for (int i = 0; i < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount; ++i)
						{							
							_slots[i].UpdateHotkey();
						}
                    }
                }
            }
        }
    }
}
