/*
 * One product with its quantity: the entity's icon and name and the count.
 */
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Each of the three widgets is optional, so a prefab may leave any of them unset.
    /// </summary>
    public class ProductInfoView : MonoBehaviour
    {
        [SerializeField] private UISprite _icon;
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _quantity;

        /// <summary>
        /// Kept so callers can read back what the view shows.
        /// </summary>
        public EntityType Type { get; private set; }
        public int Quantity { get; private set; }

        public void Init(EntityType type, int quantity)
        {
            Type = type;
            Quantity = quantity;
            if (_icon != null)
            {
                UIAtlas atlas = AtlasManager.GetEntityAtlas(type);
                // When the entity has no atlas of its own, the icon keeps its current atlas and
                // only the sprite name changes.
                if (atlas != null)
                {
                    _icon.atlas = atlas;
                }
                _icon.spriteName = AtlasManager.GetEntityPicName(type);
            }
            if (_title != null)
            {
                _title.text = AstroLordsLocalization.GetCountableTitle(type);
            }
            if (_quantity != null)
            {
                _quantity.text = quantity.ToResourceString();
            }
        }
    }
}
