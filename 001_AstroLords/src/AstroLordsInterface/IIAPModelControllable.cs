using System.Collections.Generic;

namespace AstroLordsInterface
{
    /// <summary>What the in-app purchase controller may change in the store model.</summary>
    public interface IIAPModelControllable
    {
        void UpdateProducts(List<IAPProduct> products);
    }
}
