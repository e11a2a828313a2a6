/*
 * Keeps the base's spare weapons, one HangarWeapon per EntityType. The weapon panel draws ammo
 * from it and returns ammo to it.
 */
using UnityEngine;
using System.Collections.Generic;
using Astrolords.Datatypes;

public class HangarWeaponStorage 
{
	readonly Dictionary<EntityType, HangarWeapon> _weapons = new Dictionary<EntityType, HangarWeapon>();

	public HangarWeaponStorage()
	{
	}

	public HangarWeaponStorage(IEnumerable<CommandData> data)
	{
		foreach (var tmpWeapon in data) 
		{
			_weapons[(EntityType)tmpWeapon.GetInt("type")] = new HangarWeapon(tmpWeapon);		
		}
	}

	public void AddWeapon(HangarWeapon weapon)
	{
		// Keyed by type, so adding a second weapon of the same type replaces the first.
		_weapons[weapon.Type] = weapon;
	}

	public HangarWeapon GetWeapon(EntityType type)
	{
		HangarWeapon result;
		if(_weapons.TryGetValue(type, out result))
			return result;
		// A missing type throws, naming the type, rather than returning null; call Contains first
		// when absence is possible.
		throw new KeyNotFoundException(type.ToString());
	}

	public bool Contains(EntityType type)
	{
		return _weapons.ContainsKey(type);
	}
}
