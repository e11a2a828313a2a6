/*
 * Tells the game about changes to players' profiles: a player's new name (the server's
 * ProfileChangeUserName push, {"oldName", "name"}) and a gift the player received (the gift
 * push, the gift under "data").
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Notifications;
using AstroLords.Player;

namespace AstroLords.Services
{
    /// <summary>
    /// A player's rename comes in through a CommandProcessor handler and a gift through the
    /// NotificationManager event; both are turned into this class's static events.
    /// </summary>
    public class ProfileService : BaseService<ProfileService>
    {
        /// <summary>
        /// Old name, new name, and whether it is the logged-in player.
        /// </summary>
        public static event Action<string, string, bool> OnProfileChangeName;
        public static event Action<ProfileGift> OnGiftReceived;

        /// <summary>
        /// The += here must be matched by the -= in unregisterNotifications; without it, a second
        /// registration would call OnNotificationReceived twice for each notification.
        /// </summary>
        protected override void registerNotifications()
        {
            base.registerNotifications();
            NotificationManager.NotificationReceived += OnNotificationReceived;
            CommandProcessor.Instance.RegisterHandler(ServerCommand.ProfileChangeUserName, new NameChangeHandler(this));
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            NotificationManager.NotificationReceived -= OnNotificationReceived;
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.ProfileChangeUserName);
        }

        private void OnNotificationReceived(Notification notification)
        {
            // Only profile notifications are handled, and no gift object is built while nobody
            // listens to OnGiftReceived.
            if (!(notification is ProfileNotification) || OnGiftReceived == null)
            {
                return;
            }
            // The gift is read from the "data" child when there is one, otherwise from the whole
            // payload.
            OnGiftReceived(new ProfileGift(notification.Data.GetCommandDataOrNull("data") ?? notification.Data));
        }

        /// <summary>
        /// Passes the command's data to OnNameChanged; a failed command is dropped without any
        /// event.
        /// </summary>
        private sealed class NameChangeHandler : ICommandHandler
        {
            private readonly ProfileService _service;

            public NameChangeHandler(ProfileService service)
            {
                _service = service;
            }

            public void OnCommandResult(CommandData commandData)
            {
                _service.OnNameChanged(commandData);
            }

            public void OnCommandFail(Exception exception)
            {
            }
        }

        private void OnNameChanged(CommandData data)
        {
            // Same fallback as for gifts: the "data" child if present, else the payload itself.
            CommandData change = data.GetCommandDataOrNull("data") ?? data;
            // Both names are uppercased before they are compared and reported, so "Nova" reaches
            // listeners as "NOVA".
            string oldName = change.GetString("oldName", string.Empty).ToUpper();
            string newName = change.GetString("name", string.Empty).ToUpper();
            // If either name is missing, nothing is changed and no event is raised.
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
            {
                return;
            }
            // The uppercased old name must equal PlayerModel.CurrPlayerName exactly, case
            // included, for the change to count as the logged-in player's.
            bool isOwn = oldName == PlayerModel.CurrPlayerName;
            if (isOwn)
            {
                // The own model is renamed before listeners hear of it, so handlers that read the
                // current player already see the new name.
                PlayerModel.CurrPlayer.ChangeName(newName);
            }
            if (OnProfileChangeName != null)
            {
                OnProfileChangeName(oldName, newName, isOwn);
            }
        }
    }
}
