/*
 * A component with no members of its own that implements the tutorial draggable item interface.
 */
using AstroLords.Tutorial;
using UnityEngine;

namespace AstroLords.Shop {
public class ShopTutorialDraggableSlot : MonoBehaviour, ITutorialDraggableItem {
}
}
