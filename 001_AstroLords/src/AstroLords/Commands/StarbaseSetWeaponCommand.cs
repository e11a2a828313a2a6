/*
 * Places a quantity of one weapon type into the weapon slot at index on a base; the weapon type is
 * sent as its integer enum value.
 */
using Astrolords.Datatypes;

using AstroLords.Domain;
using AstroLords.Cards;

namespace AstroLords.Commands
{
	public class StarbaseSetWeaponCommand : TimeoutCommand
	{
		public long baseId;
		public int index;
		public EntityType weaponType;
		public int quantity;
		
		public StarbaseSetWeaponCommand(long baseId, int index, EntityType weaponType, int quantity):base((int)ServerCommand.StarbaseSetWeapon)
		{
			this.baseId = baseId;
			this.index = index;
			this.weaponType = weaponType;
			this.quantity = quantity;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong ("baseId", baseId);
			data.SetInt ("index", index);
			data.SetInt ("weaponType", (int)weaponType);
			// The quantity goes out exactly as given, with no sign handling.
			data.SetInt ("quantity", quantity);
			
			base.DoPrepareRequest(data);
		}
	}
}
