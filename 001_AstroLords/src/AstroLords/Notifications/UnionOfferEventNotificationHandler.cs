/*
 * Handles an incoming union offer by recording it with DiplomacyService under the sender's
 * upper-cased username. It then calls the base class, which pushes the generic notification.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using System;

namespace AstroLords.Notifications
{
    internal sealed class UnionOfferEventNotificationHandler : GeneralEventNotificationHandler
    {
        public UnionOfferEventNotificationHandler()
            : base(null, true)
        {
        }

        public override void OnCommandResult(CommandData commandData)
        {
			string sourceUserName = commandData.GetCommandData("data").GetString("username").ToUpper();
			
			
			BaseService<DiplomacyService>.instance.CreateUnionOfferToMe(sourceUserName);
			
			base.OnCommandResult(commandData);
		}
	}
}
