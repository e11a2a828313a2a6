/*
 * Displays one autoload slot: its loaded quantity, extra amounts that can or cannot be added, the
 * shell icon and a slot bubble. It also forwards a drag-and-drop of the slot item to a callback
 * from the caller. Show does all the setup: it normalizes the counts, stores them in the public
 * properties, toggles each optional widget and wires the drop handler once. A later drop is
 * reported through OnDropped, using the callback and slot index stored by the latest Show.
 */
using System;
using AstroLords.Buildings;
using UnityEngine;

namespace AstroLords.Hangar
{
    public class AutoloadSlotView : MonoBehaviour
    {
        public int SlotIndex { get; private set; }

        public int Quantity { get; private set; }

        public EntityType ShellType { get; private set; }

        [SerializeField]
        private UILabel _quantity;

        [SerializeField]
        private UISprite _quantityBackground;

        [SerializeField]
        private UILabel _quantityToAddAvailable;

        [SerializeField]
        private UISprite _quantityToAddAvailableBackground;

        [SerializeField]
        private UILabel _quantityToAddNotAvailable;

        [SerializeField]
        private UISprite _quantityToAddNotAvailableBackground;

        [SerializeField]
        private UISprite _weaponIcon;

        [SerializeField]
        private UISprite _weaponBubble;

        [SerializeField]
        private DragDropItem _draggingItem;

        /// <summary>
        /// Replaced on every Show, so a drop reaches the callback from the most recent call.
        /// </summary>
        private Action<DragDropContainer, int> _onSlotItemDropped;
        /// <summary>
        /// Guards the OnDrop subscription so that repeated Show calls add the handler only once.
        /// </summary>
        private bool _draggingInited;

        /// <summary>
        /// The extra-amount indicators start hidden until Show decides to display them.
        /// </summary>
        private void Awake()
        {
            if (_quantityToAddAvailableBackground != null) _quantityToAddAvailableBackground.gameObject.SetActive(false);
            if (_quantityToAddNotAvailable != null) _quantityToAddNotAvailable.gameObject.SetActive(false);
            if (_quantityToAddNotAvailableBackground != null) _quantityToAddNotAvailableBackground.gameObject.SetActive(false);
        }

        public void Show(EntityType shellType, int quantity, int quantityAvailable, int quantityNotAvailable, int slotIndex, Action<DragDropContainer, int> OnSlotItemDropped)
        {
            // An empty slot is shown with no shell and no extras, whatever the caller passed; for
            // example, quantity 0 with 5 available ends with every label and the icon hidden.
            if (quantity == 0)
            {
                shellType = EntityType.None;
                quantityNotAvailable = 0;
                quantityAvailable = 0;
            }
            _onSlotItemDropped = OnSlotItemDropped;
            // Negative extras count as zero, so the indicator branches below see only zero or
            // positive counts.
            quantityAvailable = Mathf.Max(0, quantityAvailable);
            quantityNotAvailable = Mathf.Max(0, quantityNotAvailable);

            Quantity = quantity;
            ShellType = shellType;
            SlotIndex = slotIndex;

            bool anyInStok = quantityAvailable + quantityNotAvailable > 0;

            if (_quantity != null)
            {
                // Hidden when the quantity is not positive and there are no extras, which covers
                // every empty slot because its extras were zeroed above.
                if (quantity <= 0 && !anyInStok)
                {
                    _quantity.text = string.Empty;
                    if (_quantityBackground != null) _quantityBackground.gameObject.SetActive(false);
                    _quantity.gameObject.SetActive(false);
                }
                else
                {
                    _quantity.text = quantity.ToString();
                    if (_quantityBackground != null) _quantityBackground.gameObject.SetActive(true);
                    _quantity.gameObject.SetActive(true);
                }
            }

            if (_quantityToAddAvailable != null)
            {
                if (quantityAvailable == 0)
                {
                    _quantityToAddAvailable.text = string.Empty;
                    _quantityToAddAvailableBackground.gameObject.SetActive(false);
                    _quantityToAddAvailable.gameObject.SetActive(false);
                }
                else
                {
                    // The count is positive here, so the format always gives a leading plus; for
                    // example, 3 becomes "+3".
                    _quantityToAddAvailable.text = quantityAvailable.ToString("+0;-0;0");
                    _quantityToAddAvailableBackground.gameObject.SetActive(true);
                    _quantityToAddAvailable.gameObject.SetActive(true);
                }
            }

            if (_quantityToAddNotAvailable != null)
            {
                if (quantityNotAvailable == 0)
                {
                    _quantityToAddNotAvailable.text = string.Empty;
                    _quantityToAddNotAvailableBackground.gameObject.SetActive(false);
                    _quantityToAddNotAvailable.gameObject.SetActive(false);
                }
                else
                {
                    _quantityToAddNotAvailable.text = quantityNotAvailable.ToString("+0;-0;0");
                    _quantityToAddNotAvailableBackground.gameObject.SetActive(true);
                    _quantityToAddNotAvailable.gameObject.SetActive(true);
                }
            }

            if (_weaponIcon != null)
            {
                if (shellType != EntityType.None)
                {
                    _weaponIcon.spriteName = AtlasManager.GetShellIcon(shellType);
                    _weaponIcon.gameObject.SetActive(true);
                }
                else
                {
                    _weaponIcon.gameObject.SetActive(false);
                }
            }

            // The bubble sprite depends only on the slot index and is set even when the slot is
            // empty.
            if (_weaponBubble != null)
                _weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(slotIndex);

            if (_draggingItem != null)
            {
                if (!_draggingInited)
                {
                    _draggingItem.OnDrop += OnDropped;
                    _draggingInited = true;
                }
            }
        }

        /// <summary>
        /// Reports the drop target together with the slot index stored by the last Show.
        /// </summary>
        private void OnDropped(DragDropContainer target)
        {
            if (_onSlotItemDropped != null) _onSlotItemDropped(target, SlotIndex);   
        }

        /// <summary>
        /// Toggles only the drag component and leaves the drop subscription in place.
        /// </summary>
        public void EnableDragging(bool enable)
        {
            if (_draggingItem != null) _draggingItem.enabled = enable;
        }
    }
}
