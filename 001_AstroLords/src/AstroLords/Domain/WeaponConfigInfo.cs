/*
 * One shell type: {"type": "<entity name>", "category": "<WeaponCategory>", "sector": n (a
 * WeaponSector value), "unique": bool, "properties": {"<WeaponConfigProperty>": value}}.
 * Ship slots belong to sectors by index: 0-2 basic, 3-4 level 1, 5-6 level 2, 7-8 level 3, 9-12
 * unique; a starbase's cannon slots take the sectors of the starbase config.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain.Config;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class WeaponConfigInfo
    {
        public readonly EntityType type;
        public readonly WeaponCategory category;
        public readonly int sector;
        public readonly bool unique;
        /// <summary>
        /// Values are kept as floats. A missing property reads as 0 through GetFloatProperty, so
        /// ContainsProperty is the only way to tell an absent property from one set to zero.
        /// </summary>
        private readonly Dictionary<WeaponConfigProperty, float> _properties;

        public WeaponConfigInfo(CommandData data)
        {
            type = Entity.NameToEntityType(data.GetString("type"));
            category = ConfigDataReader.ReadEnum(data, "category", WeaponCategory.NONE);
            sector = data.ContainsKey("sector") ? data.GetInt("sector") : (int)WeaponSector.Basic;
            unique = data.ContainsKey("unique") && data.GetBool("unique");
            _properties = ConfigDataReader.ReadEnumFloatMap<WeaponConfigProperty>(data, "properties");
        }

        public bool ContainsProperty(WeaponConfigProperty property)
        {
            return _properties.ContainsKey(property);
        }

        public float GetFloatProperty(WeaponConfigProperty property)
        {
            float value;
            return _properties.TryGetValue(property, out value) ? value : 0f;
        }

        public int GetIntProperty(WeaponConfigProperty property)
        {
            // The cast truncates toward zero, so 2.9 gives 2 and -1.5 gives -1.
            return (int)GetFloatProperty(property);
        }

        public static WeaponConfigInfo GetWeaponConfig(EntityType shell)
        {
            // WeaponConfig must be built first; while its Instance is null, this call raises a
            // NullReferenceException.
            return WeaponConfig.Instance.GetConfig(shell);
        }

        /// <summary>
        /// Maps a ship slot index by range. For example, slot 4 fails the &lt;= 2 test and passes
        /// the &lt;= 4 test, giving Level1; slot 13 passes none of the tests and gives Undefined.
        /// For a starbase, only the starbase config decides, and even the negative-index check is
        /// skipped.
        /// </summary>
        public static WeaponSector SlotIndToSector(int slotInd, bool belongsStarbase = false)
        {
            if (belongsStarbase)
            {
                // The int returned by the starbase config is cast directly to the enum, without a
                // range check.
                return (WeaponSector)StarbaseConfig.Instance.GetSectorByIndex(slotInd);
            }
            if (slotInd < 0)
            {
                return WeaponSector.Undefined;
            }
            if (slotInd <= 2)
            {
                return WeaponSector.Basic;
            }
            if (slotInd <= 4)
            {
                return WeaponSector.Level1;
            }
            if (slotInd <= 6)
            {
                return WeaponSector.Level2;
            }
            if (slotInd <= 8)
            {
                return WeaponSector.Level3;
            }
            return slotInd <= 12 ? WeaponSector.Unique : WeaponSector.Undefined;
        }
    }
}
