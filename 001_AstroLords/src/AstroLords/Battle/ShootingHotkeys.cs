/*
 * Maps the twelve weapon slots to keyboard keys: built-in defaults, overridden per player by
 * values stored in PlayerPrefs. Init must run before the other methods, since _keyCodes stays null
 * until then. Assigning a key to a slot first clears the first slot found already holding that
 * key, so the key is not bound twice.
 */
using UnityEngine;
using System;
using AstroLords.Player;

namespace AstroLords.Battle
{
    public static class ShootingHotkeys
    {
        private const int HOTKEYS_COUNT = 12;
        /// <summary>
        /// One hotkey per weapon slot, so both counts stay equal.
        /// </summary>
        public const int WeaponSlotsCount = HOTKEYS_COUNT;

        private static KeyCode[] _keyCodes;

        /// <summary>
        /// Includes the current player name, so each player has separate bindings, e.g. slot 4 is
        /// stored under "&lt;name&gt;_HotKey_Slot_4".
        /// </summary>
        private static string GetPrefsKey(int slotInd)
        {
            return
                $"{PlayerModel.CurrPlayerName}_HotKey_Slot_{slotInd}";
        }

        public static void Init()
        {
            _keyCodes = new[]
            {
                KeyCode.Alpha1,
                KeyCode.Alpha2,
                KeyCode.Alpha3,
                KeyCode.Q,
                KeyCode.W,
                KeyCode.E,
                KeyCode.A,
                KeyCode.S,
                KeyCode.D,
                KeyCode.Z,
                KeyCode.X,
                KeyCode.C
            };

            //загружаем хоткеи для всех слотов
            for (var i = 0; i < HOTKEYS_COUNT; i++)
            {
                var playerPrefsKey = GetPrefsKey(i);
                // A slot with no saved value keeps its default, e.g. slot 3 stays Q.
                if (!PlayerPrefs.HasKey(playerPrefsKey)) continue;
                // Enum.Parse throws on a saved string that is not a KeyCode name. Values written
                // by SetHotkeysForSlot come from KeyCode.ToString, so they parse back.
                _keyCodes[i] = (KeyCode) Enum.Parse(typeof (KeyCode), PlayerPrefs.GetString(playerPrefsKey));
            }
        }

        public static KeyCode GetHotkeysBySlot(int slot)
        {
            // A slot outside 0..11 throws IndexOutOfRangeException.
            return _keyCodes[slot];
        }

        public static bool SetHotkeysForSlot(KeyCode key, int slot)
        {
            for (var i = 0; i < HOTKEYS_COUNT; i++)
            {
                // Only the first slot holding the key is cleared, and None is stored for it so it
                // stays cleared after the next Init.
                if (_keyCodes[i] != key) continue;
                _keyCodes[i] = KeyCode.None;
                PlayerPrefs.SetString(GetPrefsKey(i), KeyCode.None.ToString());
                break;
            }
            _keyCodes[slot] = key;
            PlayerPrefs.SetString(GetPrefsKey(slot), key.ToString());
            return true;
        }
    }
}
