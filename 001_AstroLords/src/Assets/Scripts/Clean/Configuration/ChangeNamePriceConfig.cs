/*
 * The price of renaming, read from the owning config's data: "PriceWithoutScience" until the
 * sciences in "ScienceRequirements" ([{"name", "level"}]) are learned, "PriceWithScience" after.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;
using BaseLogic;

namespace Assets.Scripts.Clean.Configuration
{
    public class ChangeNamePriceConfig
    {
        public readonly EntityContainer PriceWithScience;
        public readonly EntityContainer PriceWithoutScience;
        public readonly List<ProductConfig.ScienceRequirementsForProduct> ScienceRequirements = new List<ProductConfig.ScienceRequirementsForProduct>();

        public ChangeNamePriceConfig(CommandData data)
        {
            PriceWithScience = new EntityContainer(data.GetCommandData("PriceWithScience"));
            PriceWithoutScience = new EntityContainer(data.GetCommandData("PriceWithoutScience"));
            foreach (CommandData requirement in ConfigDataReader.ReadObjects(data, "ScienceRequirements"))
            {
                ScienceRequirements.Add(new ProductConfig.ScienceRequirementsForProduct(requirement));
            }
        }
    }
}
