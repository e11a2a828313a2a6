/*
 * Builds lists of LordInfo: ParseLords reads them from the "lords" array of command data and
 * CreateFromPlayer collects a known player's own lords. Instances keep no state, since neither the
 * constructors nor ApplyCommandData store anything.
 */
using System;
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.Player;
using AstroLords.Commands;

namespace AstroLords.Domain
{
	/// <summary>
	/// Ангар игрока содержит список офицеров, которыми может распоряжаться.
	/// </summary>
	[Serializable]
	public sealed class HangarInfo: ICommandAdapter {
		public HangarInfo(){}

        public HangarInfo(CommandData data){ApplyCommandData(data);}
		
		public HangarInfo(long  playerId){}

	    public void ApplyCommandData (CommandData data) {
        }

        /// <summary>
        /// Each entry of "lords" becomes a LordInfo created through Binding.init and filled with
        /// its data and an owner id. With no playerName the shown player's id is used; with a name
        /// that PlayerModel cannot find the id is -1; otherwise the found player's id.
        /// </summary>
        public static List<LordInfo> ParseLords (CommandData data, string playerName = null) {
            List<LordInfo> newHangarItems = new List<LordInfo>();
            foreach (CommandData lordData in data.GetArray ("lords")) {
                LordInfo lord = Binding.init<LordInfo>();
                long playerId;
                if (string.IsNullOrEmpty (playerName)) {
                    playerId = BaseView2.ShownPlayer.Id;
                } else {
                    PlayerModel player = PlayerModel.GetPlayer (playerName);
                    if (player == null) {
                        playerId = -1;
                    } else {
                        playerId = player.Id;
                    }
                }
                lord.ApplyCommandData (lordData, playerId);
                newHangarItems.Add (lord);
            }
            return newHangarItems;
        }

        /// <summary>
        /// Returns a new list, so adding or removing entries does not change the player's own
        /// collection.
        /// </summary>
        public static List<LordInfo> CreateFromPlayer (long playerId){
            List<LordInfo> newHangarItems = new List<LordInfo>();
            foreach (LordInfo npcLord in PlayerModel.GetPlayer(playerId).OwnLordsArray) {
                newHangarItems.Add(npcLord);
            }
            return newHangarItems;
        }
    }
}
