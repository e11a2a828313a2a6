/*
 * One production slot of a building level: the entity it makes and the product config of one
 * unit ({"product": ProductConfig}).
 */
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace BaseLogic
{
    public class ConveyorSlotConfig
    {
        public readonly EntityType ProductType;
        public readonly ProductConfig Product;

        public ConveyorSlotConfig(EntityType productType, CommandData data)
        {
            ProductType = productType;
            Product = new ProductConfig(data.GetCommandData("product"));
        }
    }
}
