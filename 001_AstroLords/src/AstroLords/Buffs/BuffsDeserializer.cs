/*
 * Turns a server command carrying a compressed bonus list into a plain ArrayList and forwards it,
 * with the player id, to BuffsController.OnBuffsReceived. UpdateBuffs is the only public entry.
 * Control runs UpdateBuffs, then the zipped step that extracts the list, then the unzipped step
 * that hands it on.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace AstroLords.Buffs
{
    public static class BuffsDeserializer
    {        
        public static void UpdateBuffs(CommandData buffsData, long playerId)
        {
            DeserializeBuffsDataZipped(buffsData, playerId);
        }

        private static void DeserializeBuffsDataUnzipped(System.Collections.ArrayList buffsData, long playerId)
        {
            BuffsController.OnBuffsReceived(playerId, buffsData);
        }

        private static void DeserializeBuffsDataZipped(CommandData data, long playerId)
        {
            DeserializeBuffsDataUnzipped(GetBuffsArray(data), playerId);
        }

        private static System.Collections.ArrayList GetBuffsArray(CommandData data)
        {
            // Without the compressed field, the controller is still called, with an empty list
            // rather than null.
            if (!data.ContainsKey("buffsCompressed"))
            {
                return new System.Collections.ArrayList();
            }
            string buffsJson = data.GetString("buffsCompressed");
            // The field holds a compressed string whose unpacked form is another data object with
            // a "buffs" array.
            CommandData unzipped = AstrolordsArchivator.UnzipCompressedString(buffsJson);
            if (AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log("unzipped buffs = \n" + unzipped.ToJson());
            }
            return unzipped.GetArray("buffs");
        }
    }
}
