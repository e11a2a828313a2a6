/*
 * Asks the server to move resources from one base to another, optionally in improved mode. The
 * request holds the two base ids, the improved flag, and an array with a numeric type and a
 * quantity for each resource. The raw response is kept in commandData, so callers can read server
 * fields that the generic Response does not expose.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands {
	public sealed class BaseTransportResourcesCommand : TimeoutCommand {
		public readonly long sourceBaseId;
		public readonly long destinationBaseId;
		public readonly List<ResourceInfo> resources;
		public readonly bool improved;
		public readonly float tax;

		public CommandData commandData;
		
		public BaseTransportResourcesCommand(long sourceBaseId, long destinationBaseId, List<ResourceInfo> resources, bool improved, float tax) : base((int)ServerCommand.BaseTransportResources) {
            this.sourceBaseId = sourceBaseId;
            this.destinationBaseId = destinationBaseId;
            this.resources = resources;
            this.improved = improved;
            this.tax = tax;
		}
		
		/// <summary>
		/// The resources list must be non-null when the request is prepared, because it is iterated
		/// here.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data) {
			data.SetLong("sourceBaseId", sourceBaseId);
			data.SetLong("destinationBaseId", destinationBaseId);
			data.SetBool("improved", improved);
			ArrayList array = new ArrayList();
			foreach (ResourceInfo info in resources) {
				CommandData d = new CommandData();
				// Sends the enum's underlying integer, so the client and server enum values must
				// match.
				d.SetInt("type", (int) info.type);
				d.SetInt("quantity", info.quantity);
				array.Add(d);
			}
			data.SetArray("resources", array);
		}
		
		protected override Response DoProcessResponse(CommandData data) {
			// Saves the raw reply before wrapping it, so commandData stays null until a response
			// has arrived.
			commandData = data;
			return new Response(this, data);
		}
	}
}
