/*
 * Holds one lord's state, filled from a server command by ApplyCommandData or copied from another
 * instance by UpdateFrom, and notifies registered observers after most changes. Cards live in a
 * CardsHolder, and skills in three cloned-on-read skill trees. The ship model reports its own
 * changes back through IObserver, and they are forwarded to this lord's observers. Microchip
 * progress, the hunger flag and BuffsController calls are kept in step, so skill buffs are removed
 * once when the lord becomes hungry and re-added once when consumption is reset. Training,
 * position and the best piloting skill together decide ship type, upkeep, equipping and fight
 * eligibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Domain.Missions;
using AstroLords.Generals;
using AstroLords.Hangar.Training;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Domain
{
	[Serializable]
	public class LordInfo : DomainObject, IBindable, IObserver, IObservable
	{
		private CardsHolder _cards;
		private long _Id;
		private int _exp;
		private EntityType _type;
		private int _level;
		private string _name;
		private int _freeSkillPoints;
		private BaseLordLocation _position;
		private ShipModel _ship;
		private TreeSkillInfo _leadershipSkills;
		private TreeSkillInfo _pilotSkills;
		private TreeSkillInfo _weaponSkills;
		/// <summary>
		/// Fraction of the current microchip used up; the lord counts as hungry once it reaches 1.
		/// </summary>
		private float _microchipConsumptionProgress;
		/// <summary>
		/// Last seen hunger state, so skill buffs are removed or re-added only once per change
		/// instead of on every update.
		/// </summary>
		public bool isLordHungryPrev;
		private bool _IsAlreadyWinToday;
		private int _FactorExpBonus;
		private string _iconName;
		/// <summary>
		/// Created in the parameterless constructor, which every other constructor chains to, so it
		/// is never null after construction.
		/// </summary>
		private Observable _observable;

		public long PlayerId { get; protected set; }

		public bool IsUnknown { get; private set; }

		/// <summary>
		/// for Serializing purposes only
		/// </summary>
		public LordInfo()
		{
			InitObservable();
		}

		public LordInfo(EntityType lordType)
			: this()
		{
			_type = lordType;
			// initSkills gets no skill data here, so the three trees start without any server
			// skill data.
			initSkills();
		}

		public LordInfo(long playerId)
			: this()
		{
			PlayerId = playerId;
		}

		public LordInfo(CommandData data, long playerId): this()
		{
    		ApplyCommandData(data, playerId);
		}

		public LordInfo(CommandData data) : this()
		{
			string playerName = data.GetString("playerName", string.Empty);

			// A command without a player name is credited to the current player.
			if(String.IsNullOrEmpty(playerName))
			{
				playerName = PlayerModel.CurrPlayerName;
			}
			// The player record is created if it is missing, so the lord always gets a valid owner
			// id.
			long playerId = PlayerModel.GetPlayerAddIfNotExists(playerName).Id;
			ApplyCommandData(data, playerId);
		}

		#region IObserver implementation
		void IObserver.UpdateData (IObservable data)
		{
			// Only ship changes are forwarded to this lord's observers; notifications from any
			// other source are ignored.
			if (data is ShipModel)
			{
				_observable.NotifyObservers();
			}
		}
		#endregion

		#region Fields

		public long Id
		{
			get { return _Id; }
		}

		public int Index
		{
			// The position is looked up in the current player's generals list, not in the owner's.
			get { return PlayerModel.CurrPlayer.GetGeneralInd(Id); }
		}

		public int exp
		{
			get { return _exp; }
		}

		public EntityType type
		{
			get { return _type; }
		}

		public string TypeName
		{
			get { return Entity.EntityTypeToName(_type); }
		}

		public List<ShipType> PremiumShips { get; private set; }


		public int level
		{
			get { return _level; }
		}

		public string name
		{
			get { return _name; }
			set { CantSet(); }
		}

		public int freeSkillPoints
		{
			get { return _freeSkillPoints; }
		}

		public bool gotFreeSkillPoints
		{
			get { return _freeSkillPoints != 0; }
		}

		public IBaseLordLocationReadonly position
		{
			get { return _position; }
		}

		public int officersCapacity
		{
			get { return _cards.OfficersCapacity; }
		}

		public int artefactsCapacity
		{
			get { return _cards.ArtifactsCapacity; }
		}

		public int improvessCapacity
		{
			get { return _cards.ImprovesCapacity; }
		}

		public IReadonlyCardsHolder CardsHolder
		{
			get { return _cards; }
		}

		public List<OfficerModel> officers
		{
			get
			{
				List<OfficerModel> x = new List<OfficerModel>();
				foreach (OfficerModel model in _cards.GetOfficers())
				{
					x.Add(model);
				}

				// Every read builds a new list sorted by card cover type in descending order, so
				// callers may change it without touching the holder, but each call pays for a copy
				// and a sort.
				x = ListUtils.sortByDesc(x, (OfficerModel p1) => (Enum)p1.cardCoverType);

				return x;
			}
		}

		public List<ArtefactModel> artefacts
		{
			get
			{
				List<ArtefactModel> x = new List<ArtefactModel>();
				foreach (ArtefactModel model in _cards.GetArtifacts())
				{
					x.Add(model);
				}

				x = ListUtils.sortByDesc(x, (ArtefactModel p1) => (Enum)p1.cardCoverType);

				return x;
			}
		}

		public List<ImproveModel> improves
		{
			get
			{
				List<ImproveModel> x = new List<ImproveModel>();
				foreach (ImproveModel model in _cards.GetImproves())
				{
					x.Add(model);
				}

				x = ListUtils.sortByDesc(x, (ImproveModel p1) => (Enum)p1.cardCoverType);

				return x;
			}
		}

		public ShipInfo ship
		{
			get { return _ship; }
		}

		public TreeSkillInfo leadershipSkills
		{
			// A clone is returned, so changes made through it never reach the lord; use LearnSkill
			// or AddLearnedSkill instead.
			get { return _leadershipSkills.Clone(); }
		}

		public TreeSkillInfo pilotSkills
		{
			get { return _pilotSkills.Clone(); }
		}

		public TreeSkillInfo weaponSkills
		{
			get { return _weaponSkills.Clone(); }
		}

		public float microchipConsumptionProgress
		{
			get { return _microchipConsumptionProgress; }
		}

		public long ConsumptionRemainingTime
		{
			// Remaining chip fraction divided by the per-second rate, times 1000. For example,
			// progress 0.75 at 36 chips an hour (0.01 a second) gives 0.25 * 1000 / 0.01 = 25000.
			// The result is clamped to 0 once the lord is hungry.
			get
			{
				if (ConsumptionPerSecond <= 0f)
				{
					return TimeSpan.MaxValue.Ticks / TimeSpan.TicksPerMillisecond;
				}
				return MathHlp.Max(0, (long)((1.0f - _microchipConsumptionProgress) * 1000f / ConsumptionPerSecond));
			}
		}

		public bool IsAlreadyWinToday
		{
			get { return _IsAlreadyWinToday; }
		}

		public int FactorExpBonus
		{
			get { return _FactorExpBonus; }
		}

		public string iconName
		{
			get { return _iconName; }
		}

		private void CantSet()
		{
			// Setters that route here only log an error and discard the assigned value.
			Debug.LogError("Setter does not exist for this field. Use or create lordInfo methods instead");
		}

		#endregion


		#region Properties

		public PlayerModel Owner
		{
			get { return PlayerModel.GetPlayer(PlayerId); }
		}

		public bool IsOwn
		{
			get { return PlayerId == PlayerModel.CurrPlayer.Id; }
		}

		public bool IsOnBaseWithEnabledStarbase
		{
			get
			{
				if (position.Type != BaseLordLocation.LordsPositionType.BASE)
					{
						return false;
					}
					if (Owner == null)
					{
						return false;
					}
					IReadonlyBaseModel baseModel = Owner.GetBaseModel(position.BaseId);
					if (baseModel == null)
					{
						return false;
					}
					if (baseModel.Starbase == null)
					{
						// A base without a starbase counts as enabled; being off a base, an
						// unknown owner or a missing base all give false.
						return true;
					}
					return baseModel.Starbase.Enabled;
			}
		}

		#endregion


		#region Cards helpers

		public CardModel GetCard(long id)
		{
			return _cards.GetCard(id);
		}

		public void AddCard(CardModel card, long serverTick)
		{
			// A duplicate id is only logged and ignored, so buffs and the durable in-use state are
			// never applied twice.
			if (GetCard(card.id) != null)
			{
				Debug.Log("Card with id " + card.id + " already exists");
				return;
			}
			_cards.Add(card);

            DurableCardModel durableCard = card as DurableCardModel;
            if(durableCard != null)
            {
                durableCard.SetInUse(serverTick);
            }

			// Buffs are registered under the shown player's id, not under PlayerId.
			BuffsController.AddCardBuffsOnGeneral(card, this, BaseView2.ShownPlayer.Id);
		}

		public void RemoveCard(CardModel card, long serverTick)
		{
			// Buffs are removed by card id before the card leaves the holder, the reverse of the
			// order used in AddCard.
			BuffsController.RemoveCardBuffsFromGeneral(BaseView2.ShownPlayer.Id, card.id);

			DurableCardModel durableCard = card as DurableCardModel;
            if(durableCard != null)
            {
                durableCard.SetNotInUse(serverTick);
            }
		
			_cards.Remove(card.id);
		}

		#endregion

		public static bool IsLordType(EntityType type)
		{
			// Exactly these seven entity types count as lords.
			return (((type == EntityType.Spier || type == EntityType.Warrior ) || type == EntityType.Operative) || type == EntityType.Cyborg || type == EntityType.Navigator || type == EntityType.Defender || type == EntityType.Scientist);
		}

		public virtual void ApplyCommandData(CommandData data, long playerId)
		{
			// Without a lordId the lord becomes an unknown placeholder with id -1 and an empty
			// ship; every other field keeps its previous value.
			if (!data.ContainsKey("lordId"))
			{
				_Id = -1;
				IsUnknown = true;
				_ship = new ShipModel();
				return;
			}
			IsUnknown = false;
			_Id = data.GetInt("lordId");
			PlayerId = playerId;
			_exp = data.GetInt("exp");
			_type = Entity.NameToEntityType(data.GetString("type"));
			_level = data.GetInt("level");
			_name	= data.GetString("name");
			HackLocalizaNameForAlien ();
			_freeSkillPoints = data.GetInt("freeSkillPoints");
			initSkills(data.GetCommandData("skills"));
			// Cards are collected in a temporary holder and then merged into _cards, so the same
			// holder instance stays in place across updates.
			CardsHolder tempCards = new CardsHolder();

			CommandData officers = data.GetCommandData("officers");
			int officerCapacity = officers.GetInt("capacity");
			foreach (CommandData card in officers.GetArray("data"))
			{
				tempCards.Add(new OfficerModel(card, true));
			}

			CommandData artefacts = data.GetCommandData("artifacts");
			int artefactsCapacity = artefacts.GetInt("capacity");
			foreach (CommandData card in artefacts.GetArray("data"))
			{
				tempCards.Add(new ArtefactModel(card));
			}

			CommandData improves = data.GetCommandData("improves");
			int improvesCapacity = improves.GetInt("capacity");
			// Position has to be parsed before the ship is built, because the ship constructor
			// takes position.BaseId.
			_position = new BaseLordLocation(data.GetCommandData("position"));

			foreach (CommandData card in improves.GetArray("data"))
			{
				tempCards.Add(new ImproveModel(card, true));
			}
			_iconName = GetLordPictureName(type);

			if (data.ContainsKey("microchips"))
			{
				_microchipConsumptionProgress = data.GetFloat("microchips");
			}

			if (data.ContainsKey("isAlreadyWinToday"))
			{
				_IsAlreadyWinToday = data.GetBool("isAlreadyWinToday");
				// The experience factor is recomputed only when the win flag is present; otherwise
				// the earlier value stays.
				_FactorExpBonus = GetExpLordFactor();
			}

			tempCards.SetCapatities(artefactsCapacity, improvesCapacity, officerCapacity);
			if (_cards == null)
			{
				_cards = new CardsHolder();
			}
			_cards.UpdateFrom(tempCards);

			DeserializeTraining(data);

			// The premium list is replaced on every apply, so an absent key leaves it empty.
			PremiumShips = new List<ShipType>();
			if (data.ContainsKey("premiumShips"))
			{
				ArrayList ShipList = data.GetArray("premiumShips");
				foreach (int premiumShipType in ShipList)
				{
					PremiumShips.Add((ShipType)premiumShipType);
				}
			}

			_ship = new ShipModel(data.GetCommandData("ship"), data, position.BaseId, Id, playerId, _type);
			// Registering as observer lets ship changes reach this lord's observers through
			// IObserver.UpdateData.
			_ship.AddObserver(this);

			_observable.NotifyObservers();

			// Taken last, from the progress just read, so later hunger changes are measured
			// against the server state.
			isLordHungryPrev = IsHungry;
		}

		private void HackLocalizaNameForAlien ()
		{
			// For example, "Alien 12" becomes the localized alien word plus " 12". A suffix that
			// is not an integer leaves the name unchanged, and leading zeros are lost because the
			// number is re-formatted.
			if (!_name.StartsWith ("Alien ")) {
				return;
			}
			string digitPart = _name.Remove (0, "Alien ".Length);
			int number;
			if (!int.TryParse (digitPart, out number)) {
				return;
			}
			_name = AstroLordsLocalization.getValue("GAME_ALIEN") + " " + number;
		}

		/// <summary>
		/// returns maximum factor or default factor
		/// </summary>
		public int GetExpLordFactor()
		{
			// Only windows strictly containing the current server tick count, and the largest
			// factor wins. For example, active factors 2 and 3 give 3. A factor must exceed 0 to
			// be picked, so with no active window the default is used.
			int Factor = 0;
			foreach (ExperienceTimeContainer expTimeContainer in ConfigLordExperience.ExpTimeContainerList)
			{
				if (expTimeContainer.StartTime < AppGlobalVariables.ServerTick && expTimeContainer.EndTime > AppGlobalVariables.ServerTick && expTimeContainer.Factor > Factor)
				{
					Factor = expTimeContainer.Factor;
				}
			}
			if (Factor == 0)
			{
				Factor = ConfigLordExperience.DefaultFactor;
			}
			return Factor;
		}

		public string GetExperienceLabel
		{
			get
			{
				int newLevel = level;
				// At the last configured level there is no next entry, so the label steps back one
				// level and shows progress within the final level.
				if (!ConfigLord.LevelDictionary.ContainsKey(newLevel + 1)) newLevel--;
				// For example, level 5 with total 1000 for level 5, exp 1250 and next
				// AdditionalExperience 500 gives "250 / 500".
				return GetExperianceAfterLevel(newLevel) + " / " + ConfigLord.LevelDictionary[newLevel + 1].Requirements.AdditionalExperience;
			}
		}

		public int GetExperianceAfterLevel(int shownLevel)
		{
			// Experience earned beyond the total needed to reach shownLevel; for example, exp 1250
			// at a level total of 1000 gives 250.
			return exp - ConfigLord.LevelDictionary[shownLevel].Requirements.TotalExperience;
		}

		public static string GetLocalizedTypeName(EntityType generalType)
		{
			return AstroLordsLocalization.getFormat("lords_{0}_title", Entity.EntityTypeToName(generalType));
		}

		public static string GetLocalizedTypeDescription(EntityType generalType)
		{
			return AstroLordsLocalization.getFormat("lords_{0}_description", Entity.EntityTypeToName(generalType));
		}

		public string LocalizedType
		{
			get { return GetLocalizedTypeName(this.type); }
		}

		public string OwnBaseName
		{
			get
			{
				if (this.position.Type == BaseLordLocation.LordsPositionType.BASE)
				{
					PlayerModel owner = PlayerModel.GetPlayer(this.PlayerId);
					if (owner == null)
					{
						return string.Empty;
					}
					IReadonlyBaseModel baseModule = owner.GetBaseModel(this.position.BaseId);
					if (baseModule == null)
					{
						return string.Empty;
					}
					return baseModule.Name;
				}

				return string.Empty;
			}
		}

		public IReadonlyBaseModel OwnBase
		{
			get
			{
				if (this.position.Type == BaseLordLocation.LordsPositionType.BASE)
				{
					if (Owner == null)
					{
						return null;
					}
					return Owner.GetBaseModel(this.position.BaseId);
				}

				return null;
			}
		}

		
		
		public int ConsumptionPerHour
		{
			get { return ConfigLord.LevelDictionary[level].ConsumeMicrochipsPerHour; }
		}

		public float ConsumptionPerSecond
		{
			// Hourly rate over 3600; for example, 72 an hour gives 0.02 a second.
			get { return ConfigLord.LevelDictionary[level].ConsumeMicrochipsPerHour / 3600f; }
		}

		public float LevelupProgress
		{
			get
			{
				int newLevel = level;
				if (!ConfigLord.LevelDictionary.ContainsKey(newLevel + 1)) newLevel--;
				// Same stepping rule as GetExperienceLabel; the example 250 of 500 gives 0.5.
				return (float)GetExperianceAfterLevel(newLevel) / ConfigLord.LevelDictionary[newLevel + 1].Requirements.AdditionalExperience;
			}
		}

		public List<StatInfo> getStatistics
		{
			get
			{
				List<SkillInfo> lordSkills = new List<SkillInfo>();

				// Only skills with Level above 0 are counted, and of the pilot tree only the skill
				// named like the best piloting skill, so lower pilot tiers add no statistics.
				placeSkills(lordSkills, leadershipSkills.skills);
				placeSkills(lordSkills, FilterSkills(BestPilotingSkill.Name, pilotSkills.skills));
				placeSkills(lordSkills, weaponSkills.skills);

				return StatInfo.generateStatInfoByBuffContainers(officers, artefacts, improves, lordSkills);
			}
		}

		List<SkillInfo> FilterSkills(string skillName, List<SkillInfo> skillToFilter)
		{
			var list = new List<SkillInfo> ();
			foreach (var skill in skillToFilter)
				if (skill.Name == skillName) list.Add (skill);
			return list;
		}

		public OfficerModel GetOfficer(int id)
		{
			// Linear search over a freshly sorted copy; returns null when no officer has that id.
			foreach (OfficerModel officer in officers)
			{
				if (officer.id == id) return officer;
			}

			return null;
		}

		[Bindable]
		public virtual int getLevel
		{
			get { return level; }
			set { CantSet(); }
		}


		#region Cards slots

		public OfficerModel[] officerSlots
		{
			get
			{
				// The array length equals the capacity, and unused tail entries stay null to mark
				// free slots. For example, capacity 3 with one officer gives [officer, null,
				// null].
				OfficerModel[] output = new OfficerModel[officersCapacity];
				officers.CopyTo(output);
				return output;
			}
			set { CantSet(); }
		}

		public ArtefactModel[] artefactSlots
		{
			get
			{
				ArtefactModel[] output = new ArtefactModel[artefactsCapacity];
				artefacts.CopyTo(output);
				return output;
			}
			set { CantSet(); }
		}

		public ImproveModel[] improveSlots
		{
			get
			{
				// Holds the improves plus one empty slot, capped at capacity. For example, 2
				// improves with capacity 5 give length 3 with a null last entry, and 5 improves
				// with capacity 5 give length 5.
				ImproveModel[] output = new ImproveModel[Mathf.Min(improves.Count + 1, improvessCapacity)];
				improves.CopyTo(output);
				return output;
			}
			set { CantSet(); }
		}

		#endregion

		public string ServerConventionLordName
		{
			get { return Entity.EntityTypeToName(this.type); }
		}

		public string GetLordPictureName(EntityType typeLord)
		{
			// The picture name comes from this lord's own server type name.
			return AstroLordsLocalization.getImageFormat("lords_{0}_picture", ServerConventionLordName);
		}

		#region Skills
		public TreeSkillInfo ShowableLeadershipSkills
		{
			get { return GetShowableSkills(TreeSkillCategory.LEADERSHIP); }
		}
		public TreeSkillInfo ShowablePilotSkills
		{
			get { return GetShowableSkills(TreeSkillCategory.PILOT); }
		}
		public TreeSkillInfo ShowableWeaponSkills
		{
			get { return GetShowableSkills(TreeSkillCategory.WEAPON); }
		}

		TreeSkillInfo GetSkillTreeByCategory(TreeSkillCategory category)
		{
			switch (category)
			{
				case TreeSkillCategory.PILOT:
					return this.pilotSkills;
				case TreeSkillCategory.WEAPON:
					return this.weaponSkills;
				default:
					// Any category other than PILOT or WEAPON falls back to leadership. All
					// branches return clones.
					return this.leadershipSkills;
			}
		}

		public SkillInfo GetSkill(TreeSkillCategory category, string name)
		{
			TreeSkillInfo skillTree = GetSkillTreeByCategory(category);
			foreach (SkillInfo skillInfo in skillTree.skills)
			{
				if (skillInfo.Name == name)
				{
					return skillInfo;
				}
			}
			// An unlearned skill yields a level-0 entry bound to this lord, so callers never get
			// null.
			return new SkillInfo(category, name, 0) { lord = this};
	}

		TreeSkillInfo GetShowableSkills(TreeSkillCategory category)
		{
			TypeSkillsConfigInfo skillsByCategory = ConfigController.Instance.getConfig<SkillConfig>().GetSkillsByCategory(category);
			TreeSkillInfo skillTree = GetSkillTreeByCategory(category);

			TreeSkillInfo showableSkills = new TreeSkillInfo(category);
			// Walks the configured skills rather than the learned ones, so unlearned skills the
			// lord type may take appear at level 0. The result is a new tree.
			foreach (SkillConfigInfo skillConfig in skillsByCategory.skillConfigs.Values)
			{
				SkillInfo nameToSkill = null;
				foreach (SkillInfo hasSkill in skillTree.skills)
				{
					if (hasSkill.Name == skillConfig.Name)
					{
						nameToSkill = hasSkill;
						break;
					}
				}
				if (!IsShowable(this, skillConfig, nameToSkill))
				{
					continue;
				}
				if (nameToSkill == null)
				{
					nameToSkill = new SkillInfo(category, skillConfig.Name, 0);
					nameToSkill.lord = this;
				}
				showableSkills.skills.Add(nameToSkill);
			}

			return showableSkills;
		}

		static bool IsShowable(LordInfo lord, SkillConfigInfo skillConfig, SkillInfo skillinfo)
		{
			if (!skillConfig.AccessibleLordTypes.Contains(lord.type))
			{
				return false;
			}
			return true;
		}
		#endregion

		public void ChangeName(string newName)
		{
			_name = newName;
			_observable.NotifyObservers();
		}

		public void UpdateMicrochipsConsumption(float consumptionProgressDelta)
		{
			// Only accumulates the delta; no observers are notified, and hunger is derived later
			// through IsHungry.
			_microchipConsumptionProgress += consumptionProgressDelta;
		}

		public void ResetMicrochipsConsumption()
		{
			// Skill buffs removed by UpdateHungryStatusForSkills are restored only if the lord was
			// marked hungry.
			if (isLordHungryPrev)
			{
				BuffsController.AddGeneralSkillsBuffs(PlayerModel.CurrPlayer.Id, this);
			}
			_microchipConsumptionProgress = 0;
			_observable.NotifyObservers();
			isLordHungryPrev = false;
		}

		public void UpdateHungryStatusForSkills()
		{
			// The flag makes the removal happen once per hungry period; later calls do nothing
			// until ResetMicrochipsConsumption clears it.
			if (!isLordHungryPrev)
			{
				BuffsController.UpdateCaptainsBuffs(Id, PlayerModel.CurrPlayer.Id);
				isLordHungryPrev = true;
			}
		}

		public void AddExperiance(int newExp, int levelAfterAddingAllExperiance)
		{
			// The level is taken from the caller as given, not derived from the experience added.
			_level = levelAfterAddingAllExperiance;
			_exp += newExp;
			_observable.NotifyObservers();
		}

		private void placeSkills(List<SkillInfo> targetSkills, List<SkillInfo> sourceSkills)
		{
			foreach (SkillInfo skill in sourceSkills)
			{
				if (skill.Level <= 0)
				{
					continue;
				}
				targetSkills.Add(skill);
			}
		}

		public bool isFullSlotForCardType(EntityType cardType)
		{
			if (cardType == EntityType.Officer)
			{
				// A non-null last slot means every officer slot is used, since officerSlots fills
				// from the front.
				return officerSlots[officerSlots.Length - 1] != null;
			}
			else if (cardType == EntityType.Improve)
			{
				return (improves.Count >= improvessCapacity);
			}
			else if (cardType == EntityType.Artifact)
			{
				return (artefactSlots[artefactSlots.Length - 1] != null);
			}
			else
			{
				// Card types other than officer, improve and artifact are always reported as full.
				return true;
			}
		}

		/// <summary>
		/// Matches by card name within the slots of one card type; other types always give false.
		/// </summary>
		public bool CardTypeNameAlreadyExists(EntityType cardType, string name)
		{
			if (cardType == EntityType.Officer)
			{
				foreach (var card in officerSlots)
				{
					if (card == null)
					{
						continue;
					}
					if (card.name == name)
					{
						return true;
					}
				}
				return false;
			}

			if (cardType == EntityType.Improve)
			{
				foreach (var card in improveSlots)
				{
					if (card == null)
					{
						continue;
					}
					if (card.name == name)
					{
						return true;
					}
				}
				return false;
			}

			if (cardType == EntityType.Artifact)
			{
				foreach (var card in artefactSlots)
				{
					if (card == null)
					{
						continue;
					}
					if (card.name == name)
					{
						return true;
					}
				}
				return false;
			}

			return false;
		}

		#region Ship

		public SkillConfigInfo BestPilotingSkill
		{
			get
			{
				SkillConfigInfo bestSkill = null;
				// Picks the learned pilot skill (Level above 0) with the highest tree index. For
				// example, learned indices 0 and 2 give index 2, so ShipLevel is 3.
				int bestIndex = -1;
				foreach (SkillInfo skill in pilotSkills.skills)
				{
					if (skill.Level > 0 && skill.GetConfig().SkillIndInTree > bestIndex)
					{
						bestSkill = skill.GetConfig();
						bestIndex = bestSkill.SkillIndInTree;
					}
				}
				if (bestIndex != -1)
				{
					return bestSkill;
				}
				// With no learned pilot skill, the configured pilot skill at tree index 0 is used;
				// null is returned only if no such entry exists.
				foreach (SkillConfigInfo skillConfig in SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT).skillConfigs.Values)
				{
					if (skillConfig.SkillIndInTree == 0)
					{
						return skillConfig;
					}
				}
				return bestSkill;
			}
		}

		public int ShipLevel
		{
			get { return BestPilotingSkill.SkillIndInTree + 1; }
		}

		public bool IsShipPremium
		{
			get
			{
				SkillConfigInfo bestSkill = BestPilotingSkill;
				// A ship matching neither the default nor the premium type of the best skill is
				// logged for non-alien owners. Even then the result only tells whether it equals
				// the premium type.
				if (bestSkill.ShipConfig.PremiumShipType != ship.shipType
					&& bestSkill.ShipConfig.DefaultShipType != ship.shipType
					&& !Owner.IsAlien)
				{
					Debug.LogError("Ship type is wrong for a lord with his skills");
				}
				return bestSkill.ShipConfig.PremiumShipType == ship.shipType;
			}
		}

		public bool IsShipPremiumByInd(int ind)
		{
			// An index without a pilot config gives false; otherwise the check is whether that
			// tier's premium type was bought.
			SkillConfigInfo skillConfig = SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT).GetSkill(ind);
			if (skillConfig == null)
			{
				return false;
			}
			ShipType premiumShipType = skillConfig.ShipConfig.PremiumShipType;
			return PremiumShips.Contains(premiumShipType);
		}

		public int getCurrentShipSkillLevel
		{
			get
			{
				int shipTypeIndex = (int)ship.shipType;
				// Type numbers of 100 or more are reduced by 100 before building the skill name;
				// for example, 103 looks up PILOT_SKILL_3.
				if (shipTypeIndex >= 100)
				{
					shipTypeIndex -= 100;
				}
				return GetSkill(TreeSkillCategory.PILOT, string.Format("PILOT_SKILL_{0}", shipTypeIndex)).Level;
			}
			set { CantSet(); }
		}

		public string ShipIcoName
		{
			get { return BestPilotingSkill.GetLocalizedPicName(IsShipPremium); }
			set { CantSet(); }
		}

		public bool IsLowOnMinibots
		{
			// Compares the rounded fill percentage to 30. For example, 29 of 100 minibots gives
			// true, while 29.6 percent rounds to 30 and gives false.
			get { return Mathf.RoundToInt((float)_ship._totalMinibotsInShip / _ship.minibotLimit * 100f) < 30; }
		}

		#endregion

		#region Microchips and level

		public bool IsHungry
		{
			get { return microchipConsumptionProgress >= 1f; }
		}

		public bool LevelupBlockedByScience
		{
			get
			{
				// At or above the maximum level nothing can block, since there is no next level.
				if (level >= ConfigLord.MaxLevel)
				{
					return false;
				}
				// One unstudied science of the next level's requirements is enough to block
				// levelling up.
				foreach (ScienceRequirements requirement in ConfigLord.LevelDictionary[level + 1].Requirements.ScienceRequirementsList)
				{
					if (!BaseService<ScienceService>.instance.Storage.IsScienceStudied(requirement.name, requirement.level))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool ConsumesMicrochips
		{
			get
			{
				// No upkeep while training, while away from a base, or when the level's hourly
				// rate is zero.
				if (Training != null)
				{
					return false;
				}
				if (position.Type != BaseLordLocation.LordsPositionType.BASE)
				{
					return false;
				}
				if (ConsumptionPerHour == 0)
				{
					return false;
				}
				return true;
			}
		}

		#endregion

		#region Training

		public TrainingStatusInfo Training { get; private set; }

		private void DeserializeTraining(CommandData data)
		{
			// When the key is absent, the current Training value is kept as it is.
			if (!data.ContainsKey("training"))
			{
				return;
			}
			Training = new TrainingStatusInfo(data.GetCommandData("training"), Id);
		}

		public void FinishTraining()
		{
			// The target experience is read before Finish, and the new total exp + targetExp is
			// passed as the level argument of GeneralController.AddExperiance.
			int targetExp = Training.GetTargetExp();
			Training.Finish();
			GeneralController.AddExperiance(Id, targetExp, exp + targetExp);
			Training = null;
			// After training the lord is placed on the base currently shown, not necessarily the
			// base it trained at.
			SetCurrBaseLocation();
		}

		public void StartTraining(int intervalsCount, long startTime)
		{
			Training = new TrainingStatusInfo(Id, intervalsCount, startTime);
			// Moving to a training location also stops microchip upkeep, because
			// ConsumesMicrochips needs a base position.
			_position = BaseLordLocation.CreateTrainingLocation(position.BaseId);
		}

		public void CancelTraining()
		{
			Training = null;
			SetCurrBaseLocation();
		}

		private void SetCurrBaseLocation()
		{
			_position = new BaseLordLocation(BaseView2.ShownBaseId);
		}

		#endregion

		public void UpdateFrom(LordInfo updatedLordInfo)
		{
			_Id = updatedLordInfo.Id;
			IsUnknown = updatedLordInfo.IsUnknown;
			_exp = updatedLordInfo.exp;
			_type = updatedLordInfo.type;
			_level = updatedLordInfo.level;
			_name = updatedLordInfo.name;
			_freeSkillPoints = updatedLordInfo.freeSkillPoints;
			// Position, ship, skill trees and training are cloned, so the two lords share no
			// mutable state. Cards are merged into the existing holder.
			_position = updatedLordInfo.position.Clone();
			if (_cards == null)
			{
				_cards = new CardsHolder();
			}
			_cards.UpdateFrom(updatedLordInfo.CardsHolder);
			_ship = updatedLordInfo._ship.Clone();
			_leadershipSkills = updatedLordInfo.leadershipSkills.Clone();
			_pilotSkills = updatedLordInfo.pilotSkills.Clone();
			_weaponSkills = updatedLordInfo.weaponSkills.Clone();
			_microchipConsumptionProgress = updatedLordInfo.microchipConsumptionProgress;
			_IsAlreadyWinToday = updatedLordInfo.IsAlreadyWinToday;
			_FactorExpBonus = updatedLordInfo.FactorExpBonus;
			_iconName = updatedLordInfo.iconName;
			// This first notification fires before PremiumShips and Training are copied; the last
			// one reflects the full state.
			_observable.NotifyObservers();
			isLordHungryPrev = IsHungry;
			PremiumShips = new List<ShipType>();
			foreach (ShipType premiumShipType in updatedLordInfo.PremiumShips)
			{
				PremiumShips.Add(premiumShipType);
			}
			if (updatedLordInfo.Training != null)
			{
				Training = updatedLordInfo.Training.Clone();
			}
			else
			{
				Training = null;
			}
			_observable.NotifyObservers();
		}

		[Obsolete]
		public void SetPosition(BaseLordLocation position)
		{
			// Stores the given object itself, without cloning it.
			_position = position;
			_observable.NotifyObservers();
		}

		public void UpdateWeaponPreset()
		{
			_ship.UpdateWeaponPreset();
			_observable.NotifyObservers();
		}

		public void OnRespawn(int _currentMinibot)
		{
			// Sets the minibot count that IsLowOnMinibots reads.
			_ship._totalMinibotsInShip = _currentMinibot;
			_observable.NotifyObservers();
		}

		protected void UpdateInfo(string name, EntityType type, int level, string iconName)
		{
			_name = name;
			_type = type;
			_level = level;
			_iconName = iconName;
			_observable.NotifyObservers();
		}

		private void InitObservable()
		{
			_observable = new Observable();
		}

		public void AddObserver(IObserver observer)
		{
			_observable.AddObserver(observer);
		}

		public void RemoveObserver(IObserver observer)
		{
			_observable.RemoveObserver(observer);
		}

		public void StartBatchChange()
		{
			// Batch changes are not supported; callers must not use either batch method.
			throw new NotSupportedException();
		}

		public void EndBatchChange()
		{
			throw new NotSupportedException();
		}

		public MissionInfo GetCurrMission()
		{
			// Null unless the lord is on a mission. The mission is looked up among the shown
			// player's missions.
			if (this.position.Type != BaseLordLocation.LordsPositionType.MISSION)
			{
				return null;
			}
			string missionId = this.position.BaseMissionId;
			return BaseView2.ShownPlayer.Missions.getMissionById(missionId);
		}

		public int GetVolleyFireLevel(EntityType shell)
		{
			// Stays -1 when the lord is not on a base; it is later cast to int for the base
			// predicate.
			long baseId = -1;
			if (this.position.Type == BaseLordLocation.LordsPositionType.BASE)
			{
				baseId = this.position.BaseId;
			}
			WeaponConfigInfo weapConfig = WeaponConfigInfo.GetWeaponConfig(shell);

			// Starts from the weapon's bulletFactor and lets BULLET_FACTOR buffs apply when they
			// match this base, lord, ship and weapon.
			BuffableInt bi = new BuffableInt(weapConfig.GetIntProperty(WeaponConfigProperty.bulletFactor), 
			                                 "BULLET_FACTOR",
			                                 BaseView2.ShownPlayer.Id, 
			                                 new PredicatesCollection().AddBaseId((int)baseId).AddLordId(Id).AddLordType(type)
			                                .AddShipType(ship.shipType)
			                                .AddWeaponSectorIndex(weapConfig.sector)
			                                .AddWeaponCategory(weapConfig.category)
											 .AddWeaponType(shell));
			int val = bi.Value;
			// Only the computed value is kept; the buffable is destroyed before returning.
			bi.Destroy();
			return val;
		}
		#region IO
		private void initSkills(CommandData skillData = null)
		{
			// Each tree reads its own category from the same skill data, or starts without data
			// when it is null.
			_leadershipSkills = new TreeSkillInfo(this, TreeSkillCategory.LEADERSHIP, skillData);
			_pilotSkills = new TreeSkillInfo(this, TreeSkillCategory.PILOT, skillData);
			_weaponSkills = new TreeSkillInfo(this, TreeSkillCategory.WEAPON, skillData);
		}

		public void LearnSkill(SkillInfo skillInf)
		{
			AddLearnedSkill(skillInf);
			// Spends the skill points of the skill's next-level config and then notifies
			// observers.
			_freeSkillPoints -= skillInf.nextLevelConfig.skillPoints;
			_observable.NotifyObservers();
		}

		public void AddLearnedSkill(SkillInfo skillInf)
		{
			SkillInfo skill = skillInf;
			if (skillInf.Category == TreeSkillCategory.LEADERSHIP)
			{
				skill = _leadershipSkills.AddLearnedSkill(skillInf);
			}
			if (skillInf.Category == TreeSkillCategory.PILOT)
			{
				skill = _pilotSkills.AddLearnedSkill(skillInf);
			}
			if (skillInf.Category == TreeSkillCategory.WEAPON)
			{
				skill = _weaponSkills.AddLearnedSkill(skillInf);
			}

			// After buffs are added, a ship whose type no longer fits the best piloting skill is
			// switched to that tier's premium type if it was bought, otherwise to the default
			// type.
			BuffsController.AddSkillBuffs(skill, PlayerModel.CurrPlayer.Id, this);
			if (_ship.shipType != BestPilotingSkill.ShipConfig.DefaultShipType
				&& _ship.shipType != BestPilotingSkill.ShipConfig.PremiumShipType)
			{
				ShipType correctShipType = PremiumShips.Contains(BestPilotingSkill.ShipConfig.PremiumShipType) ?
					BestPilotingSkill.ShipConfig.PremiumShipType : BestPilotingSkill.ShipConfig.DefaultShipType;
				_ship.ChangeShipType(correctShipType);
			}
		}

		public void MakeShipPremium()
		{
			ShipType premiumShipType = BestPilotingSkill.ShipConfig.PremiumShipType;
			// Records the premium type of the current best tier, so IsShipPremiumByInd and later
			// ship corrections see it.
			PremiumShips.Add(premiumShipType);
			_ship.MakePremium();
			_observable.NotifyObservers();
		}

		public bool EquippingAllowed
		{
			get
			{
				// Equipping is refused during a battle, while the captain is ready for the arena,
				// for another player's lord, and away from a base.
				if (BattleClient.BattleEntered)
				{
					return false;
				}
				if(ArenaController.CantainIsReady(Id))
				{
					return false;
				}
				if (PlayerModel.CurrPlayer.Id != PlayerId)
				{
					return false;
				}
				if (position.Type != BaseLordLocation.LordsPositionType.BASE)
				{
					return false;
				}
				return true;
			}
		}

		public List<BuffConfigAndDescriptorPair> CalcBuffsFromCaptain()
		{
			var buffsFromCaptain = new List<BuffConfigAndDescriptorPair>();
			AddSkillsBuffs(buffsFromCaptain, weaponSkills.skills);
			AddSkillsBuffs(buffsFromCaptain, leadershipSkills.skills);
			AddSkillsBuffs(buffsFromCaptain, pilotSkills.skills);
			foreach (CardModel model in CardsHolder)
			{
				foreach (BuffConfig bc in model.config.BuffsConfig)
				{
					buffsFromCaptain.Add(new BuffConfigAndDescriptorPair(bc, new AstroLords.Domain.Account.CardDescriptor(model.EnhancementCardType, model.name, this.name, model.id)));
				}
			}
			// Walks backwards so RemoveAt does not skip entries. A SHIP_TYPE constant of -1 keeps
			// the buff; any other value keeps it only if it equals the current ship type.
			for (int i = buffsFromCaptain.Count - 1; i >= 0; i--)
			{
				long buffShipType = buffsFromCaptain[i].Config.GetConstantValue(BuffConfig.MacrosPredicate.SHIP_TYPE);
				if (buffShipType == -1)
				{
					continue;
				}
				ShipType shipType = (ShipType)buffShipType;
				if (this.ship.shipType != shipType)
				{
					buffsFromCaptain.RemoveAt(i);
				}
			}
			return buffsFromCaptain;
		}

		private void AddSkillsBuffs(List<BuffConfigAndDescriptorPair> buffsFromCaptain, List<SkillInfo> skills)
		{
			foreach (SkillInfo skill in skills)
			{
				foreach (BuffConfig bc in skill.BuffsConfig)
				{
					buffsFromCaptain.Add(new BuffConfigAndDescriptorPair(bc, new AstroLords.Domain.Account.LordDescriptor(EntityType.Lord, this, skill)));
				}
			}
		}

		public void SetUseOnlyCaptainCalculatedBuffs()
		{
			List<BuffConfigAndDescriptorPair> BuffsFromCaptain = CalcBuffsFromCaptain();
			List<Buff> buffsFromBattleConfigs = new List<Buff>();
			// The constants bind buff predicates to this lord's base, id, type and ship type.
			Dictionary<BuffConfig.MacrosPredicate, long> macrosConstants = new Dictionary<BuffConfig.MacrosPredicate, long>();
			macrosConstants.Add(BuffConfig.MacrosPredicate.BASE_ID, position.BaseId);
			macrosConstants.Add(BuffConfig.MacrosPredicate.LORD_ID, Id);
			macrosConstants.Add(BuffConfig.MacrosPredicate.LORD_TYPE, (long)type);
			macrosConstants.Add(BuffConfig.MacrosPredicate.SHIP_TYPE, (long)ship.shipType);

			foreach (var pair in BuffsFromCaptain)
			{
				buffsFromBattleConfigs.Add(new Buff(pair.Config, macrosConstants, pair.Desc));
			}
			// The ship receives only these captain-derived buffs as its custom buff list.
			_ship.SetCustomBuffs(buffsFromBattleConfigs);
		}

		public bool CanEnterFight
		{
			get
			{
				// The owner must be the very current-player object, and the lord's entry in that
				// player's generals list is checked instead of this instance.
				if (this.Owner != PlayerModel.CurrPlayer)
				{
					return false;
				}
				var objectInList = this.Owner.GetGeneralById(Id, false);
				if (objectInList == null)
				{
					return false;
				}
				// Battle, team battle and mission-defending battle positions allow entry directly.
				var res = objectInList.position.Type == BaseLordLocation.LordsPositionType.BATTLE ||
				       objectInList.position.Type == BaseLordLocation.LordsPositionType.BATTLE_TEAM ||
					objectInList.position.Type == BaseLordLocation.LordsPositionType.MISSION_DEFENDING_BATTLE;
				// On a mission, entry is allowed only for robbery or support missions whose
				// CanJoinBattle is true.
				if (objectInList.position.Type == BaseLordLocation.LordsPositionType.MISSION)
				{
					var mission = objectInList.GetCurrMission();
					if (mission != null)
					{
						var robbery = mission as RobberyMissionInfo;
						if (robbery != null)
						{
							if (robbery.CanJoinBattle) res = true;
						}
						var support = mission as SupportMissionInfo;
						if (support != null)
						{
							if (support.CanJoinBattle) res = true;
						}
					}
				}
				return res;
			}
		}
		#endregion
	}
}
