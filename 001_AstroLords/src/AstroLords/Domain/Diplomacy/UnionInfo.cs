/*
 * Extends the relation with a union's joint statistics. Its ApplyCommandData override first reads
 * the common fields and bases, then builds UnionStatInfo from "unionStatInfo". Its default
 * relation is UNION, so union data without a "relationship" key stays a union, even for an alien.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// A union with another player; a union being broken ends at expireAt. Its joint deeds come
    /// under "unionStatInfo".
    /// </summary>
    public class UnionInfo : DiplomacyRelationInfo
    {
        /// <summary>
        /// Each counter reads as 0 when its key is missing.
        /// </summary>
        public class UnionStatInfo
        {
            public readonly int spies;
            public readonly int jointAttacks;
            public readonly int incomingAssists;
            public readonly int outcomingAssists;
            public readonly int incomingCounterespionage;
            public readonly int outcomingCounterespionage;

            public UnionStatInfo(CommandData data)
            {
                spies = data.GetInt("spies", 0);
                jointAttacks = data.GetInt("jointAttacks", 0);
                incomingAssists = data.GetInt("incomingAssists", 0);
                outcomingAssists = data.GetInt("outcomingAssists", 0);
                incomingCounterespionage = data.GetInt("incomingCounterespionage", 0);
                outcomingCounterespionage = data.GetInt("outcomingCounterespionage", 0);
            }
        }

        public UnionStatInfo unionStatInfo;

        public UnionInfo(CommandData data)
            : base(data)
        {
        }

        protected override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            // This runs from the base constructor, before UnionInfo's own constructor body. A
            // missing object is read as an empty CommandData, so every counter becomes 0 and
            // unionStatInfo is set.
            unionStatInfo = new UnionStatInfo(data.GetCommandDataOrNull("unionStatInfo") ?? new CommandData());
        }

        protected override DiplomacyRelationship DefaultRelationship
        {
            get { return DiplomacyRelationship.UNION; }
        }
    }
}
