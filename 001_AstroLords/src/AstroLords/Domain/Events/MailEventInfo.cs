/*
 * Turns a mail letter into an event. The base event is built from the nested "data" object, the
 * type and player type are forced to MAIL and USER, and the event time becomes the letter date.
 * Theme and text are localized with the sender's username, and Message fills the localized
 * notification format with that username and a short text preview.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.InternalMail;

namespace AstroLords.Domain.Events
{
	public class MailEventInfo : BaseEventInfo
	{
		public const string NOTIFICATION_FORMAT = "MAIL_NOTIFICATION_FORMAT";
		
		public readonly string Theme;
		public readonly string Text;
		public readonly long Date;
		public readonly string Message;
		public readonly string MailId;
		
		public MailEventInfo(CommandData commandData): base(commandData.GetCommandData("data"))
		{
			CommandData cData = commandData.GetCommandData("data");
			type = EventsType.MAIL;
			playerType = PlayerType.USER;
			
			Theme = cData.GetString("theme");
			
			string text = cData.GetString("text");
			// Newlines become spaces before the preview is cut, keeping the notification on one
			// line.
			Text = text.Replace("\n", " ");
			Date = cData.GetLong("date");
			time = Date;
			MailId = cData.GetString("letterId");
			
			Theme = MailLetterView.LocalizeIfNeeded(username, Theme);
			Text = MailLetterView.LocalizeIfNeeded(username, Text);
			// Keeps at most the first 12 characters: a 20-character text gives its first 12, a
			// 5-character text is used whole.
			String textNotification = Text.Length>12?Text.Substring(0,12):Text;
			Message = string.Format(AstroLordsLocalization.getValue(NOTIFICATION_FORMAT), username, textNotification);
		}
	}
}
