/*
 * Parses the daily gift config into open and rotate prices for each day, the gifts that may be
 * generated for each day and slot, and a list of multipliers with their prices. Days are read
 * under the keys "1" to "5", and slots under "1", "2" and so on until a key is missing. Each slot
 * option adds enumerated gifts (a min/max range per entity type) and named gifts (a name list per
 * entity type). Init must run after the config controller has loaded this config. GetPossibleGifts
 * takes a 1-based day but a 0-based slot.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace AstroLords.UI.DailyPrize
{
    /// <summary>
    /// Base for both gift descriptions; it records only which entity type the gift gives.
    /// </summary>
    public abstract class GiftGenerationConfig
    {
        public readonly EntityType GivenEntity;

        public GiftGenerationConfig(EntityType givenEntity)
        {
            GivenEntity = givenEntity;
        }
    }

    /// <summary>
    /// A gift given as a quantity between Minimum and Maximum; the values are stored exactly as
    /// read.
    /// </summary>
    public class EnumeratedGiftGenerationConfig : GiftGenerationConfig
    {
        public readonly int Minimum;
        public readonly int Maximum;

        public EnumeratedGiftGenerationConfig(EntityType givenEntity, int min, int max)
            : base(givenEntity)
        {
            Minimum = min;
            Maximum = max;
        }
    }


    /// <summary>
    /// A gift picked from named entities; Names holds the same list object the caller passed in.
    /// </summary>
    public class IdentifiableGiftGenerationConfig : GiftGenerationConfig
    {
        public readonly List<String> Names;

        public IdentifiableGiftGenerationConfig(EntityType givenEntity, List<String> names)
            : base(givenEntity)
        {
            Names = names;
        }
    }

    public class DailyRewardConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// A public static field that only Init assigns; the constructor does not set it.
        /// </summary>
        public static DailyRewardConfig Instance;

        public ReadOnlyCollection<int> DayOpenPrice;
        public ReadOnlyCollection<int> RotationPrice;

        /// <summary>
        /// Indexed [day][slot][option]: day 0..4 stands for config days "1".."5", and slots are
        /// 0-based in key order.
        /// </summary>
        List<List<List<GiftGenerationConfig>>> daySlotGifts;

        public DailyRewardConfig(Astrolords.Datatypes.CommandData data) : base(data)
        {
            List<int> openPrice = new List<int>();
            List<int> rotatePrice = new List<int>();
            daySlotGifts = new List<List<List<GiftGenerationConfig>>>();
            CommandData gifts = data.GetCommandData("dailyGiftConfigs");
            // Exactly five days are read, and the loop index also serves as the string key for
            // each day.
            for (int i = 1; i <= 5; ++i)
            {
                List<List<GiftGenerationConfig>> dayConfigs = new List<List<GiftGenerationConfig>>();
                daySlotGifts.Add(dayConfigs);

                var day = gifts.GetCommandData(i.ToString());

                var oPrc = day.GetCommandData("openPrice");
                var ep = new EntityContainer(oPrc);

                // Prices are meant to be deuterium only. If the total quantity is larger than the
                // deuterium part, an error is logged but only the deuterium is kept. For example,
                // 50 deuterium plus 10 of another entity logs an error and stores 50.
                if (ep.GetSumQuantity() > ep.Deuterium)
                {
                    Debug.LogError("configDailyGifts -> activate next day price should contain only deuterium");
                }
                openPrice.Add(ep.Deuterium);

                var rPrc = day.GetCommandData("rotatePrice");
                var epRotate = new EntityContainer(rPrc);
                if (epRotate.GetSumQuantity() > epRotate.Deuterium)
                {
                    Debug.LogError("configDailyGifts -> rotate again price should contain only deuterium");
                }
                rotatePrice.Add(epRotate.Deuterium);

                var slotsData = day.GetCommandData("giftSlotConfigs");

                // Slot keys must run on without a gap from "1". With the keys "1", "2" and "4",
                // the loop stops at 3 and slot "4" is never read.
                for (int j = 1; slotsData.ContainsKey(j.ToString()); ++j)
                {
                    List<GiftGenerationConfig> configs = new List<GiftGenerationConfig>();
                    dayConfigs.Add(configs);
                    CommandData slot = null, iidSlot = null;
                    var possibiliites = slotsData.GetArray(j.ToString());
                    // All options of one slot are merged into the same configs list, in the order
                    // they appear.
                    foreach (CommandData possibiliity in possibiliites)
                    {
                        slot = null;
                        iidSlot = null;
                        if (possibiliity.ContainsKey("enumeratedGifts"))
                        {
                            slot = possibiliity.GetCommandData("enumeratedGifts");
                        }
                        if (possibiliity.ContainsKey("nonEnumeratedGifts"))
                        {
                            iidSlot = possibiliity.GetCommandData("nonEnumeratedGifts");
                        }

                        // Walking every EntityType and looking up its name keeps the output in
                        // enum order, and it skips any config key that is not the name of an
                        // EntityType.
                        var types = Enum.GetValues(typeof(EntityType));
                        foreach (EntityType type in types)
                        {
                            String entityName = Entity.EntityTypeToName(type);

                            if (slot != null)
                            {
                                if (slot.ContainsKey(entityName))
                                {
                                    var src = slot.GetCommandData(entityName);
                                    int minimum = src.GetInt("minimum");
                                    int maximum = src.GetInt("maximum");
                                    EnumeratedGiftGenerationConfig config = new EnumeratedGiftGenerationConfig(type, minimum, maximum);
                                    configs.Add(config);
                                }
                            }

                            if (iidSlot != null)
                            {
                                if (iidSlot.ContainsKey(entityName))
                                {
                                    var strFormattedArray = iidSlot.GetArray(entityName);
                                    List<String> names = new List<string>();
                                    // foreach casts each element to String, so an element that is
                                    // not a string throws InvalidCastException.
                                    foreach (String name in strFormattedArray)
                                    {
                                        names.Add(name);
                                    }
                                    IdentifiableGiftGenerationConfig config = new IdentifiableGiftGenerationConfig(type, names);
                                    configs.Add(config);
                                }
                            }
                        }
                    }
                }
            }

            DayOpenPrice = openPrice.AsReadOnly();
            RotationPrice = rotatePrice.AsReadOnly();

            DeserializeMultipliers(data);
        }

        /// <summary>
        /// Stores whatever getConfig returns, so the controller must already hold this config.
        /// </summary>
        public static void Init()
        {
            Instance = Configs.ConfigController.Instance.getConfig<DailyRewardConfig>();
        }

        /// <summary>
        /// The day is decremented and the slot is used as given. GetPossibleGifts(1, 0) returns the
        /// first slot of day one. Day 0, day 6, or a slot at or past the day's slot count returns
        /// null. The result is a read-only view over the stored list.
        /// </summary>
        public ReadOnlyCollection<GiftGenerationConfig> GetPossibleGifts(int day, int slot)
        {
            --day;
            if (0 <= day && day < daySlotGifts.Count)
                if (0 <= slot && slot < daySlotGifts[day].Count)
                {
                    return daySlotGifts[day][slot].AsReadOnly();
                }

            return null;
        }

        public int MultipliersCount
        {
            get
            {
                return _multipliers.Count;
            }
        }

        /// <summary>
        /// GetMultiplier and GetMultiplierPrice index parallel lists, so the same ind pairs a
        /// multiplier with its price. An ind outside 0..MultipliersCount-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetMultiplier(int ind)
        {
            return _multipliers[ind];
        }

        public EntityContainer GetMultiplierPrice(int ind)
        {
            return _multipliersPrice[ind];
        }

        private List<int> _multipliers;
        private List<EntityContainer> _multipliersPrice;

        /// <summary>
        /// Both lists stay empty when "multipliers" is absent, and MultipliersCount is then 0. An
        /// element that is not a CommandData becomes null through the as cast, and the next call on
        /// it throws NullReferenceException.
        /// </summary>
        private void DeserializeMultipliers(CommandData data)
        {
            _multipliers = new List<int>();
            _multipliersPrice = new List<EntityContainer>();
            if (data.ContainsKey("multipliers"))
            {
                var list = data.GetArray("multipliers");
                for (int multiplierCounter = 0; multiplierCounter < list.Count; multiplierCounter++)
                {
                    CommandData multiplier = list[multiplierCounter] as CommandData;

                    _multipliers.Add( multiplier.GetInt("multiplier"));
                    _multipliersPrice.Add(new EntityContainer(multiplier.GetCommandData("price")));
                }
            }
        }
    }
}
