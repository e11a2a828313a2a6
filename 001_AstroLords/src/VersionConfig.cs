/*
 * Works out the client version the server requires and hands it to the running VersionController,
 * whose setter then checks it. Sources apply in rising precedence, so a later match overwrites an
 * earlier one: first the ClientVersion string or the legacy integer client value, then the
 * clientByPlatform entry for the current platform, then FullVersionNumber.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.Client;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class VersionConfig : BaseDataConfigInfo
{
    Dictionary<RuntimePlatform, int> VersionDictionary;

    public VersionConfig(CommandData data) : base(data)
    {
        string versionNumber = null;
        if (data.ContainsKey("ClientVersion")) {
            versionNumber = data.GetString("ClientVersion");
        } else {
            var deprecatedVersion = data.GetInt("client");
            versionNumber = UpdaterLogic.ObsoleteIntVersionToString(deprecatedVersion);
        }

        if (data.ContainsKey("clientByPlatform"))
        {
            VersionDictionary = new Dictionary<RuntimePlatform, int>();
            var versionByPlatform = data.GetCommandData("clientByPlatform");
            foreach(var platform in versionByPlatform.GetKeys())
            {
                // Each key must be a RuntimePlatform member name, because Enum.Parse throws on any
                // other key and construction stops.
                var runtimePlatform = (RuntimePlatform) Enum.Parse(typeof(RuntimePlatform), platform);
                VersionDictionary.Add(runtimePlatform, versionByPlatform.GetInt(platform));
            }

            if (VersionDictionary.ContainsKey(Application.platform))
            {
                versionNumber = UpdaterLogic.ObsoleteIntVersionToString(VersionDictionary[Application.platform]);
            }
        }

        if (data.ContainsKey("FullVersionNumber")) {
            versionNumber = data.GetString("FullVersionNumber");
        }

        // With no live controller, the resolved version is not kept anywhere.
        if (VersionController.Instance != null)
        {
            VersionController.Instance.ConfigVersionNumber = versionNumber;
        }
    }
}
