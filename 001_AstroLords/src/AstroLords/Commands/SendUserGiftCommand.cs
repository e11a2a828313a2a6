/*
 * Sends a gift to another user by name, with a type, a category and a text. The category is sent
 * as its enum name string.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class SendUserGiftCommand : TimeoutCommand
	{
		public readonly string name;
		public readonly string type;
		public readonly GiftCategory category;
		public readonly string text;
		/// <summary>
		/// Kept on the command and writable; it is not placed in the request.
		/// </summary>
		public int deuterium;
		
		public SendUserGiftCommand(string name, string type, GiftCategory category, string text, int deuterium) : base((int)ServerCommand.ProfileSendUserGift)
		{
			this.name = name;
			this.type = type;
			this.category = category;
			this.text = text;
			this.deuterium = deuterium;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", name);
			data.SetString("type", type);
			data.SetString("category", category.ToString());
			data.SetString("text", text);
		}
	}
}
