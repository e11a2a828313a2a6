/*
 * Removes a quantity of weapons from the slot at index on a base.
 */
using System;
using Astrolords.Datatypes;

using AstroLords.Domain;
using AstroLords.Cards;

namespace AstroLords.Commands
{
	public class StarbaseUnSetWeaponCommand : TimeoutCommand
	{
		public long baseId;
		public int index;
		public int quantity;
		
		public StarbaseUnSetWeaponCommand(long baseId, int index, int quantity):base((int)ServerCommand.StarbaseUnSetWeapon)
		{
			this.baseId = baseId;
			this.index = index;
			// Only the magnitude is sent, so -5 and 5 both send 5; Math.Abs throws
			// OverflowException for int.MinValue.
			this.quantity = Math.Abs(quantity);
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong ("baseId", baseId);
			data.SetInt ("index", index);
			data.SetInt ("quantity", quantity);
			
			base.DoPrepareRequest(data);
		}
	}
}
