/*
 * Describes one named enhancement card: its cover type and its buffs. Each buff entry is parsed
 * twice from the same data, once into the obsolete BuffInfo list and once into the BuffConfig
 * list, so the two lists stay the same length and order. The name is used as the config key.
 */
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Domain
{
    public class EnhancementConfigInfo : BaseConfigInfo
    {
        public string name;

        [Obsolete]
        public List<BuffInfo> buffs;
        public  List<Buffs.BuffConfig> BuffsConfig;

        public CardCoverType cardCoverType;

        public EnhancementConfigInfo()
        {
            buffs = new List<BuffInfo>();
            BuffsConfig = new List<Buffs.BuffConfig>();
        }

        /// <summary>
        /// Both lists are created by the chained constructor before this loop fills them.
        /// Enum.Parse throws when the type string names no CardCoverType member.
        /// </summary>
        public EnhancementConfigInfo(CommandData data)
            : this()
        {
            name = data.GetString("name");
            foreach (CommandData parameters in data.GetArray("buffs"))
            {
                buffs.Add(new BuffInfo(parameters));
                BuffsConfig.Add(new AstroLords.Buffs.BuffConfig(parameters));
            }
            cardCoverType = (CardCoverType)Enum.Parse(typeof(CardCoverType), data.GetString("type"));
        }

        public override object key
        {
            get
            {
                return name;
            }
        }
    }
}
