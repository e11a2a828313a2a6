/*
 * Moves a base to a new map location by sending its id with the location's latitude and longitude
 * as floats.
 */
using UnityEngine;
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public class TeleportBaseCommand : TimeoutCommand {
		public readonly long baseId;
		public readonly AstroLords.Domain.Base.BaseLocationInfo location;

		public TeleportBaseCommand(long baseId, AstroLords.Domain.Base.BaseLocationInfo location) : base((int)ServerCommand.TeleportBase)
		{
			this.baseId = baseId;
			this.location = location;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", this.baseId);
			data.SetFloat("lat", location.latitude);
			data.SetFloat("lng", location.longitude);

			// Called after the three fields are written, so the base request preparation still
			// runs.
			base.DoPrepareRequest(data);
		}
	}
}
