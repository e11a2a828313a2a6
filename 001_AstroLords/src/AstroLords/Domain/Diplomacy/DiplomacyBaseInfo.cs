using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// A base as the diplomacy and cloud screens know it, tied to the relation with its owner.
    /// Besides the base info it reads {"asteroidId" (the asteroid's own id, for empty ones),
    /// "spies", "enemySpies", "enemySpiesOwner", "espionageActivities": [EspionageActivityInfo],
    /// "isInKuiperBelt" (whether another's base is still in the belt of newcomers' asteroids)}.
    /// </summary>
    public class DiplomacyBaseInfo : BaseInfo
    {
        /// <summary>
        /// The lords known to be on the base.
        /// </summary>
        public class BaseHangar
        {
            public readonly List<LordInfo> lords = new List<LordInfo>();
        }

        public DiplomacyRelationInfo relationship;
        public string StringId = string.Empty;
        /// <summary>
        /// Spies of another player known to be on the base; -1 while unknown.
        /// </summary>
        public int EnemySpies = -1;
        public string EnemySpiesOwner = string.Empty;
        public List<EspionageActivityInfo> espionageActivities;
        protected int _spies;
        private bool _isInKuiperBelt;
        private readonly BaseHangar _hangar = new BaseHangar();
        private MovementStorageInfo _movementSource;
        private IReadonlyMovementModel _movement;

        public DiplomacyBaseInfo()
        {
        }

        public DiplomacyBaseInfo(long id)
            : base(id)
        {
            StringId = id.ToString();
        }

        public DiplomacyBaseInfo(CommandData data)
            : base(data)
        {
        }

        public DiplomacyBaseInfo(long id, string asteroidId, DiplomacyRelationInfo relationship, BaseLocationInfo location, BasesConfig.BaseType type)
            : base(id, 0, string.Empty, type, location)
        {
            StringId = string.IsNullOrEmpty(asteroidId) ? id.ToString() : asteroidId;
            this.relationship = relationship;
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            StringId = data.GetString("asteroidId", string.IsNullOrEmpty(StringId) ? id.ToString() : StringId);
            _spies = data.GetInt("spies", _spies);
            EnemySpies = data.GetInt("enemySpies", EnemySpies);
            EnemySpiesOwner = data.GetString("enemySpiesOwner", EnemySpiesOwner);
            _isInKuiperBelt = data.GetBool("isInKuiperBelt", _isInKuiperBelt);
            ArrayList activities = data.GetArray("espionageActivities", null);
            if (activities != null)
            {
                espionageActivities = new List<EspionageActivityInfo>();
                foreach (CommandData activity in activities)
                {
                    espionageActivities.Add(new EspionageActivityInfo(activity));
                }
            }
        }

        /// <summary>
        /// What the player may see of the base: all of an own base, the asteroids of an ally.
        /// </summary>
        public virtual ObtainedAccessLevel AccessLevel
        {
            get
            {
                if (relationship == null)
                {
                    return ObtainedAccessLevel.NONE;
                }
                switch (relationship.relationship)
                {
                    case DiplomacyRelationship.OWN:
                        return ObtainedAccessLevel.FULL_CONTROLL;
                    case DiplomacyRelationship.UNION:
                        return ObtainedAccessLevel.SECONDARY_ASTEROIDS;
                    default:
                        return ObtainedAccessLevel.NONE;
                }
            }
        }

        /// <summary>
        /// For an own base, the player's spies sent from it; otherwise the spies counted on it.
        /// </summary>
        public int totalSpies
        {
            get { return IsOwn ? DiplomacyService.instance.getMyTotalSpiesFromBase(id) : _spies; }
        }

        /// <summary>
        /// The spies counted on the base.
        /// </summary>
        public int spies
        {
            get { return _spies; }
        }

        /// <summary>
        /// Whether the base is in the Kuiper belt: an own base while the player has not studied
        /// asteroid movement, another's as the server tells.
        /// </summary>
        public bool IsInKuiperBelt
        {
            get { return IsOwn ? ScienceService.instance.isOwnNube : _isInKuiperBelt; }
        }

        /// <summary>
        /// The working cannons of the base's starbase as last known; 0 while unknown.
        /// </summary>
        public int CannonsCount
        {
            get { return starBase == null ? 0 : starBase.RepairedCannonsCount; }
        }

        public BaseHangar getBaseHangar
        {
            get { return _hangar; }
        }

        /// <summary>
        /// How the base moves: an own base's movement, another's as last known.
        /// </summary>
        public IReadonlyMovementModel Movement
        {
            get
            {
                if (IsOwn)
                {
                    return PlayerModel.CurrPlayer.GetBaseModel(id).Movement;
                }
                if (_movement == null || _movementSource != movementStorage)
                {
                    _movementSource = movementStorage;
                    _movement = _movementSource != null
                        ? new MovementModel(null, (int)_movementSource.bearing, (int)_movementSource.speed)
                        : new MovementModel(null, 0, 0);
                }
                return _movement;
            }
        }

        public void setSpies(int spies)
        {
            _spies = spies;
        }

        /// <summary>
        /// The key of the base among all players' bases.
        /// </summary>
        public string keyByBase(string userName = null)
        {
            if (userName == null)
            {
                userName = relationship != null ? relationship.userName : string.Empty;
            }
            return string.Format("{0}_{1}", userName, id);
        }
    }
}
