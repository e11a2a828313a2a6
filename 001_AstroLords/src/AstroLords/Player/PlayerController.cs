/*
 * Runs the per-frame player update. It updates each base of the current player, then refreshes
 * viewed entities. Outside battle, it asks the server to sync base locations each time the server
 * tick crosses a multiple of UpdateLocationInterval.
 */
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;


namespace AstroLords.Player
{
    public class PlayerController
    {
        /// <summary>
        /// Sync period in server-tick units: 3600 * 1000 = 3,600,000.
        /// </summary>
        private const long UpdateLocationInterval = 3600*1000L;

        public static void Update()
        {
            if (PlayerModel.CurrPlayer != null)
                UpdatePlayer(PlayerModel.CurrPlayer);
            ViewedEntitiesController.Update();
            DebugLog();
        }

        private static void UpdatePlayer(PlayerModel currPlayer)
        {
            if (DebugPanel.GetSwitchEnabled(DebugSettingsOption.DonNotUpdateBase)) 
                return;
            foreach (IReadonlyBaseModel baseModel in currPlayer.Bases)
            {
                BaseController2.Update(baseModel);
                // The return leaves UpdatePlayer, not just the loop, so base movement sync is also
                // skipped in this mode.
                if (DebugPanel.GetSwitchEnabled(DebugSettingsOption.UpdateOnlyFirstBase)) 
                    return;
            }
            if(currPlayer == PlayerModel.CurrPlayer)
                UpdateBasesMovement();
        }

        private static void DebugLog()
        {
        }

        private static void UpdateBasesMovement()
        {
            if (BattleClient.BattleEntered)
                return;
            long tickAfter = AppGlobalVariables.ServerTick;
            long tickBefore = AppGlobalVariables.ServerTick - AppGlobalVariables.ServerTickDelta;

            // This compares which interval each tick falls in. For example, before = 3,599,000 and
            // after = 3,601,000 give 0 and 1, so one sync is sent. A delta that spans several
            // boundaries still sends only one.
            if (tickAfter / UpdateLocationInterval > tickBefore / UpdateLocationInterval)
                SyncCommand.SendUpdateBasesLocations();


        }
    }
}
