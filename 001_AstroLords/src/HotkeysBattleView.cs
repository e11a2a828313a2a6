/*
 * Places and labels the battle HUD's weapon slot buttons. Ticking _slotsReposition, in edit mode
 * or in play, lays the slots out on a circle once and renames them. Init shows only the slots that
 * hold a weapon and writes each slot's hotkey, with "Alpha" stripped, into the slot's first label.
 */
using System.Collections.Generic;
using AstroLords.Battle;
using Battle.Weapons;
using LinqTools;
using UnityEngine;

[ExecuteInEditMode]
public class HotkeysBattleView : MonoBehaviour 
{
    [SerializeField] private List<GameObject> _slots;
    [SerializeField] private bool _slotsReposition;
    [SerializeField] private float r = 220;

	void Start () 
    {
    }
	
	void Update () 
    {
        if(_slotsReposition)
        {            
            for (int i = 0; i < ShootingHotkeys.WeaponSlotsCount; i++)
            {
                _slots[i].transform.localPosition = GetSlotPositionPosition(i);
                _slots[i].name = "Slot" + (i + 1);
            }
            _slotsReposition = false;
        }
	}

    /// <summary>
    /// Slots are spaced 30° apart, starting at 15° and measured clockwise from straight up. With r
    /// = 220, slot 0 sits at about (56.9, 212.5).
    /// </summary>
    public Vector3 GetSlotPositionPosition(int index)
    {
        float angle = Mathf.PI/12;
        return new Vector3(
            r * Mathf.Sin(Mathf.PI / 6 * index + angle),
            r * Mathf.Cos(Mathf.PI / 6 * index + angle), 
            0);
    }

    public void Init(Dictionary<int, Battle.Weapons.Weapon> weapons)
    {        
        gameObject.SetActive(true);
        for (int i = 0; i < ShootingHotkeys.WeaponSlotsCount; ++i)
        {
            _slots[i].SetActive(weapons.ContainsKey(i));

            UILabel hotkeyLabel = _slots[i].GetComponentsInChildren<UILabel>(true).First();
            hotkeyLabel.text = ShootingHotkeys.GetHotkeysBySlot(i).ToString().Replace("Alpha", string.Empty);
        }
        
    }
    
}
