/*
 * Holds one clan parsed from server data: its members, the bought level of each skill, and two
 * capacities. Members are exposed only through a read-only wrapper that is rebuilt whenever the
 * member list is replaced. UpdateFrom lets an existing instance take over a newer description's
 * state and notify its observers, so holders of that instance keep the same object.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Observers;

namespace AstroLords.Clans
{
    /// <summary>
    /// A clan as the server describes it: {"name", "members": [ClanMemberModel], "skills":
    /// {skill name: bought level}, "membersCapacity", "invitesCapacity"}.
    /// </summary>
    public class ClanModel : Observable
    {
        private List<ClanMemberModel> _members;
        private Dictionary<string, int> _skills;

        public string Name { get; private set; }
        /// <summary>
        /// Always wraps the current _members; SetMembers replaces the list and the wrapper
        /// together.
        /// </summary>
        public ReadonlyList<ClanMemberModel> Members { get; private set; }
        public int MembersCapacity { get; private set; }
        public int MaxInvites { get; private set; }

        /// <summary>
        /// Keeps the caller's list and dictionary without copying them; MembersCapacity and
        /// MaxInvites stay 0.
        /// </summary>
        public ClanModel(string name, List<ClanMemberModel> members, Dictionary<string, int> skills)
        {
            Name = name;
            SetMembers(members);
            _skills = skills;
        }

        public ClanModel(CommandData data)
        {
            Name = data.GetString("name");
            List<ClanMemberModel> members = new List<ClanMemberModel>();
            ArrayList membersData = data.GetArray("members", null);
            if (membersData != null)
            {
                // The foreach casts each element of "members", so each entry must be a CommandData
                // object.
                foreach (CommandData memberData in membersData)
                {
                    members.Add(new ClanMemberModel(memberData));
                }
            }
            SetMembers(members);
            _skills = new Dictionary<string, int>();
            CommandData skillsData = data.GetCommandDataOrNull("skills");
            if (skillsData != null)
            {
                foreach (string skill in skillsData.GetKeys())
                {
                    // Each key of "skills" is a skill name and its int value is the bought level.
                    _skills[skill] = skillsData.GetInt(skill);
                }
            }
            MembersCapacity = data.GetInt("membersCapacity", 0);
            // The server's "invitesCapacity" becomes MaxInvites; either capacity is 0 when absent.
            MaxInvites = data.GetInt("invitesCapacity", 0);
        }

        public string LeaderName
        {
            get
            {
                // The first member with the LEADER role is returned; a clan with no leader gives
                // an empty string.
                foreach (ClanMemberModel member in _members)
                {
                    if (member.IsLeader)
                    {
                        return member.Name;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The number of levels of the skill bought so far; 0 when none.
        /// </summary>
        public int GetSkillLevel(string skillName)
        {
            int level;
            return _skills.TryGetValue(skillName, out level) ? level : 0;
        }

        /// <summary>
        /// Takes over the state of a newer description of this clan and tells the observers.
        /// </summary>
        public void UpdateFrom(ClanModel other)
        {
            // Shares the other clan's member list and skill dictionary instead of copying them;
            // Name is left as it was.
            SetMembers(other._members);
            _skills = other._skills;
            MembersCapacity = other.MembersCapacity;
            MaxInvites = other.MaxInvites;
            NotifyObservers();
        }

        private void SetMembers(List<ClanMemberModel> members)
        {
            _members = members;
            // Rebuilding the wrapper here keeps Members pointing at the list that was just
            // assigned.
            Members = new ReadonlyList<ClanMemberModel>(_members);
        }
    }
}
