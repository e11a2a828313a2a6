/*
 * Parses a profile reply into the player's name, statistics, awards, gifts and lords. The
 * constructor reads the reply once. IsInContacts and UnionStatus are computed again at every read
 * from the live mail and diplomacy state, so they follow changes made after the profile was
 * loaded. ProfileStatistics reads each counter with 0 as the default and the clan name with an
 * empty default.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.InternalMail;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;

namespace AstroLords
{
    /// <summary>
    /// A player's public profile: {"statistics": ProfileStatistics, "awards": [award names],
    /// "gifts": [ProfileGift], "lords": [...]}, under the reply's "data". Whether the player is in
    /// the contacts and the union state are read from the mail and diplomacy state when asked.
    /// </summary>
    public class ProfileData
    {
        public readonly string PlayerName;
        public readonly ProfileStatistics Statistics;
        public readonly List<ProfileAward> Awards = new List<ProfileAward>();
        public readonly List<ProfileGift> Gifts = new List<ProfileGift>();
        /// <summary>
        /// The parsed lords, or an empty list when the reply has no "lords" key.
        /// </summary>
        public readonly List<LordInfo> _lords;

        /// <summary>
        /// own tells that this is the logged-in player's profile, whose name the reply doesn't carry.
        /// </summary>
        public ProfileData(CommandData data, bool own, string playerName)
        {
            // The fields may be wrapped in "data" or sit at the top level, and both forms are
            // accepted.
            CommandData profile = data.GetCommandDataOrNull("data") ?? data;
            // Another player's name is upper-cased, so the contact and diplomacy lookups below use
            // that form.
            PlayerName = own ? PlayerModel.CurrPlayerName : playerName.ToUpper();
            // Missing statistics give all zeros and an empty clan name.
            Statistics = new ProfileStatistics(profile.GetCommandDataOrNull("statistics") ?? new CommandData());
            ArrayList awards = profile.GetArray("awards", null);
            if (awards != null)
            {
                foreach (object award in awards)
                {
                    // Each award element becomes an award name through ToString.
                    Awards.Add(new ProfileAward(award.ToString()));
                }
            }
            ArrayList gifts = profile.GetArray("gifts", null);
            if (gifts != null)
            {
                // The foreach casts each gift element, so every element must be a CommandData.
                foreach (CommandData gift in gifts)
                {
                    Gifts.Add(new ProfileGift(gift));
                }
            }
            // The own profile passes null to ParseLords, while another player's profile passes
            // that player's name.
            _lords = profile.ContainsKey("lords") ? HangarInfo.ParseLords(profile, own ? null : PlayerName) : new List<LordInfo>();
        }

        public bool IsInContacts
        {
            // False while the mail model or its contacts aren't loaded.
            get { return MailModel.Instance != null && MailModel.Instance.Contacts != null && MailModel.Instance.Contacts.Contains(PlayerName); }
        }

        public UnionStatus UnionStatus
        {
            get
            {
                DiplomacyService diplomacy = DiplomacyService.instance;
                // A union is checked before offers, so an existing union outranks any offer.
                if (diplomacy.unions != null && diplomacy.HasUnionWithUser(PlayerName))
                {
                    UnionInfo union = diplomacy.getDiplomacyRelation(PlayerName) as UnionInfo;
                    // A union whose expireAt is above 0 is BREAKING. With expireAt 0, or a
                    // relation that isn't a UnionInfo, the status is UNION.
                    return union != null && union.expireAt > 0 ? UnionStatus.BREAKING : UnionStatus.UNION;
                }
                // An offer in either direction counts.
                if (diplomacy.unionOffers != null && (diplomacy.HasUnionOfferTo(PlayerName) || diplomacy.HasUnionOfferFrom(PlayerName)))
                {
                    return UnionStatus.OFFER;
                }
                return UnionStatus.NONE;
            }
        }
    }

    /// <summary>
    /// A player's achievements as the profile shows them.
    /// </summary>
    public class ProfileStatistics
    {
        public readonly int playerPlace;
        public readonly int enemyBaseSuccessfulAttacksNum;
        public readonly int destroyedAlienBasesNum;
        public readonly int arenaWinsNum;
        public readonly int baseSuccessfulDefensesNum;
        public readonly int capturedAsteroidsNum;
        public readonly string clanName;

        public ProfileStatistics(CommandData data)
        {
            playerPlace = data.GetInt("playerPlace", 0);
            enemyBaseSuccessfulAttacksNum = data.GetInt("enemyBaseSuccessfulAttacksNum", 0);
            destroyedAlienBasesNum = data.GetInt("destroyedAlienBasesNum", 0);
            arenaWinsNum = data.GetInt("arenaWinsNum", 0);
            baseSuccessfulDefensesNum = data.GetInt("baseSuccessfulDefensesNum", 0);
            capturedAsteroidsNum = data.GetInt("capturedAsteroidsNum", 0);
            clanName = data.GetString("clanName", string.Empty);
        }
    }
}
