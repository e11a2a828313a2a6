/*
 * Sends a cannon-damage command for the slot at index on a base, writing "baseId" as a long and
 * "index" as an int before calling the base preparation.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;

using AstroLords.Domain;
using AstroLords.Cards;

namespace AstroLords.Commands
{
	public class StarbaseDamageCannonCommand : TimeoutCommand
	{
		public long baseId;
        public int index;
		
		public StarbaseDamageCannonCommand(long baseId, int index):base((int)ServerCommand.StarbaseDamageCannon)
		{
			this.baseId = baseId;
            this.index = index;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
            data.SetLong("baseId", baseId);
            data.SetInt("index", index);
			
			base.DoPrepareRequest(data);
		}
	}
}
