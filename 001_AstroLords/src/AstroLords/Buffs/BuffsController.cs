/*
 * Keeps each player's BuffsModel: the buffs the server sends (BuffsDeserializer) and the buffs the
 * client grants itself from what it knows, each kept with its source so that it can be replaced
 * when the source changes: the lords' skills and cards, the starbases' cards, the buildings, the
 * activated sciences and the premium services. A server list replaces the server buffs and keeps
 * the client's. Changes made between StartBuffsBatchChange and EndBuffsBatchChange are announced
 * once, at the end of the outermost batch: the player's buffable values are told and
 * OnBuffsUpdated is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;

namespace AstroLords.Buffs
{
    /// <summary>
    /// All state is static and kept per player id in _players. Each public mutator wraps its work
    /// in a batch, so its changes are announced once. For example, UpdateBuffs raises BatchDepth to
    /// 1, and the nested AddAllScienceBuffs raises it to 2. That inner End lowers it to 1 without
    /// announcing. Only UpdateBuffs's own End reaches 0 with Changed set, tells the buffables and
    /// raises OnBuffsUpdated.
    /// </summary>
    public static class BuffsController
    {
        /// <summary>
        /// Tags each client-granted buff with what granted it, so RemoveLocal can take away exactly
        /// one kind of buff before it is granted again.
        /// </summary>
        private enum Source
        {
            Skill,
            LordCard,
            StarbaseCard,
            Building,
            Science,
            PremiumService
        }

        /// <summary>
        /// A client-granted buff with the keys RemoveLocal matches on. Which keys are set depends
        /// on Source: skills set OwnerId and ItemName, cards set OwnerId and ItemId, buildings set
        /// OwnerId, sciences set ItemName, and premium services set ItemId and ItemName. An unset
        /// key stays 0 or null.
        /// </summary>
        private class LocalBuff
        {
            public Source Source;
            // The lord, base or building the buff comes from.
            public long OwnerId;
            // The card or service id, or the skill or science name.
            public long ItemId;
            /// <summary>
            /// Skill and science buffs are found again by this name when they are replaced.
            /// </summary>
            public string ItemName;
            /// <summary>
            /// The instance handed to the model's AddBuff, and the one RemoveLocal later passes to
            /// RemoveBuff.
            /// </summary>
            public Buff Buff;
        }

        /// <summary>
        /// Per-player state, made by GetState on first use and kept even while the player has no
        /// model.
        /// </summary>
        private class PlayerBuffs
        {
            /// <summary>
            /// The last list given to OnBuffsReceived, or an empty list in place of null. It is not
            /// readonly because each receive replaces it.
            /// </summary>
            public ArrayList ServerBuffs = new ArrayList();
            /// <summary>
            /// Kept here as well as in the model, so that they can be added to the model again
            /// after a server list and found again for removal.
            /// </summary>
            public readonly List<LocalBuff> LocalBuffs = new List<LocalBuff>();
            /// <summary>
            /// The values told by Announce. RegisterBuffable fills it from each buffable's
            /// constructor, and Destroy takes a buffable out.
            /// </summary>
            public readonly List<IBuffable> Buffables = new List<IBuffable>();
            /// <summary>
            /// The number of open Starts; changes are announced only when it is 0.
            /// </summary>
            public int BatchDepth;
            /// <summary>
            /// Set by each local change and by OnBuffsReceived, and cleared by Announce. It lets
            /// the outermost End skip announcing a batch in which nothing changed.
            /// </summary>
            public bool Changed;
        }

        private static readonly Dictionary<long, PlayerBuffs> _players = new Dictionary<long, PlayerBuffs>();

        /// <summary>
        /// Raised after the changed player's buffables have been told. It carries no player id, so
        /// a listener can't tell which player changed.
        /// </summary>
        public static event Action OnBuffsUpdated;

        #region Batches

        /// <summary>
        /// Each Start must be matched by one End. When the player has a model, the model's own
        /// batch is opened too, so the two depths move together.
        /// </summary>
        public static void StartBuffsBatchChange(long playerId)
        {
            PlayerBuffs state = GetState(playerId);
            state.BatchDepth++;
            IBuffsModelControllable model = GetModel(playerId);
            if (model != null)
            {
                model.StartBatchChange();
            }
        }

        public static void EndBuffsBatchChange(long playerId)
        {
            PlayerBuffs state = GetState(playerId);
            // An End without an open Start is ignored and does not touch the model.
            if (state.BatchDepth == 0)
            {
                return;
            }
            state.BatchDepth--;
            IBuffsModelControllable model = GetModel(playerId);
            if (model != null)
            {
                model.EndBatchChange();
            }
            // Only the outermost End announces, and only when something changed inside the batch.
            if (state.BatchDepth == 0 && state.Changed)
            {
                Announce(playerId, state);
            }
        }

        #endregion

        #region Server buffs

        /// <summary>
        /// The player's server buffs are now these (each a buff's data); the client's own buffs
        /// stay.
        /// </summary>
        public static void OnBuffsReceived(long playerId, ArrayList buffsData)
        {
            PlayerBuffs state = GetState(playerId);
            // The list is stored in state before the model check, so it is kept even for a player
            // with no model yet.
            state.ServerBuffs = buffsData ?? new ArrayList();
            IBuffsModelControllable model = GetModel(playerId);
            // Without a model, nothing is applied and nothing is announced.
            if (model == null)
            {
                return;
            }
            StartBuffsBatchChange(playerId);
            model.Update(state.ServerBuffs);
            // After Update, each local buff is passed to the model again, so the client's own
            // buffs sit beside the received list.
            foreach (LocalBuff local in state.LocalBuffs)
            {
                model.AddBuff(local.Buff);
            }
            // Marked as changed whatever the lists hold, so the outermost End always announces a
            // receive.
            state.Changed = true;
            EndBuffsBatchChange(playerId);
        }

        /// <summary>
        /// Grants again every buff the client knows of: buildings, lords, starbases and, for the
        /// current player, sciences and premium services.
        /// </summary>
        public static void UpdateBuffs(long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null)
            {
                // An unknown player is left untouched and no batch is opened.
                return;
            }
            StartBuffsBatchChange(playerId);
            // Building and starbase-card buffs are dropped for every base before being granted
            // again. A building or card that is gone therefore leaves no buff behind.
            RemoveLocal(playerId, local => local.Source == Source.Building || local.Source == Source.StarbaseCard);
            foreach (IReadonlyBaseModel baseModel in player.Bases)
            {
                foreach (IReadonlyBuildingModel building in baseModel.Buildings)
                {
                    AddBuildingBuffs(playerId, building);
                }
                if (baseModel.Starbase != null)
                {
                    foreach (CardModel card in baseModel.Starbase.CardsHolder)
                    {
                        AddStarbaseCardBuffs(playerId, card, baseModel.Starbase);
                    }
                }
            }
            // Lord skill and card buffs are dropped in the same way, then granted again for each
            // of the player's own lords.
            RemoveLocal(playerId, local => local.Source == Source.Skill || local.Source == Source.LordCard);
            foreach (LordInfo lord in player.OwnLords)
            {
                AddLordBuffs(playerId, lord, true, true);
            }
            // Sciences and premium services come from client-wide objects, so they are granted
            // only to the current player. Other players' buffs of those kinds are neither removed
            // nor added here.
            if (player == PlayerModel.CurrPlayer)
            {
                AddAllScienceBuffs(playerId);
                AddAllPremiumServicesBuffs(playerId);
            }
            EndBuffsBatchChange(playerId);
        }

        #endregion

        #region Lords

        /// <summary>
        /// Grants again the skill and card buffs of the lord, or takes them away when the player
        /// no longer has it. A hungry lord's skills give nothing.
        /// </summary>
        public static void UpdateCaptainsBuffs(long lordId, long playerId)
        {
            StartBuffsBatchChange(playerId);
            // Both the skill buffs and the card buffs of this lord are dropped first, so a lord
            // the player no longer has ends with none.
            RemoveLocal(playerId, local => (local.Source == Source.Skill || local.Source == Source.LordCard) && local.OwnerId == lordId);
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            LordInfo lord = player != null ? player.GetGeneralById(lordId, false) : null;
            if (lord != null)
            {
                // A hungry lord is granted its card buffs but no skill buffs.
                AddLordBuffs(playerId, lord, !lord.IsHungry, true);
            }
            EndBuffsBatchChange(playerId);
        }

        public static void AddGeneralSkillsBuffs(long playerId, LordInfo lord)
        {
            StartBuffsBatchChange(playerId);
            // Only this lord's skill buffs are replaced; its card buffs stay as they are.
            RemoveLocal(playerId, local => local.Source == Source.Skill && local.OwnerId == lord.Id);
            AddLordBuffs(playerId, lord, true, false);
            EndBuffsBatchChange(playerId);
        }

        /// <summary>
        /// The buffs of the skill at its level replace those of its former level.
        /// </summary>
        public static void AddSkillBuffs(SkillInfo skill, long playerId, LordInfo lord)
        {
            StartBuffsBatchChange(playerId);
            // Only this lord's buffs for this skill name are removed; other skills and other lords
            // keep theirs.
            RemoveLocal(playerId, local => local.Source == Source.Skill && local.OwnerId == lord.Id && local.ItemName == skill.Name);
            // Calls the private overload, which grants nothing for a level of 0 or below.
            AddSkillBuffs(playerId, lord, skill);
            EndBuffsBatchChange(playerId);
        }

        /// <summary>
        /// Takes away the skill buffs of all the player's lords.
        /// </summary>
        public static void RemoveAllSkillBuffs(long playerId)
        {
            StartBuffsBatchChange(playerId);
            RemoveLocal(playerId, local => local.Source == Source.Skill);
            EndBuffsBatchChange(playerId);
        }

        public static void AddCardBuffsOnGeneral(CardModel card, LordInfo lord, long playerId)
        {
            StartBuffsBatchChange(playerId);
            // Matched by card id alone, whichever lord held the card. Moving a card to another
            // lord therefore drops the old lord's copy before the new one is granted.
            RemoveLocal(playerId, local => local.Source == Source.LordCard && local.ItemId == card.id);
            AddLordCardBuffs(playerId, lord, card);
            EndBuffsBatchChange(playerId);
        }

        public static void RemoveCardBuffsFromGeneral(long playerId, long cardId)
        {
            StartBuffsBatchChange(playerId);
            // Matched by card id alone, so the card's buffs go whichever lord they were granted
            // for.
            RemoveLocal(playerId, local => local.Source == Source.LordCard && local.ItemId == cardId);
            EndBuffsBatchChange(playerId);
        }

        private static void AddLordBuffs(long playerId, LordInfo lord, bool skills, bool cards)
        {
            // A lord with IsUnknown set grants neither skills nor cards.
            if (lord.IsUnknown)
            {
                return;
            }
            if (skills)
            {
                // Skills are read from the weapon, leadership and pilot trees in that order, and
                // each skill adds one buff per config.
                foreach (TreeSkillInfo tree in new[] { lord.weaponSkills, lord.leadershipSkills, lord.pilotSkills })
                {
                    foreach (SkillInfo skill in tree.skills)
                    {
                        AddSkillBuffs(playerId, lord, skill);
                    }
                }
            }
            if (cards)
            {
                foreach (CardModel card in lord.CardsHolder)
                {
                    AddLordCardBuffs(playerId, lord, card);
                }
            }
        }

        private static void AddSkillBuffs(long playerId, LordInfo lord, SkillInfo skill)
        {
            // A skill at level 0 or below, or one without configs, grants nothing.
            if (skill.Level <= 0 || skill.BuffsConfig == null)
            {
                return;
            }
            foreach (BuffConfig config in skill.BuffsConfig)
            {
                // Each config becomes its own LocalBuff, announced through AddLocal. The macros
                // give the buff this lord's values for its ${...} parts.
                AddLocal(playerId, new LocalBuff
                {
                    Source = Source.Skill,
                    OwnerId = lord.Id,
                    ItemName = skill.Name,
                    Buff = new Buff(config, LordMacros(lord), new LordDescriptor(EntityType.Lord, lord, skill))
                });
            }
        }

        private static void AddLordCardBuffs(long playerId, LordInfo lord, CardModel card)
        {
            // A card without a config grants nothing.
            if (card.config == null)
            {
                return;
            }
            foreach (BuffConfig config in card.config.BuffsConfig)
            {
                AddLocal(playerId, new LocalBuff
                {
                    Source = Source.LordCard,
                    OwnerId = lord.Id,
                    ItemId = card.id,
                    Buff = new Buff(config, LordMacros(lord), new CardDescriptor(card.EnhancementCardType, card.name, lord.name, card.id))
                });
            }
        }

        /// <summary>
        /// Values for the ${...} parts of a lord's buffs. LORD_ID and LORD_TYPE are always set,
        /// BASE_ID only when the lord has a position, and SHIP_TYPE only when it has a ship.
        /// </summary>
        private static Dictionary<BuffConfig.MacrosPredicate, long> LordMacros(LordInfo lord)
        {
            var macros = new Dictionary<BuffConfig.MacrosPredicate, long>();
            if (lord.position != null)
            {
                macros.Add(BuffConfig.MacrosPredicate.BASE_ID, lord.position.BaseId);
            }
            macros.Add(BuffConfig.MacrosPredicate.LORD_ID, lord.Id);
            macros.Add(BuffConfig.MacrosPredicate.LORD_TYPE, (long)lord.type);
            if (lord.ship != null)
            {
                macros.Add(BuffConfig.MacrosPredicate.SHIP_TYPE, (long)lord.ship.shipType);
            }
            return macros;
        }

        #endregion

        #region Starbases

        public static void AddCardBuffsOnStarbase(CardModel card, IReadonlyStarbaseModel starbase, long playerId)
        {
            StartBuffsBatchChange(playerId);
            // Matched by card id alone, as for lord cards, so a card moved between starbases
            // leaves no old copy.
            RemoveLocal(playerId, local => local.Source == Source.StarbaseCard && local.ItemId == card.id);
            AddStarbaseCardBuffs(playerId, card, starbase);
            EndBuffsBatchChange(playerId);
        }

        public static void RemoveCardBuffsFromStarbase(long playerId, long cardId)
        {
            StartBuffsBatchChange(playerId);
            RemoveLocal(playerId, local => local.Source == Source.StarbaseCard && local.ItemId == cardId);
            EndBuffsBatchChange(playerId);
        }

        private static void AddStarbaseCardBuffs(long playerId, CardModel card, IReadonlyStarbaseModel starbase)
        {
            if (card.config == null)
            {
                return;
            }
            // A starbase stands as the lord of its base: its lord id is the base id.
            var macros = new Dictionary<BuffConfig.MacrosPredicate, long>
            {
                { BuffConfig.MacrosPredicate.BASE_ID, starbase.BaseId },
                { BuffConfig.MacrosPredicate.LORD_ID, starbase.BaseId },
                { BuffConfig.MacrosPredicate.LORD_TYPE, (long)starbase.BuildingType },
                { BuffConfig.MacrosPredicate.SHIP_TYPE, (long)ShipType.STARBASE }
            };
            // All buffs of the card share one macros dictionary. The owner name shown for them is
            // the name of the starbase's building type.
            foreach (BuffConfig config in card.config.BuffsConfig)
            {
                AddLocal(playerId, new LocalBuff
                {
                    Source = Source.StarbaseCard,
                    OwnerId = starbase.BaseId,
                    ItemId = card.id,
                    Buff = new Buff(config, macros,
                        new CardDescriptor(card.EnhancementCardType, card.name, Entity.EntityTypeToName(starbase.BuildingType), card.id))
                });
            }
        }

        #endregion

        #region Buildings

        /// <summary>
        /// Grants again the buffs of the building's level, or takes them away when it is gone,
        /// not built yet, or paused.
        /// </summary>
        public static void OnBuildingChanged(long playerId, long buildingId)
        {
            StartBuffsBatchChange(playerId);
            // The building's buffs are dropped before the lookup, so a building no longer found in
            // any base ends with none.
            RemoveLocal(playerId, local => local.Source == Source.Building && local.OwnerId == buildingId);
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player != null)
            {
                foreach (IReadonlyBaseModel baseModel in player.Bases)
                {
                    IReadonlyBuildingModel building = baseModel.GetBuildingById(buildingId);
                    if (building != null)
                    {
                        AddBuildingBuffs(playerId, building);
                        // The building is looked up base by base, and the first base that holds it
                        // is used.
                        break;
                    }
                }
            }
            EndBuffsBatchChange(playerId);
        }

        private static void AddBuildingBuffs(long playerId, IReadonlyBuildingModel building)
        {
            // The Paused flag counts only for buildings that can be switched on and off.
            IReadonlySwitchableBuildingModel switchable = building as IReadonlySwitchableBuildingModel;
            // No buffs are granted for a level of 0 or below, a salvaged building, one under
            // construction, one without a current level config, or a paused switchable building.
            if (building.Level <= 0 || building.IsSalvaged || building.CurrentProcessType == ProcessType.CONSTRUCTION
                || building.CurrLevelConfig == null || (switchable != null && switchable.Paused))
            {
                return;
            }
            // The loop runs over a copy of the level's configs, and each buff gets a freshly built
            // macros dictionary.
            foreach (BuffConfig config in building.CurrLevelConfig.GetBuffConfigsCopy())
            {
                AddLocal(playerId, new LocalBuff
                {
                    Source = Source.Building,
                    OwnerId = building.Id,
                    Buff = new Buff(config, BuildingMacros(building), new BuildingDescriptor(building.BuildingType, building.Level, building.Id))
                });
            }
        }

        /// <summary>
        /// BASE_ID, BUILDING_ID and BUILDING_TYPE of the building, for the ${...} parts of its
        /// buffs.
        /// </summary>
        private static Dictionary<BuffConfig.MacrosPredicate, long> BuildingMacros(IReadonlyBuildingModel building)
        {
            return new Dictionary<BuffConfig.MacrosPredicate, long>
            {
                { BuffConfig.MacrosPredicate.BASE_ID, building.BaseId },
                { BuffConfig.MacrosPredicate.BUILDING_ID, building.Id },
                { BuffConfig.MacrosPredicate.BUILDING_TYPE, (long)building.BuildingType }
            };
        }

        #endregion

        #region Sciences

        /// <summary>
        /// The buffs of the science's level replace those of its former level; a science not
        /// activated yet gives none.
        /// </summary>
        public static void AddScienceBuff(long playerId, ScienceInfo science)
        {
            StartBuffsBatchChange(playerId);
            // Matched by science name, so the buffs of the former level go before those of the
            // current level are granted.
            RemoveLocal(playerId, local => local.Source == Source.Science && local.ItemName == science.name);
            AddScienceBuffs(playerId, science);
            EndBuffsBatchChange(playerId);
        }

        public static void AddAllScienceBuffs(long playerId)
        {
            StartBuffsBatchChange(playerId);
            RemoveLocal(playerId, local => local.Source == Source.Science);
            // Without the service or its storage, science buffs are only removed.
            if (AppFacade.IsExistService<ScienceService>() && ScienceService.instance.Storage != null)
            {
                foreach (ScienceInfo science in ScienceService.instance.Storage.allSciences)
                {
                    AddScienceBuffs(playerId, science);
                }
            }
            EndBuffsBatchChange(playerId);
        }

        private static void AddScienceBuffs(long playerId, ScienceInfo science)
        {
            // Uses the level config shown as current. A level of 0 or below, an inactive science
            // or a missing config grants nothing.
            ScienceLevelConfigInfo levelConfig = science.showedCurrentLevelConfig;
            if (science.level <= 0 || !science.isActivated || levelConfig == null)
            {
                return;
            }
            foreach (BuffConfig config in levelConfig.BuffsConfig)
            {
                // Science buffs are built with no macro values, and their source carries the
                // science's localized title.
                AddLocal(playerId, new LocalBuff
                {
                    Source = Source.Science,
                    ItemName = science.name,
                    Buff = new Buff(config, null, new BuffableDescriptor(EntityType.Science, science.getLocalizedTitle))
                });
            }
        }

        #endregion

        #region Premium services

        /// <summary>
        /// Grants the buffs of the player's working premium services; a service bound to a base or
        /// a lord fills that macro.
        /// </summary>
        public static void AddAllPremiumServicesBuffs(long playerId)
        {
            StartBuffsBatchChange(playerId);
            // Every premium buff is dropped and rebuilt, whichever service changed.
            RemoveLocal(playerId, local => local.Source == Source.PremiumService);
            // With no premium services known, the buffs are only removed.
            if (BaseModel.PremiumServices != null)
            {
                foreach (PremiumService service in BaseModel.PremiumServices.Services.Values)
                {
                    PremiumServicesConfig.PremiumServiceConfig config = service.Config;
                    // Services that are inactive or have no config grant nothing.
                    if (!service.Active || config == null)
                    {
                        continue;
                    }
                    // One macros dictionary per service, shared by all of its buffs. The base and
                    // lord casts are each checked on their own, and either one may fill its key.
                    var macros = new Dictionary<BuffConfig.MacrosPredicate, long>();
                    BaseRelatedPremiumService baseService = service as BaseRelatedPremiumService;
                    if (baseService != null)
                    {
                        macros.Add(BuffConfig.MacrosPredicate.BASE_ID, baseService.BaseId);
                    }
                    LordRelatedPremiumService lordService = service as LordRelatedPremiumService;
                    if (lordService != null)
                    {
                        macros.Add(BuffConfig.MacrosPredicate.LORD_ID, lordService.LordId);
                    }
                    foreach (BuffConfig buffConfig in config.Buffs)
                    {
                        AddLocal(playerId, new LocalBuff
                        {
                            Source = Source.PremiumService,
                            ItemId = service.Id,
                            ItemName = service.Name,
                            Buff = new Buff(buffConfig, macros, new BuffableDescriptor(EntityType.PremiumService, config.GetLocalizedTitle()))
                        });
                    }
                }
            }
            EndBuffsBatchChange(playerId);
        }

        #endregion

        #region Buffables

        internal static void RegisterBuffable(long playerId, IBuffable buffable)
        {
            // Called from the constructors of buffable values. A buffable stays in the list until
            // it is unregistered, so each one must call Destroy.
            GetState(playerId).Buffables.Add(buffable);
        }

        internal static void UnregisterBuffable(long playerId, IBuffable buffable)
        {
            // Removes one occurrence, as List.Remove does.
            GetState(playerId).Buffables.Remove(buffable);
        }

        #endregion

        /// <summary>
        /// Creates and keeps a player's state on first use, so buffables and batches work before
        /// any model or server list exists.
        /// </summary>
        private static PlayerBuffs GetState(long playerId)
        {
            PlayerBuffs state;
            if (!_players.TryGetValue(playerId, out state))
            {
                state = new PlayerBuffs();
                _players.Add(playerId, state);
            }
            return state;
        }

        private static IBuffsModelControllable GetModel(long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            // Null for an unknown player. Callers then change only the local state.
            return player != null ? player.Buffs : null;
        }

        private static void AddLocal(long playerId, LocalBuff local)
        {
            PlayerBuffs state = GetState(playerId);
            // The buff is kept locally even without a model, and OnBuffsReceived later adds it to
            // the model.
            state.LocalBuffs.Add(local);
            IBuffsModelControllable model = GetModel(playerId);
            if (model != null)
            {
                model.AddBuff(local.Buff);
            }
            // Outside a batch, this announces at once.
            Changed(playerId, state);
        }

        private static void RemoveLocal(long playerId, Predicate<LocalBuff> match)
        {
            PlayerBuffs state = GetState(playerId);
            IBuffsModelControllable model = GetModel(playerId);
            // Walks backward so that RemoveAt does not shift entries still to be checked.
            for (int i = state.LocalBuffs.Count - 1; i >= 0; i--)
            {
                if (!match(state.LocalBuffs[i]))
                {
                    continue;
                }
                if (model != null)
                {
                    model.RemoveBuff(state.LocalBuffs[i].Buff);
                }
                state.LocalBuffs.RemoveAt(i);
                // Each removal marks a change. Outside a batch, each removal announces separately.
                Changed(playerId, state);
            }
        }

        private static void Changed(long playerId, PlayerBuffs state)
        {
            state.Changed = true;
            // With an open batch only the flag is set, and the outermost End announces.
            if (state.BatchDepth == 0)
            {
                Announce(playerId, state);
            }
        }

        private static void Announce(long playerId, PlayerBuffs state)
        {
            // Cleared before the calls, so a change made during them is marked again and not lost.
            state.Changed = false;
            // Iterates a copy, so a buffable that registers or destroys itself inside
            // OnBuffsChanged does not break the loop.
            foreach (IBuffable buffable in state.Buffables.ToArray())
            {
                buffable.OnBuffsChanged();
            }
            // The event is null when nothing is subscribed.
            if (OnBuffsUpdated != null)
            {
                OnBuffsUpdated();
            }
        }
    }
}
