/*
 * A ship that never moves, set up through InitStarbase, which records the weapon count for its
 * level and the alien flag before the shared Init runs. Init hands the starbase's non-null weapons
 * to the StarbaseView on the same object and reports the starbase's team to BattleClient. Static
 * helpers turn a level into cannon and radar slot counts from StarbaseConfig.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Config;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Battle;
using Battle.Weapons;
using AstroLords.Observers;
using UnityEngine;
using Assets.Scripts.AstroLords.Library;
using Battle.TrajectoryMath;

[RequireComponent(typeof(StarbaseView))]
public class StarbaseBase : ShipBase
{
	#region private fields
	private bool _isAlien;
	private int _weaponsCount;
	private StarbaseView _starbaseView;
	#endregion

	#region public properties

	public bool IsAlien { get { return _isAlien; } }
	#endregion

	#region public methods


	/// <summary>
	/// Scans from the last slot down and returns one more than the highest slot whose unlock level
	/// is reached; e.g. slots unlocking at 1, 3, 5 and 8 give 3 for level 6.
	/// </summary>
	public static int GetStarbaseWeaponsCountByLevel(int level, EntityType type)
	{
		StarbaseConfig config = ConfigController.Instance.getConfig<StarbaseConfig>();
		for (int i = config.CannonSlotsCount - 1; i >= 0; i--)
		{
			int accessibleLevel = config.GetAccessibleLevel(i);
			if (level >= accessibleLevel)
			{
				return (i + 1);
			}
		}
		return config.CannonSlotsCount;
	}

	/// <summary>
	/// Same scan as for weapons, over radar slots.
	/// </summary>
	public static int GetStarbaseRadarCountByLevel(int level, EntityType type)
	{
		StarbaseConfig config = ConfigController.Instance.getConfig<StarbaseConfig>();
		for (int i = config.RadarSlotsCount - 1; i >= 0; i--)
		{
			int accessibleLevel = config.GetAccessibleRadarLevel(i);
			if (level >= accessibleLevel)
			{
				return (i + 1);
			}
		}
		return config.RadarSlotsCount;
	}

	public StarbaseView StarbaseView
	{
		get { return _starbaseView; }
	}

	#endregion

	#region MonoBehaviour part
	protected override void Awake()
	{
		base.Awake();
		_starbaseView = GetComponent<StarbaseView>();
	}

	#endregion
	#region public methods
	public override void RemoveShip(bool canBeRespawned, bool showExplosion)
	{
		// Passes true for showExplosion whatever the caller asked.
		base.RemoveShip(canBeRespawned, true);
	}
	/// <summary>
	/// Entry point for starbases: sets the weapon count and alien flag, then runs Init.
	/// </summary>
	public void InitStarbase(CommandData data, int level, bool isAlien)
	{
		this._weaponsCount = GetStarbaseWeaponsCountByLevel(level, EntityType.Starbase);
		this._isAlien = isAlien;
		Init(data);
	}

	public override void Init(CommandData data)
	{
		base.Init(data);
		List<Weapon> views = new List<Weapon>();
		// Keeps slot order and skips empty slots before the list goes to the view.
		for (int i = 0; i < WeaponManager.SlotsCount; ++i)
		{
			Weapon weapon = WeaponManager[i];
			if (weapon == null)
			{
				continue;
			}
			views.Add(weapon);
		}

		_starbaseView.Init(views);
		BattleClient.Instance.OnStarbaseCreated(UserTeam);
	}

	/// <summary>
	/// Starbases ignore movement requests and only log an error.
	/// </summary>
	public override void Move(Trajectory trajectory, int angle)
	{
		Debug.LogError("Starbase cannot move");
	}

	public override void PrepareToMove(int angle)
	{
		Debug.LogError("Starbase cannot prepare to move");
	}

	public override void OnWeaponUsed(int id, bool subtractEnergy, bool subtractAmmo, bool startCooldown)
	{
		Weapon weapon = WeaponManager.GetWeapon(id);
	}

	/// <summary>
	/// A pooled item matches only if the base check passes and it is a starbase of the same Type.
	/// </summary>
	public override bool EqualsTo(PoolItem item)
	{
		if (!base.EqualsTo(item))
		{
			return false;
		}
		StarbaseBase starbase = item as StarbaseBase;
		return starbase != null && Type == starbase.Type;
	}
	#endregion

}
