/*
 * Holds a lord travel price read from server data, together with an optional ship level.
 */
using Astrolords.Datatypes;
using System;

namespace AstroLords.Commands
{
    [Obsolete]
    public class LordTravellingPrice
    {
        public readonly int ShipLevel;
        public readonly int Price;
        
        public LordTravellingPrice(CommandData data)
        {
            // When "shipLevel" is absent it stays 0, while the second constructor marks an unknown
            // level with -1.
            if( data.ContainsKey("shipLevel"))
            {
                ShipLevel = data.GetInt( "shipLevel" );
            }
            Price = data.GetInt( "price" );
        }

        public LordTravellingPrice(int consumption)
        {
            Price = consumption;
            ShipLevel = -1;
        }
    }
}
