/*
 * Drives the Oort cloud scene. It keeps the model's relationship map (one DiplomacyRelationInfo
 * per player name, holding that player's bases and lords) in step with the base, diplomacy,
 * science and Oort services, then pushes the chosen base to the radar, star map and navigation
 * sub-controllers. Init creates the sun view and the sub-controllers. Start starts Oort monitoring
 * and fills the map from own bases, diplomacy relations and, when the Oort radius is a nube one,
 * server Oort data. Service events then repeat these refreshes. Each refresh ends in updateBases,
 * which reselects a base through OnBaseSelected.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;


using Astrolords.Datatypes;

using ICSharpCode.SharpZipLib.Zip;

using AstroLords;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Services;
using AstroLords.Player;
using AstroLords.OortCloud;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean.Configuration;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// Scene controller for the Oort view; also receives pop-up calls, and OnStart takes an
	/// ExplorationMissionInfo as its first argument.
	/// </summary>
	public class OortController : BaseTypeSceneController<OortModel, OortView>, IPopUpHandler, IPopUpStartHandler
	{
		/// <summary>
		/// The four sub-controllers are created in Init and share this controller's model; they are
		/// reached through the public properties below.
		/// </summary>
		private RadarController	_radarController;
		private StarMapController _starMapController;
		private StarMapNavigationController _navigationController;
		private OortUiController _uiController;

		public Transform _sunParent;

		/// <summary>
		/// Player whose mission events were subscribed, kept so that unsubscribing reaches the same
		/// object even if PlayerModel.CurrPlayer changes meanwhile.
		/// </summary>
		private PlayerModel	_observedPlayer;

		/// <summary>
		/// Set in Init and cleared in OnDisable, so it is null whenever no Oort scene is active.
		/// </summary>
		public static OortController Instance { get; private set; }

		public OortEntityView SunView { get; private set; }

		public OortController()
		{
		}
		
		///////////////////////////////////////////////////////////////////
		// Framework
		///////////////////////////////////////////////////////////////////
		protected override void Init()
		{
			// Set before base.Init so code running during initialisation can already reach the
			// controller through Instance.
			Instance = this;

			base.Init();

			// The sun is instantiated from a shared prefab and parented to _sunParent, then reset
			// to the parent's origin at unit scale.
			SunView = (UnityEngine.Object.Instantiate(CommonResourceContainer.GetSunPrefab()) as GameObject).GetComponent<OortEntityView>();
			SunView.transform.parent = _sunParent;
			SunView.transform.localScale = Vector3.one;
			SunView.transform.localPosition = Vector3.zero;

			AppGlobalVariables.setUIStrategy = new OortUIStrategy();
			// The saved filter must be in the model before the sub-controllers are created and
			// read it.
			loadFilters();

			_uiController = InitInternalController<OortUiController>();
			_radarController = InitInternalController<RadarController>();
			_starMapController = InitInternalController<StarMapController>();
			// The star map controller needs an explicit Init after creation; the others are used
			// as returned.
			_starMapController.Init();
			_navigationController = InitInternalController<StarMapNavigationController>();
		}
		
		
		
		protected override void Start()
		{
			base.Start();

			// Monitoring started here is stopped in unRegisterNotifications and restarted in
			// OnClearAccount.
			OortService.instance.startMonitoring();
			updateOwnBasesMap();
			updateDiplomacy();
			updateBases();
			// Once the server has sent the generals, the own-player entry is rebuilt so its lords
			// list is current.
			SyncCommand.SendUpdateGenerals((response, request) => OnGetLords());
			_model.isOwnNube = ScienceService.instance.isOwnNube;

			// Oort data is fetched here only for a nube Oort radius; updateDiplomacy, called just
			// above, fetches it in every case.
			if(!OortService.instance.isMyOorRadiusIsNube)
				return;
			getOortData();
		}

		/// <summary>
		/// Stores the exploration result as the base to select at start. A result with no pilots
		/// left and type NOTHING is shown as an alien asteroid: remainingPilots 0 with NOTHING
		/// gives ALIEN_ASTEROID, while remainingPilots 2 with NOTHING stays NOTHING.
		/// </summary>
		public void OnStart(object[] args)
		{
			var info = args[0] as ExplorationMissionInfo;
			var result	= (info.result.remainingPilots < 1 && info.result.type == OortEntityType.NOTHING ? OortEntityType.ALIEN_ASTEROID : info.result.type);
			_model.startSelectedBaseInfo = new StartSelectedBaseInfo(info.source, true, info.destination.id, result, true);
			// When the scene is not yet initialised, only the start info is kept; the later
			// updateBases call in Start consumes it.
			if (null == _uiController)
			{
				return;
			}
			updateBases();
			// The zoom flag is set after updateBases so the radar's start-sector selection can
			// zoom to the chosen base.
			_model.startSelectedBaseInfo.isNeedToZoom = true;
			_radarController.tryToSelectStartSector();
		}

		public override void OnDisable()
		{
			Instance = null;
			base.OnDisable();
			_uiController = null;
			_radarController = null;
			_starMapController = null;
		}

		///////////////////////////////////////////////////////////////////
		// BaseTypeSceneController interface
		///////////////////////////////////////////////////////////////////
		
		protected override void OnConfigLoad()
		{
			// Both values come from OortCloudConfig; the update timer starts at the full interval.
			_model.configMaxSpeed = ConfigController.Instance.getConfig<OortCloudConfig>().initialAsteroidSpeed;
			_model.configOortUpdateTimeInSeconds = ConfigController.Instance.getConfig<OortCloudConfig>().oortUpdateTimeInSeconds;
			_model.lastUpdatingTime = _model.configOortUpdateTimeInSeconds;
			
			base.OnConfigLoad();
		}
		
		protected override void registerNotifications()
		{
			base.registerNotifications();
			ProfileService.OnProfileChangeName += OnProfileChangeName;
			OortUIStrategy.OnBaseSelected			+= OnBaseSelected;
			OortUIStrategy.OnCloseOort				+= OnCloseOort;
			// The player reference is stored first because the mission subscription on the next
			// line and its later removal both go through it.
			_observedPlayer					= PlayerModel.CurrPlayer;
			_observedPlayer.Missions.OnMissionsChange += OnMissionChanged;
			ScienceService.OnScienceStorageUpdated += updateIsNubeBases;
			BaseModel.OnLoadBases			+= OnLoadBases;
			DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
			DebugPanel.OnClearAccount += OnClearAccount;

			// Sub-controllers subscribe after this controller; this relies on Init having created
			// them.
			_radarController.registerNotifications();
			_starMapController.registerNotifications();
			_navigationController.registerNotifications();
		}

		/// <summary>
		/// A null mission, or one that changes diplomacy, can change spy counts, so the espionage
		/// statistics for the current base are rebuilt.
		/// </summary>
		void OnMissionChanged(MissionInfo mission)
		{
			if (mission == null || mission.UpdatesDiplomacy)
				updateEspionageStatistics();
		}
		
		protected override void unRegisterNotifications()
		{
			base.unRegisterNotifications();
			// The service may already be gone when the scene is torn down, so monitoring is
			// stopped only if it still exists.
			if(AppFacade.IsExistService<OortService>())
				OortService.instance.stopMonitoring();
			ProfileService.OnProfileChangeName -= OnProfileChangeName;
			OortUIStrategy.OnBaseSelected			-= OnBaseSelected;
			OortUIStrategy.OnCloseOort				-= OnCloseOort;
			_observedPlayer.Missions.OnMissionsChange -= OnMissionChanged;
			_observedPlayer					= null;
			ScienceService.OnScienceStorageUpdated -= updateIsNubeBases;
			BaseModel.OnLoadBases			-= OnLoadBases;
			DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
			DebugPanel.OnClearAccount -= OnClearAccount;
			
			_radarController.unRegisterNotifications();
			_starMapController.unRegisterNotifications();
			_navigationController.unRegisterNotifications();
		}

		public OortUiController uiController
		{
			get{ return _uiController; }
		}
		
		public StarMapController starMapController
		{
			get{ return _starMapController; }
		}
		
		public RadarController radarController
		{
			get{ return _radarController; }
		}
		
		public StarMapNavigationController navigationController
		{
			get{ return _navigationController; }
		}
		
		/// <summary>
		/// Refreshes the bases in the sub-controllers and reselects a base. If the own base count
		/// falls (say the model held 3 and now 2), missions are force-updated; a rise does not
		/// trigger that. A pending start selection wins over the current base. Its base info is
		/// cleared only once a matching base is found, so a later call can retry. A base no longer
		/// in the map is dropped in favour of getFirstBase. Reselecting the same base only raises a
		/// data-changed event instead of running the full selection.
		/// </summary>
		public void updateBases()
		{
			if(allMyBasesCount < _model.allMyBasesCount)
				PlayerModel.CurrPlayer.Missions.forceUpdateMissions();
			_model.allMyBasesCount = allMyBasesCount;

			_starMapController.updateBases();
			_radarController.updateBases();
			
			var baseForSelect = model.currentBase;
			if (model.startSelectedBaseInfo.baseInfo != null)
			{
				baseForSelect = model.startSelectedBaseInfo.baseInfo is DiplomacyBaseInfo
					? model.startSelectedBaseInfo.baseInfo as DiplomacyBaseInfo
					: getBaseByUserAndId(PlayerModel.CurrPlayer.Name, model.startSelectedBaseInfo.baseInfo.id);
				if (baseForSelect != null)
				{
					model.currentBase = null;
					model.startSelectedBaseInfo.baseInfo = null;
				}
			}
			baseForSelect = isExistBase(baseForSelect) ? baseForSelect : null;
			baseForSelect = baseForSelect == null ? getFirstBase(FilterOortBasesFlags.All) : baseForSelect;

			if(model.currentBase == baseForSelect && baseForSelect != null)
				model.currentBaseProperty.dataChanged();
			else
				OnBaseSelected(baseForSelect);
		}

		/// <summary>
		/// Returns every relation whose relationship passes the filter flags, in map order; the
		/// list is empty when none match.
		/// </summary>
		public List<DiplomacyRelationInfo> GetUserRelationshipsByFilter(FilterOortBasesFlags filterFlag)
		{
			var dataList = new List<DiplomacyRelationInfo>();
			foreach (var info in model.relationshipMap.Values)
			{
				if (!OortUtils.isFilterFlag(filterFlag, info.relationship))
					continue;
				dataList.Add(info);
			}
			return dataList;
		}
		
		/// <summary>
		/// The player's current base is preferred whatever the filter. Otherwise the result is the
		/// first base of the first filtered relation that has any, and null if there is none.
		/// </summary>
		public DiplomacyBaseInfo getFirstBase(FilterOortBasesFlags filterFlag)
		{
			if (AppUtils.isExistCurrentUser && model.relationshipMap.ContainsKey(PlayerModel.CurrPlayer.Name))
			{
				var currentBase = model.relationshipMap[PlayerModel.CurrPlayer.Name].baseById(BasesService.instance.CurrentBase.id);
				if (currentBase != null)
					return currentBase;
			}
			foreach (var info in model.relationshipMap.Values)
			{
				if (!OortUtils.isFilterFlag(filterFlag, info.relationship))
					continue;
				var enumerator = info.diplomacyBases.GetEnumerator();
				// Reset is called before the first MoveNext to read the first element of the
				// relation's base collection.
				enumerator.Reset();
				if (enumerator.MoveNext())
				{
					return enumerator.Current;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns null when the user has no entry, otherwise whatever the relation finds for the
		/// id.
		/// </summary>
		public DiplomacyBaseInfo getBaseByUserAndId(string userName, long baseId)
		{
			return !model.relationshipMap.ContainsKey(userName) ? null : model.relationshipMap[userName].baseById(baseId);
		}
		
		/// <summary>
		/// An unknown user gets a neutral placeholder that is added to the map and logged as a
		/// warning, so later calls return the same entry.
		/// </summary>
		public DiplomacyRelationInfo getRelationshipByUser(string userName)
		{
			if (model.relationshipMap.ContainsKey(userName))
				return model.relationshipMap[userName];
			
			var relation = new DiplomacyRelationInfo(userName);
			relation.userName = userName.ToUpper();
			relation.relationship = DiplomacyRelationship.NEUTRAL;
			model.AddRelationship(userName, relation);
			Debug.LogWarning(string.Format("not found base for user {0}", userName));
			return relation;
		}

		/// <summary>
		/// An empty list stands in when there is no current user or no own entry, so callers can
		/// enumerate without a null check.
		/// </summary>
		public IEnumerable<DiplomacyBaseInfo> allMyBases {
			get {
				if (!AppUtils.isExistCurrentUser || !this.model.relationshipMap.ContainsKey(PlayerModel.CurrPlayer.Name))
					return new List<DiplomacyBaseInfo>();
				else
					return this.model.relationshipMap[PlayerModel.CurrPlayer.Name].diplomacyBases;
			}
		}

		/// <summary>
		/// Counts the own relation's bases collection, not diplomacyBases, and gives 0 when there
		/// is no own entry; updateBases compares it against the model's stored count.
		/// </summary>
		public int allMyBasesCount {
			get {
				if (!AppUtils.isExistCurrentUser || !model.relationshipMap.ContainsKey(PlayerModel.CurrPlayer.Name))
					return 0;
				return this.model.relationshipMap[PlayerModel.CurrPlayer.Name].bases.Count;
			}
		}

		/// <summary>
		/// Indexes the map directly without the key check the properties above use, so the current
		/// player's entry must already exist.
		/// </summary>
		public DiplomacyBaseInfo myBaseById(long id)
		{
			return model.relationshipMap[PlayerModel.CurrPlayer.Name].baseById(id);
		}
		
		/// <summary>
		/// A base counts as existing only if its owner's entry, looked up by the base
		/// relationship's userName, still holds its id.
		/// </summary>
		public bool isExistBase(DiplomacyBaseInfo baseInfo)
		{
			if(baseInfo == null || !model.relationshipMap.ContainsKey(baseInfo.relationship.userName))			
				return false;
			return model.relationshipMap[baseInfo.relationship.userName].isExistBase(baseInfo.id);
		}

		/// <summary>
		/// Builds or reuses an alien base from command data holding baseId, name and location. The
		/// relation is keyed by the alien's name and always marked AI. A base is created only if
		/// the relation lacks that id, so repeated calls return the stored instance.
		/// </summary>
		public DiplomacyBaseInfo getAlienBase(CommandData data)
		{
			var baseId	= data.GetInt("baseId");
			var name	= data.GetString("name");

			var relation = relationshipByName(name, PlayerType.ALIEN);
			relation.relationship = DiplomacyRelationship.AI;
			if (!relation.isExistBase(baseId))
			{
				WarBaseInfo baseInfo = new WarBaseInfo(baseId);
				baseInfo.Type = BasesConfig.BaseType.ALIEN;
				baseInfo.name = data.GetString("name");
				baseInfo.index = 0;
				baseInfo.SetLocation(new BaseLocationInfo(data.GetCommandData("location")));
				relation.ApplyBase(baseInfo);
			}
			return relation.baseById(baseId);
		}

		/// <summary>
		/// Drops the whole alien relation, and only when it is in the map and the diplomacy service
		/// has no relation for that user.
		/// </summary>
		public void removeAlienBase(AlienAsteroidInfo asteroid)
		{
			if (!_model.relationshipMap.ContainsKey(asteroid.baseInfo.relationship.userName) || DiplomacyService.instance.isExistRelation(asteroid.baseInfo.relationship.userName))
				return;
			
			_model.RemoveRelationship(asteroid.baseInfo.relationship.userName);
		}

		public void saveFilterFlag()
		{
			// Stored under the same key that loadFilters reads at startup.
			PlayerPrefs.SetInt("FilterOortGridKey", (int)_model.filterFlag);
		}

		/// <summary>
		/// Finds or creates the relation stored under the name as given. A new entry gets the
		/// upper-cased name as userName and the given player type. Returns null when the model or
		/// its map does not exist yet.
		/// </summary>
		DiplomacyRelationInfo relationshipByName(string name, PlayerType playerType) 
		{ 
			if (_model == null || _model.relationshipMap == null)
				return null;

			var key = name;
			if(_model.relationshipMap.ContainsKey(key) == false)
			{
				var relation = new DiplomacyRelationInfo(key);
				relation.userName = key.ToUpper();				
				relation.playerType = playerType;
				relation.name = name;
				_model.AddRelationship(key, relation);
			}
			return _model.relationshipMap[key];			
		}

		void getOortData()
		{
			// The reply is handled asynchronously by OnOortDataUpdated.
			OortService.instance.OortGetData().AddResponder<Response>(OnOortDataUpdated);
		}

		/// <summary>
		/// Own bases are answered by the diplomacy service. For another player's base the list is
		/// built from its espionage activities: each entry reuses the base from the map when
		/// present, otherwise a new base is built from the activity's command data. Either way it
		/// carries the activity's spy count. Returns null for a null base or one without
		/// activities.
		/// </summary>
		public List<DiplomacyBaseInfo> getAllBasesWithMySpiesFromBase(DiplomacyBaseInfo baseInfo)
		{
			if (baseInfo == null)
				return null;
			if (baseInfo.IsOwn)
				return DiplomacyService.instance.getAllBasesWithMySpiesFromBase(baseInfo);
			if (baseInfo.espionageActivities == null)
				return null;
			var result = new List<DiplomacyBaseInfo>();
			foreach (var activity in baseInfo.espionageActivities)
			{
				var playerName = activity.playerName;
				DiplomacyBaseInfo info;
				if (_model.relationshipMap.ContainsKey(playerName) && _model.relationshipMap[playerName].isExistBase(activity.baseInfo.id))
					info = _model.relationshipMap[playerName].baseById(activity.baseInfo.id);
				else
				{
					var relation = new DiplomacyRelationInfo(activity.playerName);
					relation.playerType = activity.playerType;
					relation.name = activity.playerName;
					relation.userName = playerName.ToUpper();				
					info = new DiplomacyBaseInfo(activity.baseInfo.commandData);
					info.setSpies(activity.spies);
					relation.ApplyBase(info);
				}
				info.setSpies(activity.spies);
				result.Add(info);
			}
			return result;
		}
		
		/// <summary>
		/// Accepts a plain BaseInfo as well; if it is not a DiplomacyBaseInfo it is looked up among
		/// the player's own bases by id. The model is updated before the radar, star map and
		/// navigation are told, so they read the new selection.
		/// </summary>
		public void OnBaseSelected(BaseInfo baseInfo)
		{
			model.currentBase = baseInfo as DiplomacyBaseInfo;
			if (model.currentBase == null && baseInfo is BaseInfo)				
				model.currentBase = myBaseById(baseInfo.id);
			OortUIStrategy uIStrategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();
			if (uIStrategy != null)
				uIStrategy.selectBaseOnAsteroidsPanel(model.currentBase);
			model.allBasesWithMySpies = getAllBasesWithMySpiesFromBase(model.currentBase);
			// Only own bases are forwarded to BaseModel as the game's selected base.
			if (model.currentBase != null && model.currentBase.relationship.relationship == DiplomacyRelationship.OWN)
				BaseModel.SelectBase(model.currentBase.id);
			updateEspionageStatistics();
			_radarController.OnBaseSelected(model.currentBase);
			_starMapController.OnBaseSelected(model.currentBase);
			_navigationController.calculateOortDistanceState(true);

			// The alerts below need a base; a null selection still clears the model and
			// sub-controllers above.
			if (baseInfo == null)
				return;
			// A disabled own or allied starbase shows an alert once the pop-ups are ready.
			if (baseInfo.IsOwn && !BasesService.instance.CurrentStarBase.enabled)
				GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showAlertWithMessageKey("STARBASE_IS_ENABLE"));
			else if (!baseInfo.IsOwn && model.currentBase.starBase != null && !model.currentBase.starBase.enabled)
				GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showAlertWithMessageKey("ALLY_STARBASE_IS_ENABLE"));
		}

		/// <summary>
		/// Null and EMPTY bases are ignored.
		/// </summary>
		public void OnBaseSelectedFromEspionage(DiplomacyBaseInfo baseInfo)
		{
			if (baseInfo == null)
				return;
			if (baseInfo.Type == BasesConfig.BaseType.EMPTY)
				return;

			OnBaseSelected(baseInfo);

			// Sometimes the asteroid belt doesn't contain the asteroid. So, we just rotate Kuiper camera on base coordinates.
			var view = OortView2.Instance.GetView(baseInfo, baseInfo.relationship.getUserName);
			if (view != null)
				OortView2.Instance.SetSelectedObject(view, OortView2.Instance.CameraState);
			else
			{
				// With no view for the base, the camera goes to the Oort distance state and, after
				// 1.5 seconds, highlights and rotates to the base location.
				OortView2.Instance.SetSelectedObject(OortView2.Instance.SelectedObject, OortCameraController.DistanceState.Oort);
				MonoBehaviourInstance.ExecuteAfterDelay(1.5f, () =>
				{
					OortHighlightManager.Instance.HighlightedPos = baseInfo.Location;
					OortView2.Instance.RotateToLocation(baseInfo.Location);
				});
			}
		}
		
		/// <summary>
		/// Rebuilds the current player's entry: marks it OWN, replaces its lords with a new list
		/// copied from the player's own lords, and applies the bases from BasesService. Nothing
		/// happens without a current user.
		/// </summary>
		private void updateOwnBasesMap()
		{
			if (!AppUtils.isExistCurrentUser)
				return;
			DiplomacyRelationInfo relationInfo = relationshipByName(PlayerModel.CurrPlayer.Name, PlayerType.USER);
			if (relationInfo == null)
				return;
			relationInfo.userName = PlayerModel.CurrPlayer.Name;
			relationInfo.relationship = DiplomacyRelationship.OWN;
			relationInfo.lords = new List<LordInfo>();
			foreach (var lord in PlayerModel.CurrPlayer.OwnLordsArray)
				relationInfo.lords.Add(lord);
			relationInfo.ApplyBases(BasesService.instance.Bases);
		}
		
		/// <summary>
		/// Syncs the map with the diplomacy service. OWN and TRADE_STATION entries are always kept,
		/// NEUTRAL ones are kept in a nube Oort, and AI ones are kept while the service has no
		/// relation for them. Every other entry is removed unless the service still returns it.
		/// Each returned relation is merged in, and fresh Oort data is requested at the end.
		/// </summary>
		private void updateDiplomacy()
		{
			if(OortService.instance == null)
				return;
			var oortIsNube	= OortService.instance.isMyOorRadiusIsNube;
			var removeRelationCandidatesKey = new HashSet<string>();
			
			foreach (var diplomacyRelationInfo in _model.relationshipMap.Values)
			{
				if (diplomacyRelationInfo.relationship == DiplomacyRelationship.OWN || 
				    diplomacyRelationInfo.relationship == DiplomacyRelationship.TRADE_STATION)
					continue;
				if (oortIsNube && diplomacyRelationInfo.relationship == DiplomacyRelationship.NEUTRAL)
					continue;
				if (diplomacyRelationInfo.relationship == DiplomacyRelationship.AI && 
				!DiplomacyService.instance.isExistRelation(diplomacyRelationInfo.userName))
					continue;
				// Candidates are collected first and removed after both loops, because the map is
				// being enumerated here.
				removeRelationCandidatesKey.Add(diplomacyRelationInfo.userName);
			}
			foreach (var relationInfo in DiplomacyService.instance.getAllRelations)
			{
				removeRelationCandidatesKey.Remove(relationInfo.userName);
				mergeRealtionshipWithMap(relationInfo);
			}
			foreach (var removeUserName in removeRelationCandidatesKey)
			{
				_model.RemoveRelationship(removeUserName);
			}
			getOortData();
		}

		private void OnGetLords()
		{
			updateOwnBasesMap();
		}
		
		/// <summary>
		/// An incoming relation replaces the stored one, but keeps the stored lords when it brings
		/// none.
		/// </summary>
		private void mergeRealtionshipWithMap(DiplomacyRelationInfo relationship)
		{
			if (!_model.relationshipMap.ContainsKey(relationship.userName))
			{
				_model.AddRelationship(relationship.userName, relationship);
				return;
			}
			DiplomacyRelationInfo savedInfo	= _model.relationshipMap[relationship.userName];
			relationship.lords	= (relationship.lords == null || relationship.lords.Count == 0 ? savedInfo.lords : relationship.lords);
			relationship.updateLords();
			
			// Removing before adding replaces the entry under the same key.
			_model.RemoveRelationship(relationship.userName);
			_model.AddRelationship(relationship.userName, relationship);
		}
		
		private void OnLoadBases()
		{
			updateOwnBasesMap();
			model.filterFlag = model.filterFlag;
			updateBases();
			updateEspionageStatistics();
		}
		
		private void OnDiplomacyChange()
		{
			updateDiplomacy();
			model.filterFlag = model.filterFlag;
			updateBases();
			updateEspionageStatistics();
			model.allBasesWithMySpies = getAllBasesWithMySpiesFromBase(model.currentBase);
		}
		
		private void OnClearAccount()
		{
			// After an account wipe the map is emptied, bases are reloaded and monitoring is
			// restarted so fresh data arrives.
			_model.ClearRelationships();
			updateBases();
			AppService.BaseService.LoadBaseDatas(null);
			OortService.instance.stopMonitoring();
			OortService.instance.startMonitoring();
		}
		
		private void OnCloseOort()
		{
		}

		/// <summary>
		/// Each entry in the reply's data array is a user with optional lords and bases. Unknown
		/// players are registered and get a neutral relation. Per user, only up to MaxNubesInKuiper
		/// bases are passed to OortModel2: with a limit of 3, a user with 5 bases contributes 3.
		/// The count restarts for each user.
		/// </summary>
		void OnOortDataUpdated(Response response)
		{
			if(_model == null || _model.relationshipMap == null)
				return;

			var oneOorHasLive = false;
			foreach (CommandData userDiplomacyInfo in response.data.GetArray("data"))
			{
				// Usernames are upper-cased before lookup, so keys from this reply are always
				// upper case.
				var userName = userDiplomacyInfo.GetString("username").ToUpper();
				if (PlayerModel.GetPlayer(userName) == null)
					PlayerModel.AddPlayer(userName, DiplomacyService.GetPlayerTypeFromName(userName) == PlayerType.ALIEN, false);
				if (!_model.relationshipMap.ContainsKey(userName))
				{
					DiplomacyRelationInfo relation = new DiplomacyRelationInfo(userName);
					relation.userName = userName.ToUpper();
					relation.relationship = DiplomacyRelationship.NEUTRAL;
					_model.AddRelationship(userName, relation);
				}
				DiplomacyRelationInfo info = _model.relationshipMap[userName];
				if (userDiplomacyInfo.ContainsKey("lords"))
					info.lords = HangarInfo.ParseLords(userDiplomacyInfo, userName);
				if (userDiplomacyInfo.ContainsKey("bases"))
					info.ApplyBases(userDiplomacyInfo.GetArray("bases"), false);
				info.updateLords();

				int nubeCount = 0;

				foreach (var diplomacyBaseInfo in info.diplomacyBases)
				{
					OortModel2.Instance.CreateOrUpdateBase(info.getUserName, diplomacyBaseInfo.id, string.Empty, diplomacyBaseInfo);
					oneOorHasLive = true;
					nubeCount++;
					if(nubeCount >= OortCloudConfig.Instance.MaxNubesInKuiper)
						break;
				}
			}
			model.filterFlag = model.filterFlag;
			// The own entry is rebuilt after the reply is merged, then the selection is refreshed;
			// the nube notice is sent only if at least one base was passed on.
			updateOwnBasesMap();
			updateBases();
			model.allBasesWithMySpies = getAllBasesWithMySpiesFromBase(model.currentBase);
			if(oneOorHasLive)
				OortView2.Instance.OnNubesReceived();
		}

		/// <summary>
		/// Statistics are filled only for an own base; any other selection stores an object with
		/// access off. Spies on enemy bases are the total sent from the base minus those still in
		/// missions, floored at 0: a total of 5 with 2 in missions gives 3, and with 7 in missions
		/// gives 0.
		/// </summary>
		private void updateEspionageStatistics()
		{
			var info = model.currentBase;
			var statistic = new EspionageBaseStatistics();
			statistic.isAccess = info != null && info.relationship.relationship == DiplomacyRelationship.OWN;
			if (!statistic.isAccess)
			{
				model.espionageStatistics = statistic;
				return;
			}
			statistic.spiesOnBase = BasesService.instance.getSpiesOnBase(info.id);
			statistic.spiesSendingInMission = BasesService.instance.getSpiesInMissionForBase(info.id);
			statistic.spiesOnEnemyBases = Mathf.Max(0, DiplomacyService.instance.getMyTotalSpiesFromBase(info.id) - statistic.spiesSendingInMission);
			statistic.spyLots = Mathf.Max(0, BasesService.instance.getRealMaxCapacityByBase(info.id, EntityCategory.People));
			model.espionageStatistics = statistic;
		}

		/// <summary>
		/// Runs only when science storage is loaded, the player is not an own nube, and the Oort
		/// radius is a nube one. It then clears the selection and drops every entry that is neither
		/// OWN nor a USER relation in the diplomacy service. Bases are reloaded afterwards.
		/// </summary>
		private void updateIsNubeBases()
		{
			if(ScienceService.instance.Storage == null || ScienceService.instance.isOwnNube || !OortService.instance.isMyOorRadiusIsNube)
				return;
			model.currentBase = null;
			var removeRelationCandidates = new List<string>();
			foreach (var relationInfo in _model.relationshipMap.Keys)
			{
				// Removals are deferred to the next loop because the map's keys are being
				// enumerated here.
				if (DiplomacyService.instance.getRelation(relationInfo, PlayerType.USER) != null ||
					_model.relationshipMap[relationInfo].relationship == DiplomacyRelationship.OWN)
					continue;
				removeRelationCandidates.Add(relationInfo);
			}
			foreach (var removeCandidate in removeRelationCandidates)
			{
				_model.RemoveRelationship(removeCandidate);
			}
			AppService.BaseService.LoadBaseDatas(null);
			_model.isOwnNube = ScienceService.instance.isOwnNube;
		}

		/// <summary>
		/// Moves the entry from the old name to the new one. The key keeps the new name as given,
		/// while userName is upper-cased.
		/// </summary>
		private void OnProfileChangeName(string oldName, string newUserName, bool isOwn)
		{
			if (!_model.relationshipMap.ContainsKey(oldName))
				return;
			var relationship = _model.relationshipMap[oldName];
			relationship.userName = newUserName.ToUpper();
			_model.RemoveRelationship(oldName);
			_model.AddRelationship(newUserName, relationship);
		}

		/// <summary>
		/// Restores the filter saved by saveFilterFlag, always without the Grid bit: a stored value
		/// with Grid set returns with only its other bits.
		/// </summary>
		private void loadFilters()
		{
			if (!PlayerPrefs.HasKey("FilterOortGridKey"))
				return;
			var preference = PlayerPrefs.GetInt("FilterOortGridKey");
			preference &= ~(int)FilterOortBasesFlags.Grid;
			model.filterFlag = (FilterOortBasesFlags)preference;
		}

		/// <summary>
		/// Public refresh that rebuilds the own entry and then reselects a base.
		/// </summary>
		public void UpdateOortView()
		{
			updateOwnBasesMap();
			updateBases();
		}
	}
}
