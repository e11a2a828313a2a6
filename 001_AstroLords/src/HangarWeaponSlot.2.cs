public delegate void WeaponSlotDelegate(HangarWeaponSlot slot);
