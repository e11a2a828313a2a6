/*
 * One product of a factory in the upgrade popup: how long one unit takes now and at the next
 * level of the chosen branch (at base performance).
 */
using System.Collections.Generic;
using BaseLogic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Shows one production slot in the upgrade popup, matched by position between the building's
    /// current level and the chosen branch's next level.
    /// </summary>
    public class FactoryConveyorUpgradeView : MonoBehaviour
    {
        [SerializeField] private UILabel _productTitle;
        [SerializeField] private UISprite _productIcon;
        [SerializeField] private UILabel _currentDuration;
        [SerializeField] private UILabel _nextDuration;

        /// <summary>
        /// The current slot comes from the building's own type at its level, and the next slot from
        /// the branch at level + 1, both at the same slotIndex. For example, with level 3 and
        /// slotIndex 1, it compares the second slot of the type's level 3 with the second slot of
        /// the branch's level 4.
        /// </summary>
        public void Init(EntityType buildingType, EntityType branch, int level, int slotIndex)
        {
            ConveyorSlotConfig current = GetSlot(buildingType, level, slotIndex);
            ConveyorSlotConfig next = GetSlot(branch, level + 1, slotIndex);
            // Title and icon follow the next level's product when there is one. When neither level
            // has a slot at this position, the row is hidden.
            ConveyorSlotConfig shown = next ?? current;
            if (shown == null)
            {
                gameObject.SetActive(false);
                return;
            }
            _productTitle.text = AstroLordsLocalization.GetCountableTitle(shown.ProductType);
            _productIcon.spriteName = AtlasManager.GetEntityPicName(shown.ProductType);
            _currentDuration.text = current == null ? "-" : current.Product.Points.ToDayHourMinutesSecondsString();
            _nextDuration.text = next == null ? "-" : next.Product.Points.ToDayHourMinutesSecondsString();
        }

        /// <summary>
        /// Null when the type has no config, the level is outside 1..MaxLevel, or the index is past
        /// the level's slots.
        /// </summary>
        private static ConveyorSlotConfig GetSlot(EntityType buildingType, int level, int slotIndex)
        {
            BuildingConfig config = BuildingConfig.GetBuildingConfig(buildingType);
            if (config == null || level <= 0 || level > config.MaxLevel)
            {
                return null;
            }
            // Copied into a list so a slot can be picked by position, in the order
            // ConveyorSlots.Values enumerates them.
            var slots = new List<ConveyorSlotConfig>(config.GetLevelConfig(level).ConveyorSlots.Values);
            return slotIndex < slots.Count ? slots[slotIndex] : null;
        }
    }
}
