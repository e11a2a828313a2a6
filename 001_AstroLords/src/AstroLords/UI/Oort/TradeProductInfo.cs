/*
 * Describes one product entry for the trade pickers: its entity type, display name, sprite name, a
 * count and a selection flag. One constructor takes every value from the caller. The other builds
 * the name from a localization key and the sprite from the atlas, and leaves EntityCount at 0.
 */
using AstroLords.Domain;

namespace AstroLords.UI.Oort {
    public sealed class TradeProductInfo {
        public readonly EntityType type;
        public readonly string name;
        public readonly string spriteName;
        public bool isSelected;
        public TradeProductInfo( EntityType type, string name, string spriteName, int count ) : base(){
            this.type = type;
            this.name = name;
            this.EntityCount = count;
            this.spriteName = spriteName;
        }

        public TradeProductInfo( EntityType type ) : base(){
            this.type = type;
            // The localization key is built as weapons_{name}_TITLE from the entity type's name,
            // the same as in SalePopUpData.
            this.name = AstroLordsLocalization.getValue( string.Format( "weapons_{0}_TITLE", Entity.EntityTypeToName( type ) ) );
            this.spriteName = AtlasManager.GetEntityPicName( type, true );
        }

        public int EntityCount {
            get;
            private set;
        }

        /// <summary>
        /// This is true only for EntityType.Microchip.
        /// </summary>
        public bool SetSeparator {
            get {
                return this.type == EntityType.Microchip;
            }
        }
    }
}
