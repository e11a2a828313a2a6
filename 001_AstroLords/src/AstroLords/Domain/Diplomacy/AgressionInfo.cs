using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// A player who attacked the player and may be struck back until expireAt, with the fighting
    /// statistics under "statistics".
    /// </summary>
    public class AgressionInfo : DiplomacyRelationInfo
    {
        public DiplomacyStatistics statistics;

        public AgressionInfo(CommandData data)
            : base(data)
        {
        }

        protected override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            statistics = new DiplomacyStatistics(data.GetCommandDataOrNull("statistics") ?? new CommandData());
        }

        public override DiplomacyRelationshipType RelationshipType
        {
            get { return DiplomacyRelationshipType.Agression; }
        }

        protected override DiplomacyRelationship DefaultRelationship
        {
            get { return DiplomacyRelationship.ENEMY; }
        }
    }
}
