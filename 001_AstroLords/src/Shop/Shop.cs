/*
 * The shop as the ShopReload answer sends it ({"shop": {...}}), handed to the OnGetShop
 * listeners of the network commands processor.
 */
using Astrolords.Datatypes;

namespace Shop
{
    public class Shop
    {
        private readonly CommandData _data;

        public Shop(CommandData data)
        {
            _data = data;
        }
    }
}
