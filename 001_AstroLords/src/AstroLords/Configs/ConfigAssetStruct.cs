/*
 * Pairs a config name with its expected type and an optional preloaded value, and builds its full
 * address by joining AppGlobalVariables.ConfigServer and the name with a slash.
 */
using System;

namespace AstroLords.Configs
{
    public struct ConfigAssetStruct
    {
        public Uri uri;
        public System.Object assetValue;
        public Type assetType;
        public string ConfigName;

        public ConfigAssetStruct(string uri, Type assetType, System.Object assetValue = null)
        {
            // Without a config server the uri stays null, while ConfigName still keeps the
            // relative path.
            if (!string.IsNullOrEmpty(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ConfigServer))
            {
                string assetPath = string.Format("{0}/{1}", Assets.Scripts.AstroLords.Config.AppGlobalVariables.ConfigServer, uri);

                this.uri = new Uri(assetPath);
            }
            else
            {
                this.uri = null;
            }

            ConfigName = uri;
            this.assetType = assetType;
            this.assetValue = assetValue;
        }
    }
}
