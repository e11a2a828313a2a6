/*
 * Builds the data for the statistics panels from a lord's cards and skills.
 * generateStatInfoByBuffContainers walks officers, artefacts, improves and then skills, passing
 * each buff with its source title to Add. Card buffs are first split by ToBuffInfos into separate
 * addition and multiplier buffs. Add files each buff under its statistics category and sums buffs
 * sharing a key into one StatBuffInfo, recording each source as a link. The summing dictionary is
 * shared by every source in one call, so a parameter buffed by both a card and a skill ends up as
 * a single entry.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Cards;

#pragma warning disable 612, 618

namespace AstroLords.Domain
{
    /// <summary>
    /// The buffs of one statistics category, as the statistics panels list them.
    /// </summary>
    public class StatInfo
    {
        public readonly StatisticsConfigInfo config;
        public readonly List<StatBuffInfo> buffs = new List<StatBuffInfo>();

        public StatInfo(StatisticsConfigInfo config)
        {
            this.config = config;
        }

        /// <summary>
        /// Groups the buffs of the officers, artifacts, improves and skills by statistics category
        /// (categories in the order their buffs first come), summing the buffs of one parameter.
        /// Buffs outside every category are left out.
        /// </summary>
        public static List<StatInfo> generateStatInfoByBuffContainers(IEnumerable<CardModel> officers, IEnumerable<CardModel> artefacts,
            IEnumerable<CardModel> improves, List<SkillInfo> skills)
        {
            // Categories are added the first time one of their buffs arrives, which fixes the
            // panel order.
            List<StatInfo> result = new List<StatInfo>();
            // Keyed by buff.key across all four sources within a single call.
            Dictionary<string, StatBuffInfo> summed = new Dictionary<string, StatBuffInfo>();
            foreach (IEnumerable<CardModel> cards in new[] { officers, artefacts, improves })
            {
                // Null collections, null cards, and cards without a config or buff list are all
                // skipped.
                if (cards == null)
                {
                    continue;
                }
                foreach (CardModel card in cards)
                {
                    EnhancementConfigInfo cardConfig = card != null ? card.config : null;
                    if (cardConfig == null || cardConfig.BuffsConfig == null)
                    {
                        continue;
                    }
                    foreach (BuffConfig buffConfig in cardConfig.BuffsConfig)
                    {
                        foreach (BuffInfo buff in ToBuffInfos(buffConfig))
                        {
                            // The link title of a card buff is the card's title.
                            Add(result, summed, buff, card.title);
                        }
                    }
                }
            }
            if (skills != null)
            {
                foreach (SkillInfo skill in skills)
                {
                    // Skills whose buff list is null add nothing.
                    List<BuffInfo> skillBuffs = skill.getBuffs;
                    if (skillBuffs == null)
                    {
                        continue;
                    }
                    foreach (BuffInfo buff in skillBuffs)
                    {
                        Add(result, summed, buff, skill.getName);
                    }
                }
            }
            return result;
        }

        private static void Add(List<StatInfo> result, Dictionary<string, StatBuffInfo> summed, BuffInfo buff, string title)
        {
            StatisticsConfigInfo category = buff.statisticsCategory;
            if (category == null)
            {
                // A buff with no category is dropped completely and is never summed.
                return;
            }
            StatBuffInfo statBuff;
            // A new StatBuffInfo starts at value 0 because its constructor resets it, so the
            // AddLink below counts the first buff exactly once.
            if (!summed.TryGetValue(buff.key, out statBuff))
            {
                statBuff = new StatBuffInfo(buff);
                summed.Add(buff.key, statBuff);
                // Categories are compared by reference, which matches the single instances
                // StatisticsConfigInfo.Init registers.
                StatInfo stat = result.Find(s => s.config == category);
                if (stat == null)
                {
                    stat = new StatInfo(category);
                    result.Add(stat);
                }
                stat.buffs.Add(statBuff);
            }
            // Two cards each giving +10 under one key end up as one StatBuffInfo worth 20 with two
            // links.
            statBuff.AddLink(buff, title);
        }

        /// <summary>
        /// The addition and the multiplier of a configured buff, each as a buff of its own.
        /// </summary>
        private static List<BuffInfo> ToBuffInfos(BuffConfig config)
        {
            List<BuffInfo> result = new List<BuffInfo>();
            // A part equal to 0 is skipped, so a config whose addition and multiplier are both 0
            // yields no buffs.
            if (config.Addition != 0f)
            {
                CommandData addition = new CommandData();
                addition.SetString("predicate", config.FullPredicate);
                addition.SetFloat("addition", config.Addition);
                result.Add(new BuffInfo(addition));
            }
            if (config.Multiplier != 0f)
            {
                CommandData multiplier = new CommandData();
                multiplier.SetString("predicate", config.FullPredicate);
                multiplier.SetFloat("multiplier", config.Multiplier);
                result.Add(new BuffInfo(multiplier));
            }
            return result;
        }
    }
}
