/*
 * Shows one weapon slot's hotkey in the hotkey settings screen, with a highlight sprite for the
 * slot being edited. HotkeysSettingView calls Init on every slot when the selection changes and
 * UpdateHotkey after a rebinding. A click on the slot goes back to that view's SetSelectedSlot,
 * which re-Inits all slots so that only the clicked one is highlighted.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Battle;


namespace AstroLords.Hangar
{
    public class HotkeysSettingSlotView : MonoBehaviour 
    {        
        private bool _selected;
        public bool Selected
        {
            get { return _selected; } 
            // Setting the flag also shows or hides the highlight sprite, so the flag and the
            // sprite stay in step after every write.
            set 
            {
                _selected = value;
                _selection.gameObject.SetActive(value);
            }
        }
        
        [SerializeField] private UISprite _selection;
        [SerializeField] private UILabel _hotkey;
        private int _slotInd;

        private HotkeysSettingView _allHotkeys;
        
        /// <summary>
        /// The index and the owning view are stored before Selected and UpdateHotkey run, because
        /// UpdateHotkey reads _slotInd to look up the binding.
        /// </summary>
        public void Init(bool selected, int slotInd, HotkeysSettingView allHotkeys)
        {
            _slotInd = slotInd;
            _allHotkeys = allHotkeys;
            Selected = selected;
            UpdateHotkey();
        }
        
        public void UpdateHotkey()
		{
			string hotkeyValue;
			// Number-row keys show as the bare digit and an unbound slot (KeyCode.None) shows
			// blank. Any other key falls back to its enum name, e.g. KeyCode.F shows as "F".
			switch (ShootingHotkeys.GetHotkeysBySlot(_slotInd))
            {
                case KeyCode.Alpha0:
                    hotkeyValue = "0";
                    break;
                case KeyCode.Alpha1:
                    hotkeyValue = "1";
                    break;
                case KeyCode.Alpha2:
                    hotkeyValue = "2";
                    break;
                case KeyCode.Alpha3:
                    hotkeyValue = "3";
                    break;
                case KeyCode.Alpha4:
                    hotkeyValue = "4";
                    break;
                case KeyCode.Alpha5:
                    hotkeyValue = "5";
                    break;
                case KeyCode.Alpha6:
                    hotkeyValue = "6";
                    break;
                case KeyCode.Alpha7:
                    hotkeyValue = "7";
                    break;
                case KeyCode.Alpha8:
                    hotkeyValue = "8";
                    break;
                case KeyCode.Alpha9:
                    hotkeyValue = "9";
                    break;
                case KeyCode.None:
                    hotkeyValue = string.Empty;
                    break;
                default:
                    hotkeyValue = ShootingHotkeys.GetHotkeysBySlot(_slotInd).ToString();
                    break;
            }
			_hotkey.text = hotkeyValue;

		}

		public void OnClick()
        {            
            _allHotkeys.SetSelectedSlot(_slotInd);
        }
    }
}
