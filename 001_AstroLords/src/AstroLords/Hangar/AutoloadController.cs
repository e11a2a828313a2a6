/*
 * Sends hangar equip requests to the server for a lord, with one call loading shells and the other
 * loading minibots. Both build the same HangarEquipAction command with a lordId and one flag set
 * to true, and differ only in the flag name. Each passes the caller's callback to SendToServer
 * along with HideTimerOnResponse.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

namespace AstroLords.Hangar
{
    public class AutoloadController : MonoBehaviour
    {
        public static void LoadShells(long lordId, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {
            var requestData = new CommandData(ServerCommand.HangarEquipAction);
            requestData.SetLong("lordId", lordId);
            requestData.SetBool("weapons", true);
            NetworkCommandsProcessor.SendToServer(requestData, HideTimerOnResponse, onResponse);
        }

        public static void LoadMinibots(long lordId, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {
            var requestData = new CommandData(ServerCommand.HangarEquipAction);
            requestData.SetLong("lordId", lordId);
            requestData.SetBool("minibots", true);
            NetworkCommandsProcessor.SendToServer(requestData, HideTimerOnResponse, onResponse);
        }

        private static void HideTimerOnResponse(CommandData responseData, CommandData requestData)
        {
        }
    }
}
