/*
 * Immutable pair of weapon entity type and quantity, built directly, from a ResourceInfo, or from
 * the "quantity" and "type" keys; config looks up WeaponConfig by type on every read.
 */
using System;
using UnityEngine;
using Astrolords.Datatypes;



namespace AstroLords.Domain
{
	[Serializable]
	public class BaseWeaponInfo
	{
		public readonly EntityType type;
		public readonly int quantity;
		
		public BaseWeaponInfo (int quantity, EntityType type)
		{
			this.type = type;
			this.quantity = quantity;
		}
		public BaseWeaponInfo (ResourceInfo resource)
		{
			this.type = resource.type;
			this.quantity = resource.quantity;
		}
		public BaseWeaponInfo (CommandData data)
		{
			this.quantity = data.GetInt("quantity");
			this.type = (EntityType)data.GetInt ("type");
		}
		public WeaponConfigInfo config{
			get{
				return WeaponConfig.Instance.GetConfig(type);
			}
		}
	}
}
