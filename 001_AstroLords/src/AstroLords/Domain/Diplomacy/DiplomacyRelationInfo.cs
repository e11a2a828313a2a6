/*
 * Holds the player's relation with one other player and the bases known of that player, read from
 * server command data or built directly. The data constructor sets the subclass's default relation
 * before ApplyCommandData runs, so overrides can change both that default and how bases are
 * created. Bases live in a private list with unique ids: ApplyBase replaces or appends, ApplyBases
 * either rebuilds or merges, and AddBasesFromRadar appends bases known only to the radar. Other
 * helpers fill base hangars with lords and pick the base with the highest access level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// The player's relation with another player and the bases known of that player:
    /// {"username", "playerType", "relationship" (DiplomacyRelationship name or number),
    /// "expireAt" (when the relation ends; 0: it doesn't), "currentAttackCount", "bases": [...]}.
    /// userName is the upper-cased name the maps are keyed by, name the name as written.
    /// </summary>
    public class DiplomacyRelationInfo
    {
        public string userName = string.Empty;
        public string name = string.Empty;
        public PlayerType playerType = PlayerType.USER;
        public DiplomacyRelationship relationship = DiplomacyRelationship.NEUTRAL;
        public long expireAt;
        public int availableAttackLimit;
        public int currentAttackCount;
        public List<LordInfo> lords;
        private readonly List<DiplomacyBaseInfo> _bases = new List<DiplomacyBaseInfo>();

        public DiplomacyRelationInfo(string userName)
        {
            SetName(userName);
            // playerType is derived from the upper-cased name, so SetName has to run first.
            playerType = DiplomacyService.GetPlayerTypeFromName(this.userName);
        }

        public DiplomacyRelationInfo(string userName, PlayerType playerType, DiplomacyRelationship relationship)
        {
            SetName(userName);
            this.playerType = playerType;
            this.relationship = relationship;
        }

        public DiplomacyRelationInfo(CommandData data)
        {
            // Set before ApplyCommandData so that data without "relationship" keeps the kind's
            // default. An alien then turns into AI, unless the default is UNION: a UnionInfo stays
            // UNION, while a WarInfo's CONFLICT becomes AI.
            relationship = DefaultRelationship;
            ApplyCommandData(data);
        }

        protected virtual void ApplyCommandData(CommandData data)
        {
            // Falls back to the current name, which is empty on the first read, so a missing
            // username leaves both names empty.
            SetName(data.GetString("username", name));
            playerType = data.ContainsKey("playerType")
                ? (PlayerType)data.GetInt("playerType")
                : DiplomacyService.GetPlayerTypeFromName(userName);
            if (data.ContainsKey("relationship"))
            {
                // The relation may come as an enum name, matched ignoring case, or as its number.
                // Enum.Parse throws on a name the enum doesn't have.
                object value = data.GetRawValue("relationship");
                relationship = value is string
                    ? (DiplomacyRelationship)Enum.Parse(typeof(DiplomacyRelationship), (string)value, true)
                    : (DiplomacyRelationship)data.GetInt("relationship");
            }
            else if (playerType == PlayerType.ALIEN && relationship != DiplomacyRelationship.UNION)
            {
                relationship = DiplomacyRelationship.AI;
            }
            // A missing key keeps the field's current value, which is 0 on the first read.
            expireAt = data.GetLong("expireAt", expireAt);
            currentAttackCount = data.GetInt("currentAttackCount", currentAttackCount);
            ArrayList bases = data.GetArray("bases", null);
            if (bases != null)
            {
                // replace is true, so a bases array in the data rebuilds the list, while data
                // without one leaves the list as it is.
                ApplyBases(bases, true);
            }
        }

        private void SetName(string value)
        {
            name = value ?? string.Empty;
            // The upper-cased form is what PlayerModel.GetPlayer in ApplyBase and the radar match
            // in AddBasesFromRadar compare against.
            userName = name.ToUpper();
        }

        /// <summary>
        /// The relation a snapshot entry of this kind has when the data doesn't name one.
        /// </summary>
        protected virtual DiplomacyRelationship DefaultRelationship
        {
            get { return DiplomacyRelationship.NEUTRAL; }
        }

        /// <summary>
        /// A base of this relation read from its data.
        /// </summary>
        protected virtual DiplomacyBaseInfo CreateBase(CommandData data)
        {
            return new DiplomacyBaseInfo(data);
        }

        public string getUserName
        {
            get { return string.IsNullOrEmpty(name) ? userName : name; }
        }

        /// <summary>
        /// Only OWN and UNION map to a type here; WarInfo overrides this for its own relations.
        /// </summary>
        public virtual DiplomacyRelationshipType RelationshipType
        {
            get
            {
                switch (relationship)
                {
                    case DiplomacyRelationship.OWN:
                        return DiplomacyRelationshipType.Own;
                    case DiplomacyRelationship.UNION:
                        return DiplomacyRelationshipType.Union;
                    default:
                        return DiplomacyRelationshipType.None;
                }
            }
        }

        public List<BaseInfo> bases
        {
            // Each call returns a new list, so callers may change it without touching the
            // relation's own list, but the base objects are shared.
            get { return new List<BaseInfo>(_bases.ToArray()); }
        }

        public IEnumerable<DiplomacyBaseInfo> diplomacyBases
        {
            // This is the live list, not a copy: changing the bases while a caller enumerates it
            // makes that enumeration throw.
            get { return _bases; }
        }

        public int basesCount
        {
            get { return _bases.Count; }
        }

        public DiplomacyBaseInfo baseById(long baseId)
        {
            // Linear search by id; ids stay unique because ApplyBase replaces and
            // AddBasesFromRadar skips known ids.
            return _bases.Find(b => b.id == baseId);
        }

        public bool isExistBase(long baseId)
        {
            return baseById(baseId) != null;
        }

        /// <summary>
        /// Adds the base to this relation, replacing a base with the same id.
        /// </summary>
        public void ApplyBase(DiplomacyBaseInfo baseInfo)
        {
            // Re-links the base to this relation, overwriting any link it had, such as the one
            // DiplomacyOwnBaseInfo set.
            baseInfo.relationship = this;
            // A star base is filled in only when the data brought none and a loaded player of this
            // upper-cased name holds a base with this id.
            if (baseInfo.starBase == null)
            {
                PlayerModel owner = PlayerModel.GetPlayer(userName);
                if (owner != null && owner.ContainsBaseModel(baseInfo.id))
                {
                    baseInfo.starBase = new StarBaseInfo(baseInfo.id, owner.Id);
                }
            }
            // A base with the same id replaces the stored entry at its position; a new id goes to
            // the end.
            int ind = _bases.FindIndex(b => b.id == baseInfo.id);
            if (ind >= 0)
            {
                _bases[ind] = baseInfo;
            }
            else
            {
                _bases.Add(baseInfo);
            }
        }

        /// <summary>
        /// Takes the bases from their data; with replace the bases not in it are dropped, else a
        /// known base is updated in place.
        /// </summary>
        public void ApplyBases(ArrayList basesData, bool replace)
        {
            if (replace)
            {
                // After clearing, baseById finds nothing below, so every entry is built anew
                // through CreateBase.
                _bases.Clear();
            }
            foreach (CommandData baseData in basesData)
            {
                // The id comes from "id" or else "baseId", and is -1 with neither; for example
                // {"baseId": 7} gives 7.
                long baseId = baseData.ContainsKey("id") ? baseData.GetLong("id") : baseData.GetLong("baseId", -1);
                DiplomacyBaseInfo known = baseById(baseId);
                if (known != null)
                {
                    // Merging updates the known object in place, so references held elsewhere keep
                    // seeing the new data.
                    known.ApplyCommandData(baseData);
                }
                else
                {
                    ApplyBase(CreateBase(baseData));
                }
            }
        }

        /// <summary>
        /// Makes the given own bases this relation's bases.
        /// </summary>
        public void ApplyBases(Dictionary<long, ExtendedBaseInfo> ownBases)
        {
            _bases.Clear();
            foreach (ExtendedBaseInfo ownBase in ownBases.Values)
            {
                // Each own base is wrapped as DiplomacyOwnBaseInfo, and ApplyBase then re-links it
                // from the service's own relation to this one.
                ApplyBase(new DiplomacyOwnBaseInfo(ownBase));
            }
        }

        /// <summary>
        /// Adds the bases of this player that the cloud's radar knows and this relation doesn't.
        /// </summary>
        public void AddBasesFromRadar()
        {
            if (OortController.Instance == null)
            {
                return;
            }
            foreach (DiplomacyRelationInfo radarRelation in OortController.Instance.GetUserRelationshipsByFilter(FilterOortBasesFlags.All))
            {
                // Skips this very object and relations of other players, matching on the
                // upper-cased name.
                if (radarRelation == this || radarRelation.userName != userName)
                {
                    continue;
                }
                foreach (DiplomacyBaseInfo radarBase in radarRelation.diplomacyBases)
                {
                    if (!isExistBase(radarBase.id))
                    {
                        // Added directly rather than through ApplyBase, so the radar base keeps
                        // its link to the radar relation and gets no star base filled in.
                        _bases.Add(radarBase);
                    }
                }
            }
        }

        /// <summary>
        /// Puts each of the relation's lords into the hangar of the base it is on.
        /// </summary>
        public void updateLords()
        {
            foreach (DiplomacyBaseInfo baseInfo in _bases)
            {
                // Every hangar is emptied first, even when lords is null, so no hangar keeps lords
                // from an earlier call.
                baseInfo.getBaseHangar.lords.Clear();
                if (lords == null)
                {
                    continue;
                }
                foreach (LordInfo lord in lords)
                {
                    // A lord without a position goes into no hangar.
                    if (lord.position != null && lord.position.BaseId == baseInfo.id)
                    {
                        baseInfo.getBaseHangar.lords.Add(lord);
                    }
                }
            }
        }

        public ObtainedAccessLevel GetMaxAccessLevel()
        {
            // Starting at NONE means a relation without bases reports NONE.
            ObtainedAccessLevel max = ObtainedAccessLevel.NONE;
            foreach (DiplomacyBaseInfo baseInfo in _bases)
            {
                if (baseInfo.AccessLevel > max)
                {
                    max = baseInfo.AccessLevel;
                }
            }
            return max;
        }

        /// <summary>
        /// The id of the base seen best (the first of them); -1 without bases.
        /// </summary>
        public long GetAsteroidIdWithMaxAccessLevel()
        {
            DiplomacyBaseInfo best = null;
            foreach (DiplomacyBaseInfo baseInfo in _bases)
            {
                // Only a strictly greater level replaces the best, so among equals the first base
                // wins; for levels [1, 2, 2] the second base is picked.
                if (best == null || baseInfo.AccessLevel > best.AccessLevel)
                {
                    best = baseInfo;
                }
            }
            return best != null ? best.id : -1;
        }

        public override string ToString()
        {
            // For example "[UnionInfo PLAYER1 UNION bases=3]".
            return string.Format("[{0} {1} {2} bases={3}]", GetType().Name, userName, relationship, _bases.Count);
        }
    }
}
