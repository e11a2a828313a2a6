using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// A relation of spying (the snapshot's "wars", bases of WarBaseInfo) or of pirate raids (its
    /// "conflicts", relationship ENEMY), with the fighting statistics under "statistics".
    /// </summary>
    public class WarInfo : DiplomacyRelationInfo
    {
        public DiplomacyStatistics statistics;

        public WarInfo(CommandData data)
            : base(data)
        {
        }

        protected override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            statistics = new DiplomacyStatistics(data.GetCommandDataOrNull("statistics") ?? new CommandData());
        }

        protected override DiplomacyRelationship DefaultRelationship
        {
            get { return DiplomacyRelationship.CONFLICT; }
        }

        /// <summary>
        /// Pirate raids for a relation of enemies, espionage otherwise.
        /// </summary>
        public override DiplomacyRelationshipType RelationshipType
        {
            get { return relationship == DiplomacyRelationship.ENEMY ? DiplomacyRelationshipType.PirateRaid : DiplomacyRelationshipType.Espionage; }
        }

        protected override DiplomacyBaseInfo CreateBase(CommandData data)
        {
            return new WarBaseInfo(data);
        }

        public List<WarBaseInfo> warBases
        {
            get
            {
                List<WarBaseInfo> result = new List<WarBaseInfo>();
                foreach (DiplomacyBaseInfo baseInfo in diplomacyBases)
                {
                    WarBaseInfo warBase = baseInfo as WarBaseInfo;
                    if (warBase != null)
                    {
                        result.Add(warBase);
                    }
                }
                return result;
            }
        }
    }
}
