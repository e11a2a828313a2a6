using Astrolords.Datatypes;

namespace AstroLords.Clans
{
    /// <summary>
    /// A member of a clan: {"name", "role"}; the role is "LEADER" or "MEMBER".
    /// </summary>
    public class ClanMemberModel
    {
        public const string LeaderRole = "LEADER";

        public readonly string Name;
        public readonly string Role;

        public ClanMemberModel(CommandData data)
        {
            Name = data.GetString("name").ToUpper();
            Role = data.GetString("role", string.Empty);
        }

        public bool IsLeader
        {
            get { return Role == LeaderRole; }
        }

        public string LocalizedRole
        {
            get { return AstroLordsLocalization.getFormat("CLAN_ROLE_{0}", Role); }
        }
    }
}
