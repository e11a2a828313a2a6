/*
 * Reads auction settings from server data into two fixed fields plus a property dictionary. The
 * dictionary holds every data key that matches an AuctionConfigProperty member name, and callers
 * read it back through the typed GetProperty. The key is the constant type string, not the class
 * name.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

namespace AstroLords.Domain
{
    [Serializable]
    public sealed class AuctionConfigInfo : BaseDataConfigInfo
    {
        public string type;

        public int bidStepMinRatioInPercentage;

        public long lotGenerationTimeInterval;

        // Optional params.
        private int startPricePeUnit;

        private readonly Dictionary<AuctionConfigProperty, System.Object> _properties = new Dictionary<AuctionConfigProperty, System.Object>();

        public AuctionConfigInfo(CommandData data)
        {
            type = "Auction config info";

            addPropertiesFromDictionary(data.GetCopyOfDictonary());
            bidStepMinRatioInPercentage = data.GetInt("bidStepMinRatioInPercentage");
            lotGenerationTimeInterval = data.GetLong("lotGenerationTimeInterval");
        }

        /// <summary>
        /// Keys that are not enum member names are ignored. Matching values are stored boxed,
        /// exactly as found in the data.
        /// </summary>
        private void addPropertiesFromDictionary(Dictionary<string, System.Object> properties)
        {
            foreach (var key in Enum.GetNames(typeof(AuctionConfigProperty)))
            {
                var possibleAuctionConfigProperty = (AuctionConfigProperty)Enum.Parse(typeof(AuctionConfigProperty), key);
                if (properties.ContainsKey(key))
                {
                    _properties[possibleAuctionConfigProperty] = properties[key];
                }
            }
        }

        public override object key
        {
            get { return type; }
        }

        /// <summary>
        /// Reads and writes through the property dictionary, never through the private
        /// startPricePeUnit field.
        /// </summary>
        public int StartPricePeUnit
        {
            get { return GetProperty<int>(AuctionConfigProperty.LOT_TRITIUM_START_PRICE_PER_UNIT); }
            set { SetProperty(AuctionConfigProperty.LOT_TRITIUM_START_PRICE_PER_UNIT, value); }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the property was absent from the data. The cast is an
        /// unboxing, so it throws InvalidCastException unless T is exactly the stored type. For
        /// example, a stored long read as int throws.
        /// </summary>
        public T GetProperty<T>(AuctionConfigProperty property)
        {
            return ((T) _properties[property]);
        }

        public void SetProperty<T>(AuctionConfigProperty property, T typedValue)
        {
            _properties[property] = typedValue;
        }


        private bool ContainsProperty(AuctionConfigProperty property)
        {
            return _properties.ContainsKey(property);
        }

    }
}
