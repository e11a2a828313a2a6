/*
 * Holds one weapon's type and ammo count and supports the hangar's ammo moves: copy, swap, put,
 * clamped withdraw, and weight-based load. A server quantity of -1 means infinite ammo. It is kept
 * as the InfiniteAmmo flag with a stored count of 0, which gives such weapons zero load, and
 * Serialize turns it back into -1.
 */
using UnityEngine;
using Astrolords.Datatypes;

public class HangarWeapon 
{
	int _ammo;
	EntityType _type = EntityType.None;

	public bool InfiniteAmmo { get; private set; }

	public HangarWeapon()
	{
	}

	public HangarWeapon(CommandData data)
	{		
		_type = (EntityType)data.GetInt("type");
		_ammo = data.GetInt("quantity");
		// Infinite ammo is kept as a flag rather than as -1 so load and withdraw arithmetic never
		// see a negative count.
		if(_ammo == -1)
		{
			InfiniteAmmo = true;
			_ammo = 0;
		}
	}

	public HangarWeapon(HangarWeapon weapon)
	{
		_type = weapon.Type;
		_ammo = weapon.Ammo;
		InfiniteAmmo = weapon.InfiniteAmmo;
	}
	
	public EntityType Type
	{
		get { return _type; }
		set { _type = value; }
	}
	
	public int Ammo
	{
		get { return _ammo; }
	}
	
	public string SpriteName
	{
		get { return _type == EntityType.None ? "activeweapon" : _type.ToString(); }
	}
	
	public void CopyData(HangarWeapon weapon)
	{
		_type = weapon.Type;
		_ammo = weapon.Ammo;
		InfiniteAmmo = weapon.InfiniteAmmo;
	}
	
	public void SwapData(HangarWeapon weapon)
	{
		// The temporary copy is taken first so this weapon's values survive being overwritten by
		// CopyData.
		HangarWeapon tmpWeapon = new HangarWeapon(this);
		CopyData(weapon);
		weapon.CopyData(tmpWeapon);
	}
	
	public void SetAmmo(int nAmmo)
	{
		_ammo = nAmmo;
	}
	
	public void PutAmmo(int nAmmo)
	{
		_ammo += nAmmo;
	}
	
	public int WithdrawAmmo(int nAmmo)
	{
		// Takes at most what is held and returns the amount actually removed. Example: holding 5
		// and asking for 8 gives a delta of -3, so 5 is returned and ammo becomes 0.
		int tmpDelta = _ammo - nAmmo;
		if(tmpDelta < 0)
		{
			nAmmo += tmpDelta;
			tmpDelta = 0;
		}
		_ammo = tmpDelta;
		return nAmmo;
	}
	
	public int WithdrawAmmoByWeight(int nWeight)
	{
		// Every round weighs 1, so the weight converts one to one into rounds.
		return WithdrawAmmo(nWeight / GetAmmoWeight());
	}

	public int WithdrawAmmo()
	{
		int result = _ammo;
		_ammo = 0;
		return result;
	}
	
	public int CalculateLoad()
	{
		return _ammo * GetAmmoWeight();
	}
	
	public int GetAmmoWeight()
	{
		return 1;
	}
	
	public CommandData Serialize()
	{
		// Returns null for an empty type; the holder's Serialize skips such entries.
		if(_type == EntityType.None)
			return null;
		
		CommandData data = new CommandData();
		data.SetInt("type", (int)Type);
		data.SetInt("quantity", InfiniteAmmo ? -1 : _ammo);
		return data;
	}
}
