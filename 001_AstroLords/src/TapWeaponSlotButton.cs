using UnityEngine;
using AstroLords;

/// <summary>
/// Class for weapon slot buttons. Implements tap logic.
/// </summary>
public class TapWeaponSlotButton : BaseWeaponSlotButton {
	public override event OnWeaponSlotButton onTap;
	
	protected void OnPress(bool isPressed) {
		if (enabled && isPressed) Use();
	}
	
	override protected void OnButtonKeyPressed() {
		Use();
	}
	
	override protected void OnOtherButtonKeyPressed() {
	}
	
	protected void Use() {
		if(onTap != null) onTap(this, null);
	}

}
