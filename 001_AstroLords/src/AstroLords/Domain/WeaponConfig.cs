/*
 * The shell types: {"weapons": [WeaponConfigInfo data, ...]}.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class WeaponConfig : BaseDataConfigInfo
    {
        public static WeaponConfig Instance { get; private set; }

        private readonly Dictionary<EntityType, WeaponConfigInfo> _weapons = new Dictionary<EntityType, WeaponConfigInfo>();

        public WeaponConfig(CommandData data) : base(data)
        {
            Instance = this;
            foreach (CommandData weapon in ConfigDataReader.ReadObjects(data, "weapons"))
            {
                var config = new WeaponConfigInfo(weapon);
                _weapons[config.type] = config;
            }
        }

        /// <summary>
        /// The config of the shell type, or null for a type that is no configured shell.
        /// </summary>
        public WeaponConfigInfo GetConfig(EntityType type)
        {
            WeaponConfigInfo config;
            return _weapons.TryGetValue(type, out config) ? config : null;
        }
    }
}
