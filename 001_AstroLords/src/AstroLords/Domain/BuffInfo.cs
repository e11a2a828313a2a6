/*
 * Describes a named stat modifier whose value is either added or used as a multiplier. It is built
 * from command data, copied from another instance, or given a name and value. Display text comes
 * from BuffsContainer, and the statistics category is found from shortName on first use and
 * cached.
 */
using System;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Buffs;

namespace AstroLords.Domain
{
    [Serializable,Obsolete]
    public class BuffInfo {
        public readonly string shortName;
        public readonly string name;
		public readonly bool isMultiplier;
		public float buffValue;
		
		private StatisticsConfigInfo _statisticsCategory;
		
		public BuffInfo(){
		}
		/// <summary>
		/// Leaves shortName null and isMultiplier false, so this buff counts as additive and its
		/// category lookup runs with a null shortName.
		/// </summary>
		public BuffInfo(string name,float buffValue){
			this.name = name;
			this.buffValue = buffValue;
		}
		public BuffInfo(BuffInfo info){
			name = info.name;
			shortName = info.shortName;
			buffValue = info.buffValue;
			isMultiplier = info.isMultiplier;
			_statisticsCategory = info._statisticsCategory;
		}
		
		public BuffInfo (CommandData data)
		{
			var buffConfig = new BuffConfig(data);
	        this.name = data.GetString("predicate");
	        this.shortName = buffConfig.Name;
			if (data.ContainsKey("addition")){
				this.buffValue = data.GetFloat("addition");
			}
			
			// When both "addition" and "multiplier" are present the multiplier value overwrites
			// the addition; with neither, buffValue stays 0.
			isMultiplier = data.ContainsKey("multiplier");
			if (isMultiplier){
				this.buffValue = data.GetFloat("multiplier");
			}
		}
		
		public string key{
			get{
				// The flag text distinguishes additive and multiplier buffs that share a name,
				// e.g. name "x" gives "x_True" or "x_False".
				return name+"_"+isMultiplier;
			}
		}
		
		public virtual string getBuffValue {
			get{
				return BuffsContainer.GetLocalizedValue(!isMultiplier,buffValue, isMultiplier, buffValue);
			}
		}
		
		public virtual string getLocalizedName {
			get{
				return BuffsContainer.GetLocalizedBuffTitle(name);
			}
		}
		
		public StatisticsConfigInfo statisticsCategory{
			get{
				// Only a non-null result is cached, so a null category is looked up again on every
				// read.
				if (_statisticsCategory == null){
					_statisticsCategory = StatisticsConfigInfo.statisticsCategoryByBuffName(shortName);
				}
				
				return _statisticsCategory;
			}
		}

        public string GetLocalizedBuffView()
        {
            return string.Format("{0}  [FFFFFF]{1}[-]\n",
                                 getLocalizedName,
                                 getBuffValue);
        }
    }
}
