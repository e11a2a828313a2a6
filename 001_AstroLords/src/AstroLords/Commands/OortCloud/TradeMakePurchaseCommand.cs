/*
 * Buys a quantity from a market lot. Two base ids travel in the request: playerBaseId goes at top
 * level as baseId, while username and baseId go inside a nested location object.
 */
using UnityEngine;
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeMakePurchaseCommand : TimeoutCommand
	{

		public readonly long quantity;
		public readonly long baseId;
		public readonly long playerBaseId;
		public readonly long lotId;
		
		public readonly string username;
		public readonly EntityType type;
		
		
		/// <summary>
		/// Note the parameter order: lotId and username come before baseId. baseId is the one
		/// nested under location, and playerBaseId is the one sent at top level.
		/// </summary>
		public TradeMakePurchaseCommand( long quantity, long lotId, string username, long baseId, long playerBaseId, EntityType type ) : base((int)ServerCommand.TradeMakePurchase)
		{
			this.quantity = quantity;
			this.lotId = lotId;
			this.username = username;
			this.baseId = baseId;
			this.playerBaseId = playerBaseId;
			this.type = type;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			var cdBase = new CommandData();
			data.SetLong("quantity", quantity);
			data.SetLong("lotId", lotId);
			data.SetLong("baseId", playerBaseId);
			cdBase.SetString("username", username);
			cdBase.SetLong("baseId", baseId);
			data.SetCommandData("location", cdBase);
		}
	}
}
