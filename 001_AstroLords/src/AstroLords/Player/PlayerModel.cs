/*
 * Keeps a static registry of players keyed by a growing Id, and marks one of them as CurrPlayer.
 * Each player holds cloned base models, a player-level storage container for cards and quantities,
 * a list of generals kept sorted by id, and buffable capacities. Resource counts are routed either
 * to player storage or to a base, depending on Entity.IsUserStorable. Most changes call
 * NotifyObservers. Player-storage resource changes also notify _resourceObservable with base id
 * -1, and bases forward their own changes through OnResourceChangedOnBase.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Buffs;
using System.Linq;
using AstroLords.Services;
using AstroLords.Observers;
using AstroLords.Domain.Diplomacy;
using AstroLords.Base.Buildings;
using AstroLords.Fractions;

namespace AstroLords.Player
{
    public class PlayerModel : Observable
    {
        public const string EmptyBasePlayerName = "EmptyBasePlayer";

        /// <summary>
        /// Taken from the static counter in the constructor. Reset does not rewind the counter, so
        /// ids keep increasing across resets.
        /// </summary>
        public readonly long Id;

        /// <summary>
        /// Resource observers are notified with the entity type and a base id, where -1 means
        /// player-level storage.
        /// </summary>
        private OneResourceObservable _resourceObservable = new OneResourceObservable();

        /// <summary>
        /// Every constructed player registers itself here under its Id.
        /// </summary>
        private static Dictionary<long, PlayerModel> _players = new Dictionary<long, PlayerModel>();

        private static int _maxPlayerId = 0;

        /// <summary>
        /// Keyed by base id. A model is cloned on first add and afterwards updated in place.
        /// </summary>
        private Dictionary<long, IReadonlyBaseModel> _bases;

        private BuffableInt _generalsCapacity;

        /// <summary>
        /// Buff-adjusted card capacity. The storage container reads it through the lambda set in
        /// the constructor.
        /// </summary>
        public BuffableInt _currCardsCapacity;

        private EntityContainer _playerStorableResources;

        private BuffsModel _buffs;

        private MissionsModel _missions;

        /// <summary>
        /// Returned by AlliedLordsArray only for players other than CurrPlayer.
        /// </summary>
        private List<LordInfo> _alliedLordsArrayForOtherPlayer = new List<LordInfo>();
        
        private List<LordInfo> _ownLordsArray = new List<LordInfo>();

        private bool _isAlien;

        /// <summary>
        /// Destroys every player, which gives their observers a final notification, then empties
        /// the registry and clears CurrPlayer. A non-empty name then creates a player that
        /// registers itself and becomes CurrPlayer.
        /// </summary>
        public static void Reset(string currPlayerName)
        {
            foreach (var player in _players.Values)
            {
                player.Destroy();
            }
            _players.Clear();
            CurrPlayer = null;
            BaseView2.Reset();
            if(!string.IsNullOrEmpty(currPlayerName))
                new PlayerModel(currPlayerName, false, true);    
        }

        public static void DestroyAll()
        {
            // A null name makes Reset create no new player.
            Reset(null);
        }

        public static PlayerModel CurrPlayer { get; private set; }

        public static string CurrPlayerName { get { return (CurrPlayer == null ? string.Empty : CurrPlayer.Name); } }

        /// <summary>
        /// A live view of the registry values. Enumerating it while players are added or reset
        /// throws, as with any Dictionary.
        /// </summary>
        public static IEnumerable<PlayerModel> Players { get { return _players.Values; } } 

        public static PlayerModel GetPlayer(long id)
        {
            if (_players.ContainsKey(id))
                return _players[id];
            return null;
        }

        /// <summary>
        /// Stored names are upper-cased, so the argument is upper-cased too. For example, "bob"
        /// finds "BOB". This is a linear scan.
        /// </summary>
        public static PlayerModel GetPlayer(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            foreach (PlayerModel player in _players.Values)
            {
                if (player.Name == name.ToUpper())
                    return player;
            }
            return null;
        }

        /// <summary>
        /// Players created here are never current. The alien flag comes from DiplomacyService
        /// classifying the name.
        /// </summary>
        public static PlayerModel GetPlayerAddIfNotExists(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            PlayerModel player = GetPlayer(name);
            if (player != null)
                return player;
            return AddPlayer(name, DiplomacyService.GetPlayerTypeFromName(name) == PlayerType.ALIEN, false);
        }

        private PlayerModel(string name, bool isAlien, bool isCurrent)
        {
            
            DestroyBuffables();
            
            _maxPlayerId++;
            Id = _maxPlayerId;

            // The player is registered before its fields are set up, so the instance is already in
            // the registry during construction.
            _players.Add(Id, this);
            Name = name.ToUpper();
            _bases = new Dictionary<long, IReadonlyBaseModel>();
            _playerStorableResources = new EntityContainer(true);
            // A lambda is passed instead of a number, so the container gets the buffed capacity at
            // the time it calls it.
            _playerStorableResources.Identifiables.SetCapatities(-1, -1, -1, () => CurrCardsCapacity);

            _buffs = new BuffsModel();
            _isAlien = isAlien;
            _generalsCapacity = new BuffableInt(UserConfig.Instance.InitialGeneralsCapacity, "USER/LORD_SLOTS_COUNT", Id, new PredicatesCollection());
            _currCardsCapacity = new BuffableInt(UserConfig.Instance.IdentifiablesCapacity, "USER/CAPACITY", Id, new PredicatesCollection());
            if (isCurrent)
            {
                CurrPlayer = this;
                // _bases is still empty at this point, so GetBaseIdByIndex(0) gives -1 here.
                BaseView2.SetShownPlayer(Name,  GetBaseIdByIndex(0));
            }
        }


        /// <summary>
        /// Observers get one last notification before they are cleared. Swapping these two calls
        /// would leave them unaware of the destruction.
        /// </summary>
        public void Destroy()
        {
            if(_missions != null)
                _missions.Destroy();
            DestroyBuffables();
            NotifyObservers();
            ClearObservers();
        }

        void DestroyBuffables()
        {
            if (_generalsCapacity != null)
                _generalsCapacity.Destroy();
            if (_currCardsCapacity != null)
                _currCardsCapacity.Destroy();
        }

        public static PlayerModel AddPlayer(string name, bool isAlien, bool isCurrent)
        {
            return new PlayerModel(name, isAlien, isCurrent);
        }

        /// <summary>
        /// On first add the model is cloned, so later changes to the caller's object do not leak
        /// in. baseModel must be a BaseModel2. An incoming empty location keeps the stored location
        /// instead of overwriting it.
        /// </summary>
        public void AddOrUpdateBase(IReadonlyBaseModel baseModel)
        {
            if (!_bases.ContainsKey(baseModel.Id))
            {
                _bases.Add(baseModel.Id, (IReadonlyBaseModel)(baseModel as BaseModel2).Clone());
            }
            else
            {
                BaseModel2 oldBaseModel = _bases[baseModel.Id] as BaseModel2;
                if(baseModel.Location.IsEmpty)
                    oldBaseModel.UpdateFrom(baseModel, oldBaseModel.Location);
                else
                    oldBaseModel.UpdateFrom(baseModel);

            }
            NotifyObservers();
        }

        /// <summary>
        /// The id must be present, or the dictionary indexer throws.
        /// </summary>
        public void RemoveBase(long id)
        {
            (_bases[id] as BaseModel2).Destroy();
            _bases.Remove(id);
            NotifyObservers();
        }

        public int  BasesCount { get { return _bases.Count; } }

        /// <summary>
        /// The name is upper-cased so GetPlayer(name) keeps matching. Observers are not notified.
        /// </summary>
        public void ChangeName(string newName)
        {
            Name = newName.ToUpper(); 
        }

        public string ClanName { get; private set; }

	    public void UpdateClan(string name)
		{
			ClanName = name;
			NotifyObservers();
	    }

        public FractionModel Fraction { get; private set; }

	    /// <summary>
	    /// There are three cases: the first assignment replaces and notifies, a null argument
	    /// clears and notifies, and otherwise the existing object is updated in place without
	    /// notifying here, so existing references stay valid.
	    /// </summary>
	    public void UpdateFraction(FractionModel fraction)
	    {
	        if (Fraction == null)
	        {
	            Fraction = fraction;
	            NotifyObservers();
	        }
	        else if (fraction == null)
	        {
	            Fraction = null;
	            NotifyObservers();
	        }
	        else
	            Fraction.UpdateFrom(fraction);
	    }
        public string Name { get; private set; }

        public IReadonlyBaseModel GetBaseModel(long id)
        {
            if (_bases.ContainsKey(id))
                return _bases[id];
            return null;
        }

		public bool ContainsBaseModel(long id)
		{
			return _bases.ContainsKey (id);
		}

        /// <summary>
        /// Unlike player lookup, this is an exact, case-sensitive comparison that returns the first
        /// match.
        /// </summary>
        public IReadonlyBaseModel GetBaseModel(string name)
        {
            foreach (IReadonlyBaseModel model in _bases.Values)
            {
                if (model.Name == name)
                    return model;
            }
            return null;
        }

        /// <summary>
        /// Returns a copy, so callers such as PlayerController can loop while bases are added or
        /// removed.
        /// </summary>
        public IEnumerable<IReadonlyBaseModel> Bases { get { return new List<IReadonlyBaseModel>(_bases.Values); } }

        /// <summary>
        /// Returns -1 when no base contains the building.
        /// </summary>
        public long GetBaseIdByBuildingId(long buildingId)
        {
            foreach (IReadonlyBaseModel model in _bases.Values)
            {
                if (model.ContainsBuilding(buildingId))
                    return model.Id;
            }
            return -1;
        }

        public IReadonlyBuildingModel GetBuilding(long buildingId)
        {
            foreach (var baseModel in _bases.Values)
            {
                var buildingModel = baseModel.GetBuildingById(buildingId);
                if (buildingModel != null)
                    return buildingModel;
            }
            return null;
        }

        /// <summary>
        /// Matches the base's own Index property, not its position in the dictionary. Returns -1 if
        /// none matches.
        /// </summary>
        public long GetBaseIdByIndex(int baseInd)
        {
            foreach (IReadonlyBaseModel model in _bases.Values)
            {
                if (model.Index == baseInd)
                    return model.Id;
            }
            return -1;
            
        }

        public long GetBaseIdByName(string baseName)
        {
            foreach (IReadonlyBaseModel model in _bases.Values)
            {
                if (model.Name == baseName)
                    return model.Id;
            }
            return -1;
        }

        public void AddCard(CardModel card)
        {
            _playerStorableResources.Identifiables.Add(card);
            NotifyObservers();
        }

        public void RemoveCard(long id)
        {
            _playerStorableResources.Identifiables.Remove(id);
            NotifyObservers();
        }


        public CardModel GetCard(long id)
        {
            return _playerStorableResources.Identifiables.GetCard(id);
        }

        public void ResetIdentifyables()
        {
            _playerStorableResources.Identifiables.Clear();
            NotifyObservers();
        }

        public IReadonlyCardsHolder Cards { get { return _playerStorableResources.Identifiables; } }

        /// <summary>
        /// Cards plus the Surprise quantity. For example, 10 cards and 3 surprises give 13.
        /// </summary>
        public int CurrInventoryItemsCount
        {
            get { return _playerStorableResources.Identifiables.Count + EntitiesCount(EntityType.Surprise); }
        }

        public int CurrCardsCapacity
        {
            get { return _currCardsCapacity.Value; }
        }

        /// <summary>
        /// Collects cards of the given type equipped on own lords (for artifacts, improves and
        /// officers only) plus those in every base's starbase holder. Cards still in the inventory
        /// are not included.
        /// </summary>
        public List<CardModel> GetUsedIdentifables(EntityType cardType)
        {
            var retVal = new List<CardModel>();

            foreach (LordInfo lord in _ownLordsArray)
            {
                switch (cardType)
                {
                    case EntityType.Artifact:
                    {
                        foreach (var c in lord.artefacts)
                            retVal.Add(c);
                        break;
                    }
                    case EntityType.Improve:
                        {
                            foreach (var c in lord.improves)
                                retVal.Add(c);
                            break;
                        }
                    case EntityType.Officer:
                        {
                            foreach (OfficerModel c in lord.officers)
                                retVal.Add(c);
                            break;
                        }
                    default:
                        break;
                }
            }

            foreach (IReadonlyBaseModel model in _bases.Values)
            {
                IReadonlyStarbaseModel starbase = model.Starbase;
                foreach (var o in starbase.CardsHolder.GetCardsByType(cardType))
                {
                    retVal.Add(o as CardModel);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Works on CurrPlayer. The card and the lord must both exist. The card goes onto the lord
        /// before it leaves the inventory.
        /// </summary>
        public static void SetCardOnGeneral(long cardId, long lordId, long serverTick)
        {
            CardModel card = CurrPlayer.GetCard(cardId);
            LordInfo lord = CurrPlayer.GetGeneralById(lordId);
            lord.AddCard(card, serverTick);
            CurrPlayer.RemoveCard(cardId);
        }

        /// <summary>
        /// A null card does nothing. If the lord is missing, the card is still put back in the
        /// inventory.
        /// </summary>
        public static void UnsetCardFromGeneral(CardModel card, long lordId, long serverTick)
        {
              LordInfo lord = CurrPlayer.GetGeneralById(lordId);
            if (card == null)
                return;
            if (lord != null)
                lord.RemoveCard(card, serverTick);
            CurrPlayer.AddCard(card);

        }

        public void AddCardsObserver(IObserver observer)
        {
            _playerStorableResources.Identifiables.AddObserver(observer);
        }

        public void RemoveCardsObserver(IObserver observer)
        {
            _playerStorableResources.Identifiables.RemoveObserver(observer);
        }

        /// <summary>
        /// Forwards to the card container's batch change. Call EndIdentifiablesBatchChange after
        /// each StartIdentifiablesBatchChange.
        /// </summary>
        public void StartIdentifiablesBatchChange()
        {
            _playerStorableResources.Identifiables.StartBatchChange();
        }

        public void EndIdentifiablesBatchChange()
        {
            _playerStorableResources.Identifiables.EndBatchChange();
        }

        public override string ToString()
        {
            string retVal = string.Format("[PlayerModel: Name={0}, BasesCount={1}]\n", Name, _bases.Count);
            retVal += "Bases:\n";
            foreach (IReadonlyBaseModel model in _bases.Values)
            {
                retVal += model.ToString() + "\n";
            }
            retVal += "Cards:\n";
            retVal += Cards.ToString();

            return retVal;
        }

        /// <summary>
        /// User-storable types are read from player storage and baseId is ignored. Other types come
        /// from the given base, and an unknown base gives 0.
        /// </summary>
        public int EntitiesCount(EntityType type, long baseId)
        {
            if (Entity.IsUserStorable(type))
                return _playerStorableResources.GetQuantityInEntityType(type);
            else
            {
                IReadonlyBaseModel reqBase = GetBaseModel(baseId);
                if (reqBase != null)
                    return reqBase.EntitiesCountOnBase(type);
                else
                    return 0;
            }
        }

        public IEnumerable<EntityType> PlayersCountableEntities()
        {
            return _playerStorableResources.Quantities.Keys;
        }

        /// <summary>
        /// Uses baseId -1, so it gives a real count only for user-storable types.
        /// </summary>
        public int EntitiesCount(EntityType type)
        {
            return EntitiesCount(type, -1);
        }

        /// <summary>
        /// An unregistered type is only logged, and the method continues. The player-storage path
        /// notifies resource observers with -1, then general observers, and returns the new total.
        /// The base path delegates to the base, which must exist.
        /// </summary>
        public int AddToEntitiesCount(EntityType type, int addition, long baseId)
        {
            if(!Entity.EntityTypeDictionary.ContainsKey((int)type))
                UnityEngine.Debug.LogError(type + " - not defined whether it is userstorable");
            if (Entity.IsUserStorable(type))
            {
                _playerStorableResources.Add(type, addition);
                _resourceObservable.NotifyObservers(type, -1);
                NotifyObservers();
                return _playerStorableResources.GetQuantityInEntityType(type);
            }
            else
            {
                
                return (GetBaseModel(baseId) as BaseModel2).AddToEntitiesCountOnBase(type, addition);
            }
        }

        /// <summary>
        /// Uses baseId -1. Use it only for user-storable types, because for other types the base
        /// lookup with -1 finds no base.
        /// </summary>
        public int AddToEntitiesCount(EntityType type, int addition)
        {
            return AddToEntitiesCount(type, addition, -1);
        }

        /// <summary>
        /// Sets an absolute count instead of adding, using the same routing and notification as
        /// AddToEntitiesCount.
        /// </summary>
        public int ChangeEntitiesCount(EntityType type, int count, long baseId)
        {
            if(!Entity.EntityTypeDictionary.ContainsKey((int)type))
                UnityEngine.Debug.LogError(type + " - not defined whether it is userstorable");
            if (Entity.IsUserStorable(type))
            {
                _playerStorableResources.SetQuantityInEntityType(type, count);
                _resourceObservable.NotifyObservers(type, -1);
                NotifyObservers();
                return _playerStorableResources.GetQuantityInEntityType(type);
            }
            else
            {
                var baseModel = GetBaseModel(baseId) as BaseModel2;
                if (baseModel == null) UnityEngine.Debug.Log("hi");
                return baseModel.ChangeEntitiesCountOnBase(type, count);
            }
        }

        public int ChangeEntitiesCount(EntityType type, int count)
        {
            return ChangeEntitiesCount(type, count, -1);
        }

        /// <summary>
        /// Same routing and notification as AddToEntitiesCount, but subtracts.
        /// </summary>
        public int SubtractFromEntitiesCount(EntityType type, int subtraction, long baseId)
        {
            if(!Entity.EntityTypeDictionary.ContainsKey((int)type))
                UnityEngine.Debug.LogError(type + " - not defined whether it is userstorable");
            if (Entity.IsUserStorable(type))
            {
                _playerStorableResources.Subtract(type, subtraction);
                _resourceObservable.NotifyObservers(type, -1);
                NotifyObservers();
                return _playerStorableResources.GetQuantityInEntityType(type);
            }
            else
            {
                return (GetBaseModel(baseId) as BaseModel2).SubtractEntitiesCountOnBase(type, subtraction);
            }
        }

        public int SubtractFromEntitiesCount(EntityType type, int subtraction)
        {
            return SubtractFromEntitiesCount(type, subtraction, -1);
        }

        /// <summary>
        /// The base must exist, because its result is used without a null check.
        /// </summary>
        public int EntitiesCountByCategoryOnBase(EntityCategory type, long  baseId)
        {
            return GetBaseModel(baseId).EntitiesCountByCategoryOnBase(type);
        }

        /// <summary>
        /// Resets countables on every base, then player storage. Observers are notified twice, once
        /// inside ClearPlayerStorableCountables and once here.
        /// </summary>
        public void ClearCountableResources()
        {
            foreach (BaseModel2 model in _bases.Values)
            {
                model.ResetCountables();
            }
            ClearPlayerStorableCountables();
            NotifyObservers();
        }

        /// <summary>
        /// Clears only quantities, not cards. Resource observers are not notified.
        /// </summary>
        public void ClearPlayerStorableCountables()
        {
            _playerStorableResources.Quantities.Clear();
            NotifyObservers();
        }

        public void AddResourceObserver(IObserver observer)
        {
            _resourceObservable.AddObserver(observer);
        }

        public void RemoveResourceObserver(IObserver observer)
        {
            _resourceObservable.RemoveObserver(observer);
        }

        /// <summary>
        /// Entry point for bases to report their own resource changes under their base id.
        /// </summary>
        public void OnResourceChangedOnBase(EntityType type, long baseId)
        {
            _resourceObservable.NotifyObservers(type, baseId);
        }

        public void StartResourceBatchChange()
        {
            _resourceObservable.StartBatchChange();
        }

        public void EndResourceBatchChange()
        {
            _resourceObservable.EndBatchChange();
        }

        /// <summary>
        /// For CurrPlayer, a new list is built on each read from the player's missions. It keeps
        /// support missions that sit on a target base whose destination is this player and collects
        /// their lords that belong to other players. Other players return the list given to
        /// SetAllyGenerals.
        /// </summary>
        public List<LordInfo> AlliedLordsArray 
        { 
            get
            {
                if (this == CurrPlayer)
                {
                    List<LordInfo> result = new List<LordInfo>();
                    if(CurrPlayer.Missions == null)
                        return result;
                    foreach (MissionInfo mis in CurrPlayer.Missions.getMissions)
                    {
                        SupportMissionInfo sm = mis as SupportMissionInfo;
                        if (sm != null && sm.isOnTargetBase && sm.destination.username == Name)
                        {
                            foreach (ExtendedLordInfo li in (mis as SupportMissionInfo).getLords)
                            {
                                if (li.playerName != CurrPlayer.Name)
                                    result.Add(li);
                            }
                        }
                    }
                    return result;
                }
                else
                    return _alliedLordsArrayForOtherPlayer;
            } 
        }

        /// <summary>
        /// Keeps the caller's list reference rather than a copy.
        /// </summary>
        public void SetAllyGenerals(List<LordInfo> allyLords)
        {
            _alliedLordsArrayForOtherPlayer = allyLords;
        }

        /// <summary>
        /// Fires the static OnCaptainsChanged delegate if anything is subscribed.
        /// </summary>
        public static void OnCaptainsDeserialized()
        {
            if (OnCaptainsChanged != null)
                OnCaptainsChanged();

        }

        public List<LordInfo> OwnLords { get { return _ownLordsArray; } }

        /// <summary>
        /// Searches own lords first. With includeAllied it then searches AlliedLordsArray, which
        /// for CurrPlayer rebuilds that list on each call.
        /// </summary>
        public LordInfo GetGeneralById(long id, bool includeAllied = false)
        {
            foreach(LordInfo lord in _ownLordsArray)
            {
                if (lord.Id == id)
                    return lord;
            }


            if (includeAllied && AlliedLordsArray != null)
            {
                foreach (LordInfo lord in AlliedLordsArray)
                {
                    if (lord.Id == id)
                        return lord;
                }
            }
            return null;
        }

        public LordInfo GetGeneralByInd(int ind)
        {
            if (ind < _ownLordsArray.Count && ind >= 0)
                return _ownLordsArray[ind];
            return null;
        }

        /// <summary>
        /// Re-sorts by ascending Id after each add, so indices from GetGeneralInd and
        /// GetGeneralByInd follow id order. For example, adding ids 5 then 2 gives [2, 5].
        /// Duplicate ids are not checked.
        /// </summary>
        public void AddGeneral(LordInfo general)
        {
            _ownLordsArray.Add(general);
            _ownLordsArray.Sort((x, y) =>
                    {
                        return x.Id.CompareTo(y.Id);
                    });

            NotifyObservers();
            OnCaptainsDeserialized();
        }

        /// <summary>
        /// Removes only the first match. An absent id does nothing. OnCaptainsChanged is not fired
        /// here.
        /// </summary>
        public void RemoveGeneral(long id)
        {
            for (int i = 0; i < _ownLordsArray.Count; i++)
            {
                if (_ownLordsArray[i].Id == id)
                {
                    _ownLordsArray.RemoveAt(i);
                    NotifyObservers();
                    return;
                }
            }
        }

        public IEnumerable<LordInfo> OwnLordsArray { get { return _ownLordsArray; } }

        public int GeneralsCount { get { return _ownLordsArray.Count; } }

        public int GeneralsCapacity { get { return _generalsCapacity.Value; } }
        
        public Observable GeneralsCapacityObservable { get { return _generalsCapacity; } }

        /// <summary>
        /// Static, so it is shared by all players.
        /// </summary>
        public static System.Action OnCaptainsChanged;

        public int GetGeneralInd(long id)
        {
            for (int i = 0; i < _ownLordsArray.Count; i++)
            {
                if (_ownLordsArray[i].Id == id)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// An asteroidId of -1 means any base. When showInBattle is false, only lords whose
        /// position type is BASE are kept.
        /// </summary>
        public List<LordInfo> GetCaptains(long asteroidId, bool showInBattle)
        {
            List<LordInfo> lordsInfo = new List<LordInfo>();

            foreach (LordInfo lordInfo in _ownLordsArray)
            {
                if (asteroidId != -1 &&
                    lordInfo.position.BaseId != asteroidId)
                    continue;
                if (!showInBattle &&
                    lordInfo.position.Type != BaseLordLocation.LordsPositionType.BASE)
                    continue;
                lordsInfo.Add(lordInfo);
            }
            return lordsInfo;
        }

        public BuffsModel Buffs
        {
            get { return _buffs; }
        }

        public MissionsModel Missions
        {
            get { return _missions; }
        }

        public void InitMissions(MissionsModel missions)
        {
            _missions = missions;
        }

        public bool IsAlien
        {
            get{ return _isAlien; }
        }

        public PlayerType PlayerType
        {
            get
            {
                return IsAlien ? PlayerType.ALIEN : PlayerType.USER;
            }
        }

        /// <summary>
        /// The sum of ScienceGeneration over all bases. With no bases it is 0.
        /// </summary>
        public int ResearchPoinsGeneration
        {
            get
            {
                int result = 0;
                foreach (IReadonlyBaseModel baseModel in _bases.Values)
                {
                    result += baseModel.ScienceGeneration;
                }

                return result;
            }
        }

        /// <summary>
        /// True if any union in DiplomacyService has a userName equal to this player's upper-cased
        /// Name.
        /// </summary>
        public bool IsAlly
        {
            get
            {
                foreach (UnionInfo union in DiplomacyService.instance.unions)
                {
                    if (union.userName == Name)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// An exact name match that returns the first lord found, or null.
        /// </summary>
        public LordInfo GetGeneralByName(string captainName)
        {
            foreach (LordInfo lordInfo in _ownLordsArray)
            {
                if (lordInfo.name == captainName)
                    return lordInfo;
            }
            return null;
        }
    }
}
