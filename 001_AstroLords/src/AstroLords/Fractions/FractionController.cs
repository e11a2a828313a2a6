/*
 * Takes a player's fraction from the player's data ("fraction": the name, or {"name"}; null or
 * empty for none), and on each tick keeps the current player's short info (shown on avatars) in
 * step with the current player's fraction.
 */
using Astrolords.Datatypes;
using AstroLords.Player;

namespace AstroLords.Fractions
{
    public static class FractionController
    {
        public static void UpdateFraction(CommandData data, long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null || !data.ContainsKey("fraction"))
            {
                return;
            }
            object value = data.GetRawValue("fraction");
            CommandData fractionData = value as CommandData;
            string name = fractionData != null ? fractionData.GetString("name", null) : value as string;
            player.UpdateFraction(string.IsNullOrEmpty(name) ? null : new FractionModel(name));
        }

        public static void Update()
        {
            PlayerModel player = PlayerModel.CurrPlayer;
            if (player == null || player.Fraction == null)
            {
                return;
            }
            PlayerShortInfoManager.PlayerShortModel shortInfo = PlayerShortInfoManager.GetIfAlreadyDownloaded(player.Name);
            if (shortInfo != null && shortInfo.Fraction != player.Fraction.Name)
            {
                PlayerShortInfoManager.UpdateOwnFraction(player.Fraction.Name);
            }
        }
    }
}
