/*
 * Holds cards as a list in the order they were added, plus per-kind capacities and an optional
 * total capacity supplied as a callback. Every mutating call notifies observers, except Add of
 * null, Remove of a missing id and Clear of an empty list. Typed queries filter either by runtime
 * class (GetArtifacts and the other typed getters) or by EnhancementCardType (the counts and
 * GetCardsByType). UpdateFrom copies another holder's contents into this instance inside a batch
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AstroLords.Observers;

namespace AstroLords.Cards
{
    /// <summary>
    /// The cards of one owner (the player's storage, a lord, a starbase) in the order they came,
    /// with the capacity for each kind. A capacity below zero means no limit. Observers are told of
    /// every change.
    /// </summary>
    public class CardsHolder : Observable, IReadonlyCardsHolder
    {
        private readonly List<CardModel> _cards = new List<CardModel>();
        /// <summary>
        /// Capacities start at -1, meaning no limit, until SetCapatities is called.
        /// </summary>
        private int _artifactsCapacity = -1;
        private int _improvesCapacity = -1;
        private int _officersCapacity = -1;
        /// <summary>
        /// A callback rather than a number, so TotalCapacity is computed on each read.
        /// </summary>
        private Func<int> _totalCapacity;

        public int Count
        {
            get { return _cards.Count; }
        }

        /// <summary>
        /// Throws for an index out of range; GetCardByInd returns null instead.
        /// </summary>
        public CardModel this[int ind]
        {
            get { return _cards[ind]; }
        }

        /// <summary>
        /// Null cards are ignored and no notification is sent.
        /// </summary>
        public void Add(CardModel card)
        {
            if (card == null)
            {
                return;
            }
            _cards.Add(card);
            NotifyObservers();
        }

        /// <summary>Removes the card with the id; false when there is none.</summary>
        public bool Remove(long id)
        {
            // Removes only the first card with this id.
            int ind = _cards.FindIndex(card => card.id == id);
            if (ind < 0)
            {
                return false;
            }
            _cards.RemoveAt(ind);
            NotifyObservers();
            return true;
        }

        public void Clear()
        {
            // Clearing an empty holder sends no notification.
            if (_cards.Count == 0)
            {
                return;
            }
            _cards.Clear();
            NotifyObservers();
        }

        /// <summary>Capacities per kind (below zero: no limit) and, optionally, of all cards together.</summary>
        public void SetCapatities(int artifacts, int improves, int officers, Func<int> total = null)
        {
            _artifactsCapacity = artifacts;
            _improvesCapacity = improves;
            _officersCapacity = officers;
            _totalCapacity = total;
            NotifyObservers();
        }

        /// <summary>Takes the cards and capacities of the other holder, keeping this instance and its observers.</summary>
        public void UpdateFrom(IReadonlyCardsHolder other)
        {
            StartBatchChange();
            _cards.Clear();
            if (other != null)
            {
                // Adds the other holder's card objects themselves, not clones. Capacities are
                // copied only when the other holder is a CardsHolder; otherwise this holder keeps
                // its own. With a null source the holder ends up empty and keeps its capacities.
                _cards.AddRange(other);
                var holder = other as CardsHolder;
                if (holder != null)
                {
                    _artifactsCapacity = holder._artifactsCapacity;
                    _improvesCapacity = holder._improvesCapacity;
                    _officersCapacity = holder._officersCapacity;
                    _totalCapacity = holder._totalCapacity;
                }
            }
            NotifyObservers();
            EndBatchChange();
        }

        public IEnumerator<CardModel> GetEnumerator()
        {
            return _cards.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Filters by runtime class, so subclasses of T are included. The result is a fresh list,
        /// so later changes to the holder do not affect it.
        /// </summary>
        private IEnumerable<T> GetCards<T>() where T : CardModel
        {
            var result = new List<T>();
            foreach (CardModel card in _cards)
            {
                var typed = card as T;
                if (typed != null)
                {
                    result.Add(typed);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new list of the cards whose EnhancementCardType matches.
        /// </summary>
        public IEnumerable GetCardsByType(EntityType type)
        {
            return _cards.FindAll(card => card.EnhancementCardType == type);
        }

        public int GetCardsCountByType(EntityType type)
        {
            int count = 0;
            foreach (CardModel card in _cards)
            {
                if (card.EnhancementCardType == type)
                {
                    ++count;
                }
            }
            return count;
        }

        public IEnumerable<ArtefactModel> GetArtifacts()
        {
            return GetCards<ArtefactModel>();
        }

        public IEnumerable<ImproveModel> GetImproves()
        {
            return GetCards<ImproveModel>();
        }

        public IEnumerable<OfficerModel> GetOfficers()
        {
            return GetCards<OfficerModel>();
        }

        public IEnumerable<ContractModel> GetContracts()
        {
            return GetCards<ContractModel>();
        }

        public IEnumerable<BossCardModel> GetBosses()
        {
            return GetCards<BossCardModel>();
        }

        public IEnumerable<QuestCardModel> GetQuestCards()
        {
            return GetCards<QuestCardModel>();
        }

        public int ArtifactsCount
        {
            get { return GetCardsCountByType(EntityType.Artifact); }
        }

        public int ImprovesCount
        {
            get { return GetCardsCountByType(EntityType.Improve); }
        }

        public int OfficersCount
        {
            get { return GetCardsCountByType(EntityType.Officer); }
        }

        public int ContractsCount
        {
            get { return GetCardsCountByType(EntityType.Contract); }
        }

        public int BossesCount
        {
            get { return GetCardsCountByType(EntityType.Boss); }
        }

        public int QuestCardsCount
        {
            get { return GetCardsCountByType(EntityType.QuestCard); }
        }

        public int ArtifactsCapacity
        {
            get { return _artifactsCapacity; }
        }

        public int ImprovesCapacity
        {
            get { return _improvesCapacity; }
        }

        public int OfficersCapacity
        {
            get { return _officersCapacity; }
        }

        /// <summary>The capacity for the kind of card; below zero when it has no limit of its own.</summary>
        public int GetCapacity(EntityType type)
        {
            // Only artifacts, improves and officers have their own limit; any other type returns
            // -1.
            switch (type)
            {
                case EntityType.Artifact:
                    return _artifactsCapacity;
                case EntityType.Improve:
                    return _improvesCapacity;
                case EntityType.Officer:
                    return _officersCapacity;
                default:
                    return -1;
            }
        }

        /// <summary>The capacity for all cards together; below zero when there is no such limit.</summary>
        public int TotalCapacity
        {
            // -1 when no total callback was set; otherwise the callback runs on each read.
            get { return _totalCapacity != null ? _totalCapacity() : -1; }
        }

        public CardModel GetCardByInd(int ind)
        {
            return ind >= 0 && ind < _cards.Count ? _cards[ind] : null;
        }

        /// <summary>
        /// Returns the first card with the id, or null.
        /// </summary>
        public CardModel GetCard(long id)
        {
            return _cards.Find(card => card.id == id);
        }

        public bool Contains(long cardId)
        {
            return GetCard(cardId) != null;
        }

        public List<CardModel> GetCardsByName(string name)
        {
            // Exact string equality on name; returns an empty list when no card matches.
            return _cards.FindAll(card => card.name == name);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (CardModel card in _cards)
            {
                sb.AppendLine(card.ToString());
            }
            return sb.ToString();
        }
    }
}
