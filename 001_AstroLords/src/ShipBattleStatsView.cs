/*
 * Writes a ship's battle stats into labels, one stat per label. The ShipInfo passed in must be a
 * ShipModel.
 */
using System;
using AstroLords.Domain;
using AstroLords;
using UnityEngine;

public class ShipBattleStatsView : MonoBehaviour
{
	[SerializeField] private UILabel _healthLimit;
	[SerializeField] private UILabel _healthOverLimit;
	[SerializeField] private UILabel _weaponLimit;
	[SerializeField] private UILabel _energy;
	[SerializeField] private UILabel _energyRestoringSpeed;
	[SerializeField] private UILabel _shield;
	[SerializeField] private UILabel _resistance;
	[SerializeField] private UILabel _shieldResistance;
	[SerializeField] private UILabel _ramDamage;
	[SerializeField] private UILabel _droneLimit;
	
	public void Show (ShipInfo shipInfo)
	{
		ShipModel ship = shipInfo as ShipModel;
		_healthLimit.text = ship.minibotLimit.ToString();
		_healthOverLimit.text = ship.minibotOverlimit.ToString();
		_weaponLimit.text = ship.weaponLimit.ToString();
		_energy.text = ship.EnergyLimit.ToString();
		_energyRestoringSpeed.text = ship.EnergyRestoringSpeed.ToString();
		_shield.text = ship.Shield.ToString();
		// Resistances are stored as multipliers and shown as a reduction percentage rounded to one
		// decimal; for example, 0.875 gives (1 − 0.875) × 100 = 12.5, shown as "12.5%".
		_resistance.text = string.Format("{0}%", Math.Round((1f - ship.Resistance) * 100f, 1));
		_shieldResistance.text = string.Format("{0}%", Math.Round((1f - ship.ShieldResistance) * 100f, 1));
		_ramDamage.text = ship.RamDamage.ToString();
		_droneLimit.text = ship.DroneLimit.ToString();
	}
}
