/*
 * Keeps one shared base model for the base on screen and runs the login, base-data load and logout
 * sequences around it. Server base payloads arrive in DeserializeBasesData, either through the
 * OnLoadBaseData subscription or directly from OnRerverReadyReceived. On a ServerReady command
 * that method runs OnLogin before the player exists, OnLoginAfterPlayerCreated once it does, and
 * OnLoginAfterBasesCreated at the end, with the player's buff changes batched throughout. Update
 * polls once per second and sends a sync when the server-announced deadline passes;
 * OnNextUpdateTimeReceived sets a new deadline and re-arms it. Most figures are read through
 * BaseView2's shown player and shown base rather than from fields here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.InternalMail;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Clean;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Battle;
using AstroLords.Quests;
using AstroLords.Premium;
using AstroLords.Shop;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Notifications;
using AstroLords;
using AstroLords.UI;
using AstroLords.UI.DailyPrize;
using Assets.Scripts.Datatypes;
using AstroLords.AccountSettings;
using AstroLords.Generals;
using AstroLords.UI.Oort;
using LitJson;
using AstroLords.News;
using AstroLords.Clans;
using Assets.Scripts.Client;
using Assets.Scripts.Utilities;


namespace Assets.Scripts.Base.Logic
{

	[Obsolete]
	public class BaseModel : Observable, IBaseSoundSource
	{
		/// <summary>
		/// Maps a server command to a handler taking a building id and the building data.
		/// UpdateBaseDataFromServerCommand calls it and stops early when it returns false. It is
		/// filled only in the private constructor, and BuildBuilding is the one entry.
		/// </summary>
		private readonly Dictionary<ServerCommand, Func<long, CommandData, bool>> _baseDataUpdaters;
		private Dictionary<EntityType, int> _entityItemsAmount = new Dictionary<EntityType, int>();
		private long _lastSpoilTime;

		private long _baseId;
		private int _baseIndex;
		private string _name;
		private int _mineralsGenerationPerHour;
		/// <summary>
		/// Written only through IsInBaseSceneAndLoaded, whose setter ignores writes made outside
		/// the "base" scene.
		/// </summary>
		private static bool _isInBaseSceneAndLoaded = false;
		/// <summary>
		/// Set by Update once it has sent a request for the current deadline, which makes
		/// RemainingTicksToNextLoadbaseData report long.MaxValue so no second request goes out.
		/// OnNextUpdateTimeReceived clears it.
		/// </summary>
		private static bool _loadBaseDataRequestSent = false;
		private BaseLocationInfo _locationInfo;

        /// <summary>
        /// Builds the singleton. It subscribes to load-base-data only when firstLoad is still false
        /// and the scene is "base", or is "loading" with "base" as its target. Only this
        /// constructor hooks OnNextUpdateTimeReceived, so only the singleton tracks the update
        /// deadline.
        /// </summary>
        private BaseModel(BaseType baseType)
        {
            Type = baseType;

		    _baseDataUpdaters = new Dictionary<ServerCommand, Func<long, CommandData, bool>>
			{
				{ServerCommand.BuildBuilding, BuildBuildingOnShownBase}
			};
		    // && binds tighter than ||, so this reads: scene is "base", or scene is "loading" and
		    // its target is "base".
		    if (!firstLoad && (Scene.CurrentScene == "base" || Scene.CurrentScene == "loading" && LoadingSceneController.Instance.LoadingSceneName == "base"))
			{
				SubscribeToLoadBaseData();
                UnityEngine.Debug.Log("first BaseModel ctor");
				firstLoad = true;
			}

			NetworkCommandsProcessor.Instance.OnNextUpdateTimeReceived += OnNextUpdateTimeReceived;
		}

		/// <summary>
		/// Constructor for subclasses: it stores the identity fields and marks firstLoad true, but
		/// subscribes to no network events.
		/// </summary>
		protected BaseModel(BaseType baseType, long baseId, int baseIndex, string name)
		{
			Type = baseType;
			_baseId = baseId;
			_name = name;
			_baseIndex = baseIndex;
			firstLoad = true;
		}

		/// <summary>
		/// long.MinValue means no deadline has been received yet. RemainingTicksToNextLoadbaseData
		/// treats it, like long.MaxValue, as never due.
		/// </summary>
		private static long _nextUpdateTimeForBaseData = long.MinValue;
		
		/// <summary>
		/// Created during static initialization, so the private constructor reads Scene and
		/// NetworkCommandsProcessor.Instance the first time this class is touched.
		/// </summary>
		private static readonly BaseModel SingletonInstance = new BaseModel(BaseType.MAIN_DEFAULT);

        public event Action OnFinishConveyor;

		public event Action OnBaseDataUpdated;

		public static event Action OnDestroySound;

		public static event Action OnStartBuildSound;

		#region IBaseSoundSource implementation

		/// <summary>
		/// These explicit interface events forward to static events, on this class or on other
		/// classes. Subscribing through IBaseSoundSource on any instance therefore attaches to the
		/// same shared event.
		/// </summary>
		event Action IBaseSoundSource.OnBuildingStarted
		{
			add { OnStartBuildSound += value; }
			remove { OnStartBuildSound -= value; }
		}

		event Action IBaseSoundSource.OnStartConveyor
		{
			add { BaseClient.OnStartConveyourSound += value; }
			remove { BaseClient.OnStartConveyourSound -= value; }
		}

		event Action IBaseSoundSource.OnBuildingDestoyed
		{
			add { OnDestroySound += value; }
			remove { OnDestroySound -= value; }
		}

		event Action IBaseSoundSource.OnBuildingFinished
		{
			add { BuildingStateVisualizationController.OnBuildingFinished += value; }
			remove { BuildingStateVisualizationController.OnBuildingFinished -= value; }
		}

		#endregion

		public static long GetBaseIdByInd(int ind)
		{
			return BaseView2.ShownPlayer.GetBaseIdByIndex(ind);
		}

		/// <summary>
		/// Returns 0 when no base is shown, so DeserializeBasesData then fills the singleton from
		/// the first entry.
		/// </summary>
		public static int CurrentIndexBase
		{
			get
			{
				if (BaseView2.ShownBase == null)
				{
					return 0;
				}

				return BaseView2.ShownBase.Index;
			}
		}

        /// <summary>
        /// Interval, in seconds, between the deadline checks in Update.
        /// </summary>
        private static float OneSec = 1;
		public static int CurrentDisIndex = 0;

		public static PremiumServicesModel PremiumServices { get; private set; }

		/// <summary>
		/// The model is created once and kept across later logins. The controller is re-initialised
		/// and premium buffs are re-added on every call. It reads PlayerModel.CurrPlayer.Id, so it
		/// runs only after the player has been created.
		/// </summary>
		private static void InitPremiumServices(CommandData data)
		{
			if (PremiumServices == null)
			{
				PremiumServices = new PremiumServicesModel();
			}
			PremiumServicesController.Instance.Initialize(data);
			BuffsController.AddAllPremiumServicesBuffs(PlayerModel.CurrPlayer.Id);
		}

		public double MineralsIncome { get; private set; }

		public BaseType Type { get; private set; }
		
		public static bool IsInBaseSceneAndLoaded
		{
			get { return _isInBaseSceneAndLoaded; }
			// Writes outside the "base" scene are dropped, so the flag keeps its old value there.
			private set
			{
				if (Scene.CurrentScene == "base")
				{
					_isInBaseSceneAndLoaded = value;
				}
			}
		}

		
		/// <summary>
		/// PeopleTotal, Minibots and Microchips count items on this model's BaseId.
		/// EnergyGeneration and ResearchPoinsGeneration read whichever base BaseView2 currently
		/// shows.
		/// </summary>
		public int PeopleTotal
		{
			get { return BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(EntityCategory.People, BaseId); }
		}
		
		public int Minibots
		{
			get { return BaseView2.ShownPlayer.EntitiesCount(EntityType.Minibot, BaseId); }
		}

		public int Microchips
		{
			get { return BaseView2.ShownPlayer.EntitiesCount(EntityType.Microchip, BaseId); }
		}

		public int EnergyGeneration
		{
			get { return BaseView2.ShownBase.EnergyGeneration; }
		}

		public static int ResearchPoinsGeneration
		{
			get { return BaseView2.ShownBase.ScienceGeneration; }
		}

		public int BaseIndex {
			get { return _baseIndex; }
		}

		public long BaseId { get { return _baseId; } }

		public string BaseName
		{
			get { return _name; }
			// Any rename refreshes the asteroid selection panel right away.
			set
			{
				_name = value;
				AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
			}
		}

		public bool OurBase { get; private set; }

		/// <summary>
		/// Static flag shared by every instance and set by both constructors. Only the private
		/// constructor reads it, to decide whether to subscribe.
		/// </summary>
		private static bool firstLoad
		{
			get
			{
				return _firstLoad;
			}
			set
			{
				_firstLoad = value;
			}
		}

		/// <summary>
		/// Always the one singleton, whichever base is shown. SelectBase notifies its observers
		/// when the shown base changes.
		/// </summary>
		public static BaseModel ShownBaseModel
		{
			get
			{
				return SingletonInstance;
			}
		}

		/// <summary>
		/// Judges the shown base's access level, not this instance's data.
		/// </summary>
		public bool BelongsToPlayer
		{
			get
			{
				return BaseView2.ShownBase.AccessLevel >= global::AstroLords.Domain.Missions.Result.ObtainedAccessLevel.BUILDINGS;
			}
		}

        /// <summary>
        /// Finds the general by id on the shown player and updates it in place. An unknown id is
        /// logged and ignored; no general is added.
        /// </summary>
        public static void UpdateGeneral(LordInfo updatedLordInfo)
        {
			var selectedLord = BaseView2.ShownPlayer.GetGeneralById(updatedLordInfo.Id);
			if (selectedLord == null)
			{
				UnityEngine.Debug.LogError("BaseModel.UpdateGeneral failed - old general not found");
				return;
			}
			selectedLord.UpdateFrom(updatedLordInfo);
		}

		public static int BasesCount
		{
			get
			{
				return BaseView2.ShownPlayer.BasesCount;
			}
		}

		public static long NextUpdateTimeForBaseData
		{
			get { return _nextUpdateTimeForBaseData; }
		}

		private static string _nextUpdateTimeReason;

		public static string NextUpdateTimeForBaseDataReason
		{
			get { return _nextUpdateTimeReason; }
		}
		
		/// <summary>
		/// Subscribes first so later LoadBaseData pushes are handled, then processes this
		/// ServerReady payload directly.
		/// </summary>
		public static void OnRerverReadyReceived(CommandData data)
		{
			SubscribeToLoadBaseData();
			BaseModel.DeserializeBasesData(data);
		}
		private static bool _subscribedToLoadbaseData;
		/// <summary>
		/// The flag makes repeat calls no-ops, so the handler is never attached twice and a payload
		/// is never deserialized twice.
		/// </summary>
		public static void SubscribeToLoadBaseData()
		{
			if (_subscribedToLoadbaseData)
				return;
			_subscribedToLoadbaseData = true;
			NetworkCommandsProcessor.Instance.OnLoadBaseData += BaseModel.DeserializeBasesData;
		}
		/// <summary>
		/// Clears the flag so the next SubscribeToLoadBaseData attaches the handler again.
		/// </summary>
		public static void UnsubscribeFromLoadBaseData()
		{
			_subscribedToLoadbaseData = false;
			NetworkCommandsProcessor.Instance.OnLoadBaseData -= BaseModel.DeserializeBasesData;
		}

		public BaseLocationInfo locationInfo
		{
			get { return _locationInfo; }
		}

		/// <summary>
		/// Example: with a deadline of 1000 and a server tick of 940 this gives 60. Once the tick
		/// reaches 1000 the result is 0 or less, and Update sends a request.
		/// </summary>
		public static long RemainingTicksToNextLoadbaseData
		{
			get
			{
				if (_loadBaseDataRequestSent || NextUpdateTimeForBaseData == long.MinValue || NextUpdateTimeForBaseData == long.MaxValue)
				{
					return long.MaxValue;
				}

				return NextUpdateTimeForBaseData - AppGlobalVariables.ServerTick;
			}
		}
		
		private static float _timeToUpdate;

		/// <summary>
		/// Called every frame. It checks at most once per OneSec and skips while in battle or while
		/// another player's bases are shown (names differ). A deadline with reason
		/// "ScienceStorageController" sends only anticipate-notifications; any other reason sends a
		/// full sync. Either way the sent flag blocks repeats until a new deadline arrives.
		/// </summary>
		public static void Update()
		{
			if (!LoggedIn)
			{
				return;
			}
			// _timeToUpdate starts at 0, so the first call after login goes straight on to the
			// check.
			_timeToUpdate -= UnityEngine.Time.deltaTime;
			if (_timeToUpdate > 0)
			{
				return;
			}
			_timeToUpdate = OneSec;
			if (BattleClient.BattleEntered || PlayerModel.CurrPlayer.Name != BaseView2.ShownPlayer.Name)
			{
				return;
			}
			if (RemainingTicksToNextLoadbaseData <= 0)
			{
				if (NextUpdateTimeForBaseDataReason != "ScienceStorageController")
				{
					SyncCommand.Send();
				}
				else
				{
					SyncCommand.SendAnticipateNotifications();
				}
				_loadBaseDataRequestSent = true;
			}
		}
        
        private static bool _loggedIn;

        /// <summary>
        /// Stores the server's next deadline and its reason, and clears the sent flag so this
        /// deadline can trigger one request.
        /// </summary>
        private void OnNextUpdateTimeReceived(long timestamp, string reason)
		{
			_nextUpdateTimeForBaseData = timestamp >= long.MaxValue ? long.MaxValue : timestamp;
			_nextUpdateTimeReason = reason;
			_loadBaseDataRequestSent = false;
		}

		public static void SoundRemoveBuilding()
		{
			if (OnDestroySound != null)
			{
				OnDestroySound();
			}
		}

		private void RemoveAllBuildings()
		{
			BuildingStateVisualizationController.RemoveAll();
		}

		/// <summary>
		/// Virtual so subclasses can replace how a single base entry is read. The default copies
		/// fields through DoDeserializeBaseData.
		/// </summary>
		public virtual void DeserializeBaseData(CommandData data, long playerId)
		{
			DoDeserializeBaseData(data, playerId);
		}

		/// <summary>
		/// Building views are rebuilt only in the "base" scene and when the UI strategy shows
		/// bases. The selection panel is refreshed in every case.
		/// </summary>
		public void ShowBase()
		{
			if (Scene.CurrentScene == "base" && AppGlobalVariables.getUIStrategy.isShowBase)
			{
				BaseView2.ShownBaseAsteroidModel.UpdateBuildingViews();
			}
			AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
		}

		private static int LastIndexBase;
		public static Action OnBaseSelected;
		public static Action OnLoadBases;
		/// <summary>
		/// An id the shown player does not own is ignored. The shown base must change first,
		/// because CurrentIndexBase reads the index from it.
		/// </summary>
		public static void SelectBase(long id)
		{
			if (BaseView2.ShownPlayer.GetBaseModel(id) == null)
			{
				return;
			}
			BaseView2.SetShownBase(id);
			LastIndexBase = CurrentIndexBase;
			if (OnBaseSelected != null)
			{
				OnBaseSelected();
			}
			ShownBaseModel.NotifyObservers();
		}
		
		/// <summary>
		/// Reads only the "resources" subtree of the command data.
		/// </summary>
		public static void UpdateUserStorageFromCommandData(CommandData data, bool updateIdentifyables, long baseId, long playerId)
		{
			BaseModelDeserializer.DeserializeResources(data.GetCommandData("resources"), updateIdentifyables, baseId, playerId);
		}
		
		/// <summary>
		/// Handles both ServerReady and LoadBasesData payloads. It returns early when the shown
		/// player is an alien, when the payload is partial, or when success is false; in the last
		/// case the server's error key is shown as an alert.
		/// </summary>
		private static void DeserializeBasesData(CommandData data)
		{
			if (BaseView2.ShownPlayer != null && BaseView2.ShownPlayer.IsAlien)
			{
				return;
			}

			if (data.ContainsKey("isPartial") && data.GetBool("isPartial"))
			{
				return;
			}

			if (!data.GetBool("success"))
			{
				UnityEngine.Debug.LogError("success == false, from server when trying to get a base data.");
				PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
				return;
			}

			CommandData c;

			// Stays empty unless personalData carries a name, which is uppercased.
			string name = string.Empty;

            if(data.ContainsKey("personalData"))
            {
                c = data.GetCommandData("personalData");
                if (c != null)
                    name = c.GetString("name").ToUpper();
            }
			
			// On ServerReady, OnLogin runs before the player model exists; it resets PlayerModel
			// with this name.
			ServerCommand cmd = (ServerCommand)data.GetInt("cmd");
			if (cmd == ServerCommand.ServerReady)
			{
				OnLogin(data, name);
			}

			// LoadBasesData refreshes whichever player is being shown, reusing that player's name.
			// Nothing happens if no player is shown.
			if (cmd == ServerCommand.LoadBasesData)
			{
				if (BaseView2.ShownPlayer == null)
				{
					return;
				}
				name = BaseView2.ShownPlayer.Name;
			}

			PlayerModel player = PlayerModel.GetPlayer(name);
			long serverTick = data.GetLong("servt");
			// For a refresh, the player already exists, so the buff batch opens before the update.
			// On ServerReady the batch opens only after creation, below. EndBuffsBatchChange near
			// the end closes either one.
			if (cmd != ServerCommand.ServerReady)
			{
				BuffsController.StartBuffsBatchChange(PlayerModel.GetPlayer(BaseView2.ShownPlayer.Name).Id);
			}
			PlayerModelDeserializer.CreateOrUpdatePlayer(name, data, serverTick, cmd == ServerCommand.ServerReady);
			var playerId = BaseView2.ShownPlayer.Id;

			if (cmd == ServerCommand.ServerReady)
			{
				BuffsController.StartBuffsBatchChange(playerId);
				OnLoginAfterPlayerCreated(data);
			}
			OortModel2.UpdateObservedRadars();

			int oldBasesCount = BasesCount;
			BasesService.instance.ClearBases();

			ArrayList bases = data.GetArray("bases");

			// Only logged. Example: with 2 bases and index 2, no entry matches in the loop below
			// and the singleton keeps its old data.
			if (CurrentIndexBase < 0 || CurrentIndexBase >= bases.Count)
			{
				UnityEngine.Debug.LogError("Wrong CurrentIndexBase=" + CurrentIndexBase + ", bases in loadbasedata count=" + bases.Count);
			}

			// First pass: only the entry at CurrentIndexBase goes into the singleton, which is
			// then marked OurBase.
			int index = -1;
			foreach (CommandData baseData in bases)
			{
				index++;
				if (CurrentIndexBase != index)
				{
					continue;
				}

				SingletonInstance.DeserializeBaseData(baseData, BaseView2.ShownPlayer.Id);
				SingletonInstance.OurBase = true;
			}
            
			// Second pass: entries are paired by position with the player's existing base at the
			// same index. Id, index, name, type and location come from that existing model, and
			// only the rest from baseData. This needs the player, just updated above, to have a
			// base for every index.
			int i = 0;
			foreach (CommandData baseData in bases)
			{
				var oldBase = BaseView2.ShownPlayer.GetBaseModel(BaseView2.ShownPlayer.GetBaseIdByIndex(i++));
				var location = new BaseLocationInfo(oldBase.Location.Longitude, oldBase.Location.Latitude);
				BasesService.instance.AddBase(baseData, oldBase.Id, playerId, oldBase.Index, oldBase.Name, oldBase.Type, location);
			}

			IsInBaseSceneAndLoaded = true;
            DeserializeGenerals(data, playerId, true);
			
			// Keeps the current selection if that base still exists, otherwise falls back to the
			// base at index 0.
			long selectedBaseId = BaseView2.ShownBaseId;

			if (BaseView2.ShownPlayer.GetBaseModel(selectedBaseId) == null)
			{
				selectedBaseId = BaseView2.ShownPlayer.GetBaseIdByIndex(0);
			}

			BaseView2.SetShownBase(selectedBaseId);

			if (OnLoadBases != null)
			{
				OnLoadBases();
			}
			AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
			BuildingStateVisualizationView.Instance.Show();
			AsteroidMovementView.UpdateInstanceView();
			BuffsController.UpdateBuffs(playerId);
			BuffsController.EndBuffsBatchChange(playerId);
			// Runs last because it registers observers on CurrPlayer's resources, which exist only
			// now.
			if (cmd == ServerCommand.ServerReady)
			{
				OnLoginAfterBasesCreated(data);
			}
		}
        
        public static void DeserializeGenerals(CommandData data, long playerId)
        {
			DeserializeGenerals(data, playerId, false);
        }

	    /// <summary>
	    /// Unknown players skip the generals update, but the hire popup check still runs. The popup
	    /// appears only in the "base" scene and only when requested.
	    /// </summary>
	    public static void DeserializeGenerals(CommandData data, long playerId, bool showHireFirstGeneralPopup)
	    {
			var player = PlayerModel.GetPlayer(playerId);
			if (player != null)
				PlayerModelDeserializer.UpdateGenerals(player, data);
			if (Scene.CurrentSceneName == "base" && showHireFirstGeneralPopup)
				CaptainsPanel.ShowHireFirstGeneralPopupIfNeeded();
        }

		/// <summary>
		/// On failure it shows the error key and stops. When a "building" is present, the command
		/// must have a registered updater and that updater must return true, or OnBaseDataUpdated
		/// is not raised. Without a building, the event fires directly.
		/// </summary>
		public void UpdateBaseDataFromServerCommand(CommandData commandData, ServerCommand serverCommand)
		{
			if (!commandData.GetBool("success"))
			{
				UnityEngine.Debug.LogError("success == false, from server when trying to update a base data.");
				PopUpController.Instance.showAlertWithMessageKey(commandData.GetString("error"));
				return;
			}
			int id = 0;
			if (commandData.ContainsKey("building"))
			{
				var building = commandData.GetCommandData("building");
				id = building.GetInt("id");
				if (!_baseDataUpdaters.ContainsKey(serverCommand))
				{
					return;
				}
				if (!_baseDataUpdaters[serverCommand](id, building))
				{
					return;
				}
			}

			if (commandData.ContainsKey("building"))
			{
				BuildingStateVisualizationController.UpdateStateVisualizations();
			}
			if (OnBaseDataUpdated != null)
				{ OnBaseDataUpdated(); }
		}
		
		private void SubtractBuildingPriceOnClient(CommandData buildBuildingResponseData)
		{
			var bData = buildBuildingResponseData.GetCommandData("building");
			var buildingType = (EntityType)bData.GetInt("buildingType");
			var price = BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(buildingType, 0, ProcessType.CONSTRUCTION).Price;
			price.SubtractFromPlayer(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
		}

		/// <summary>
		/// Ignores both arguments. It plays the build sound, refreshes the shown base's building
		/// views and always reports success.
		/// </summary>
		private bool BuildBuildingOnShownBase(long buildingId, CommandData buildingData)
		{
			if (OnStartBuildSound != null)
			{
				OnStartBuildSound();
			}
			BaseView2.ShownBaseAsteroidModel.UpdateBuildingViews();
			return true;
		}

		/// <summary>
		/// Location is taken from movementStorage when that key exists, otherwise from the top
		/// level. expireAt defaults to 0 when absent. Resources are read with updateIdentifyables
		/// false, and observers are notified last.
		/// </summary>
		private void DoDeserializeBaseData(CommandData baseData, long playerId)
		{
            _baseId = baseData.GetInt("id");
            _baseIndex = baseData.GetInt("index");
			_name = baseData.GetString("name");
			var location = baseData.ContainsKey("movementStorage") ? baseData.GetCommandData("movementStorage").GetCommandData("location") : baseData.GetCommandData("location");
			_locationInfo = new BaseLocationInfo(location);
			Type = (BaseType)baseData.GetInt("type");
			this.expireAt = baseData.ContainsKey("expireAt")
					? baseData.GetLong("expireAt")
					: 0;

			BaseModelDeserializer.DeserializeResources(baseData.GetCommandData("resources"), false, _baseId, playerId);
			NotifyObservers();
		}

		/// <summary>
		/// Clears every building visualization and tries to drop the loaded flag; outside the
		/// "base" scene the flag is kept.
		/// </summary>
		public void ResetBuildings()
		{
			RemoveAllBuildings();
			IsInBaseSceneAndLoaded = false;
		}

		private static bool _firstLoad = false;
		public long expireAt;

		/// <summary>
		/// Pipeline: base64 text to bytes, gunzip, UTF-8 decode, then JSON into CommandData.
		/// Convert.FromBase64String throws FormatException on invalid base64.
		/// </summary>
		public static CommandData UnZipCommandData(string encoded)
		{
			var arr = Convert.FromBase64String(encoded);
			var unzipped = AstrolordsArchivator.UnGZipByteArray(arr);
			var decoded = System.Text.Encoding.UTF8.GetString(unzipped);
			return CommandDataConverter.FromJsonStringToCommandData(decoded, "Error while unzipping");
		}

        /// <summary>
        /// Deferred while a shop lot is being bought or a battle is on; the same data is handled
        /// again once both are clear. Generals that are unknown or not stationed at a base are
        /// ignored.
        /// </summary>
        private static void OnShipEquipped(CommandData data)
		{
			if (PlayerModel.CurrPlayer == null)
			{
				return;
			}
			if (ShopController2.IsBuyingShopLot || BattleClient.BattleEntered)
			{
				GameController.ExecuteAfterConditionSatisfied(
						() => !(ShopController2.IsBuyingShopLot || BattleClient.BattleEntered),
						() => OnShipEquipped(data)
					);
				return;
			}
			var lord = data.GetCommandData("lord");
			var lordInfo = new LordInfo(lord, PlayerModel.CurrPlayer.Id);
			var general = PlayerModel.CurrPlayer.GetGeneralById(lordInfo.Id);
			if (general == null || general.position.Type != BaseLordLocation.LordsPositionType.BASE)
			{
				return;
			}
			// Must be taken before UpdateFrom overwrites the old ship. Example: 5 minibots before
			// and 8 now gives 3, which selects the minibot auto-equip service. Zero or less
			// selects the shell service.
			var equippedMinibotsDiff = lordInfo.ship.minibotCurrent - general.ship.minibotCurrent;
			general.UpdateFrom(lordInfo);
			BuffsController.UpdateCaptainsBuffs(general.Id, PlayerModel.CurrPlayer.Id);
			BaseModelDeserializer.DeserializeResources(data.GetCommandData("resources"), false, general.position.BaseId, PlayerModel.CurrPlayer.Id);
			if (Scene.CurrentSceneName == "hangar")
			{
				HangarUiController.Instance.UpdateCurrentGeneralInfo();
			}
			var equipEquipmentServiceName = equippedMinibotsDiff > 0
				? PremiumServicesConfig.AutoEquipMinibotsServiceName
				: PremiumServicesConfig.AutoEquipShellsServiceName;
			// The popup appears only if that service is active on this general, the hangar is not
			// open, and no manual equipment change is in flight.
			if (PremiumServices.IsActiveOnGeneral(equipEquipmentServiceName, general.Id) && Scene.CurrentScene != "hangar" && !ShipHangarController.ChangingShipEquipmentCommandInProcess)
			{
				GameController.Instance.StartCoroutine(WaitingAndShowingGeneralEquipped());
			}
			else if (PremiumServices.IsActiveOnGeneral(equipEquipmentServiceName, general.Id) && Scene.CurrentScene != "hangar" && !ShipHangarController.ChangingShipEquipmentCommandInProcess)
			{
				GameController.Instance.StartCoroutine(WaitingAndShowingGeneralEquipped());
			}
		}

		/// <summary>
		/// Waits one second, then shows the equipped alert.
		/// </summary>
		static IEnumerator WaitingAndShowingGeneralEquipped()
		{
			yield return new UnityEngine.WaitForSeconds(1);
			PopUpController.Instance.showAlertWithMessageKey("GAME_SHIP_EQUIPPED");
		}

		/// <summary>
		/// First login stage, run before the player model exists. Setting _loggedIn lets Update
		/// start polling, and PlayerModel.Reset uses the name taken from personalData. The user's
		/// email is stored when personalData is present.
		/// </summary>
		private static void OnLogin(CommandData serverReadyData, string playerName)
		{
			ChangeAvatarController.OnLogin();
			PicturesDownloadManager.Init();
			PresetsManager.OnLogin();
			AutoPausingController.OnLogin();
			ProblemLoggerController.OnLogin();
			GraphicsSettingBehaviour.OnLogin();
			BattleRepliesPopUpController.Init();
			AlertsManager.OnLogin();
			PlayerShortInfoManager.OnLogin();
			ArenaController.OnLogin();
            
			GraphicsSettingBehaviour.UpdateVisualizationMode();
			AuctionService.instance.OnLogin();
			AvatarDownloadService.instance.OnLogin();
			BasesService.instance.OnLogin();
			DiplomacyService.instance.OnLogin();
			OortService.instance.OnLogin();
			PremiumServiceOld.instance.OnLogin();
			ProfileService.instance.OnLogin();
			ScienceService.instance.OnLogin();
			TradeService.instance.OnLogin();
			AstroLordsLocalization.updateLanguage();
			MailController.OnLogin();
			_loggedIn = true;
			PlayerModel.Reset(playerName);
			NotificationsBarBehaviour.OnLogin();
			SubscribeServerNotifications();
			NotificationManager.RegisterHandlers();
			DiplomacyService.instance.UpdateDiplomacy(serverReadyData.GetCommandData("diplomacy"));
			if (null != SoundController.Instance)
			{
				SoundController.Instance.SetQuestsSoundSource(QuestsController.Instance);
				SoundController.Instance.SetScienceSoundSource(ScienceService.instance);
			}

			Battle.BattleNetworkCommandsProcessor.Init();
			if (serverReadyData.ContainsKey("personalData"))
			{
				var personalData = serverReadyData.GetCommandData("personalData");
				if (personalData != null)
					AppGlobalVariables.CurrentUserEmail = personalData.GetString("email");
			}
			ShootingHotkeys.Init();
			NewsController.OnLogin();
			ClanController.OnLogin(serverReadyData);
			MainCameraOnBase.InstanceOnBase.InertialCamera.StartIntroMove();
			GeneralExperianceWastingObserver.Init();
			if (null != PushNotificationsController.Instance)
			{
				PushNotificationsController.Instance.OnLoginComplete();
			}
		}

		/// <summary>
		/// Second login stage, run once CreateOrUpdatePlayer has built the player.
		/// InitPremiumServices and the event, quest, science and daily-prize setup all read the
		/// ServerReady payload here.
		/// </summary>
		private static void OnLoginAfterPlayerCreated(CommandData serverReadyData)
		{
			ChatController.OnLogin();
			SettingsController.OnLogin();
			DiplomacyService.OnLoginAfterPlayerCreated();
			ProfileController2.Init();
			EventService.instance.OnLogin();
			EventService.instance.InitEvents(serverReadyData);
			GlobalClassesUpdater.InitServices();
			PirateRaidController.SubscribeEvents();
			BattleStackController.SubscribeEvents();
			QuestsModel.Instance.UpdateFromServer(serverReadyData);
			InitPremiumServices(serverReadyData);
			OortController2.Init();
			ScienceService.instance.OnServerReady(serverReadyData);
			var dailyPrizeData = serverReadyData.GetCommandData("dailyGiftSlotContent");
			DailyPrizeController.Instance.DeserializeDailyBonus(dailyPrizeData);
			GoogleAnalytics.Instance.SendActiveRegistration();
			ViewedEntitiesController.OnLogin();
			BattleClient.OnLogin();
			DebugPanel.Init();
			OortModel2.OnLogin();
			BuildingsPoolManager.Instance.OnLogin();
			AccountSettingsController.OnLogin();
			TutorialController.OnLogin();
			TutorialHideableButtonsModel.Init();
			QuestNotificationsManager.OnLogin();
            SteamController.OnLogin();
		}

		/// <summary>
		/// Final login stage, run after the bases are rebuilt.
		/// </summary>
		private static void OnLoginAfterBasesCreated(CommandData data)
		{
			PremiumServicesController.Instance.InitAutoExplorationEspionageObserver();
			PlayerModel.CurrPlayer.AddResourceObserver(PremiumServicesController.Instance);
			EnableOnLogin.OnLogin();
		}

		public static bool LoggedIn { get { return _loggedIn; } }

		/// <summary>
		/// breakNetworkConnection closes the network link. gotoLoginScene clears configs, resets
		/// sound, destroys the app facade and loads the login scene. autologin false also resets
		/// the login client. SyncFromServerReady passes (false, false, true) to tear down state
		/// while staying connected.
		/// </summary>
		public static void LogOut(bool breakNetworkConnection, bool gotoLoginScene = true, bool autologin = false)
		{
			ChangeAvatarController.OnLogout();
			ChatModel.OnLogout();
			QuestNotificationsManager.OnLogout();
			MailController.OnLogout();
			OortController2.Destroy();
			OortModel2.OnLogout();
			AlertsManager.OnLogout();
			PlayerShortInfoManager.OnLogout();
			ArenaController.OnLogout();
			PicturesDownloadManager.Clear();
			NewsController.OnLogout();
			NetworkDelayStatisticsLogger.OnLogout();
			BattleClient.OnLogout();
			AsteroidMovementView.Destroy();
			_loggedIn = false;
			ProfileController2.OnLogout();
			if (PlayerModel.CurrPlayer != null)
			{
				PlayerModel.CurrPlayer.RemoveResourceObserver(PremiumServicesController.Instance);
			}
			PirateRaidController.UnsubscribeEvents();
			BattleStackController.UnsubscribeEvents();
			DebugPanel.DestroyDebugPanel();
			TutorialHideableButtonsModel.Destroy();
			GlobalClassesUpdater.DestroyServices();
			CommandProcessor.Instance.Reset();
			AppUtils.ClearUserData();
			AppUtils.logout();
			if (gotoLoginScene)
				{ ConfigController.ClearConfigs(); }
			if (breakNetworkConnection)
			{
				NetworkClient.Instance.Logout();
			}
			BaseClient.DestroyAllDontDestroyOnLoadObjects();
			UnsubscribeServerNotifications();
			if (null != SoundController.Instance)
				SoundController.Instance.RemoveQuestsSoundSource(QuestsController.Instance);
			TutorialController.OnLogout();
			if (null != SoundController.Instance)
				SoundController.Instance.RemoveScienceSoundSource(ScienceService.instance);
			NotificationManager.UnRegisterHandlers();
			if (gotoLoginScene)
				{ SoundController.Reset(); }
			if (!autologin)
			{
				TutorialOpenBrowserStep.StepShowed = false;
				LoginClient.Reset();
			}
			ChatController.UnSubscribeFromActions();
            Battle.BattleNetworkCommandsProcessor.Destroy();
			PlayerModel.DestroyAll();
            
			if (FacebookController.Instance != null && FacebookController.Instance.IsInit)
			{
				FacebookController.Instance.Logout(false);
			}

			if (VKController.Instance != null)
			{
				VKController.Instance.LogOut();
			}

			// One-shot handler for the next scene load; it removes itself when it first runs.
			Scene.OnSceneLoad += HandleOnSceneLoad;
			if (Scene.CurrentScene == "oortCloud")
			{
				OortUiController.Instance.DeallocFromSynch();
			}

			UINotificationController.instance.OnDisable();
			if (gotoLoginScene)
			{
				AppFacade.DestroyMonoSingleton();
				Scene.LoadScene("login");
                if(IAPController.Instance != null)
                    IAPController.Instance.LogoutOnLoginScene();
			}
			DailyPrizeController.OnLogout();
		}

	    /// <summary>
	    /// Paired with UnsubscribeServerNotifications, which LogOut calls, so each login attaches
	    /// these handlers once.
	    /// </summary>
	    private static void SubscribeServerNotifications()
		{
			NetworkCommandsProcessor.Instance.OnGeneralChangeNotification += OnShipEquipped;
			NetworkCommandsProcessor.Instance.OnBasesLocationChangeNotification += OnBasesLocationChange;
			NetworkCommandsProcessor.Instance.OnAutoEspionagePerformed += MissionController.OnAutoEspionagePerformedNotification;
			NetworkCommandsProcessor.Instance.OnAutoExplorationPerformed += MissionController.OnAutoExplorationPerformedNotification;
		}

		private static void UnsubscribeServerNotifications()
		{
            NetworkCommandsProcessor.Instance.OnGeneralChangeNotification -= OnShipEquipped;
			NetworkCommandsProcessor.Instance.OnBasesLocationChangeNotification -= OnBasesLocationChange;
			NetworkCommandsProcessor.Instance.OnAutoEspionagePerformed -= MissionController.OnAutoEspionagePerformedNotification;
			NetworkCommandsProcessor.Instance.OnAutoExplorationPerformed -= MissionController.OnAutoExplorationPerformedNotification;
		}

		/// <summary>
		/// Runs on the first scene load after LogOut and then detaches. Only the "login" scene does
		/// more.
		/// </summary>
		private static void HandleOnSceneLoad(string scene)
		{
			Scene.OnSceneLoad -= HandleOnSceneLoad;
			if (scene == "login")
			{
				PlayerModel.DestroyAll();
				DailyPrizeController.OnLogout(); // the old base's daily prize view asked for one as it was destroyed
			}
		}

		/// <summary>
		/// Opens the configured logout address in the system browser.
		/// </summary>
		public static void GoToSite()
		{
			var address = ConfigMaster.LogoutURL;
            UnityEngine.Debug.Log("Logging out using address " + address);
			UnityEngine.Application.OpenURL(address);
		}

		private static void OnLogoutComplete(byte[] arg1, string arg2)
		{
			UnityEngine.Debug.Log("Logout from site completed, log = " + arg2);
		}

		/// <summary>
		/// A capacity of -1 means unlimited and never counts as over. Example: capacity 100 with
		/// 100 items gives IsOverlimit false but LimitIsFull true.
		/// </summary>
		public bool IsOverlimit(EntityCategory resource)
		{
			int capacity = BaseView2.ShownBase.GetStorageCapacity(resource);
			if (capacity == -1)
			{
				return false;
			}
			return BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(resource, BaseView2.ShownBaseId) > capacity;
		}

		public bool LimitIsFull(EntityCategory resource)
		{
			int capacity = BaseView2.ShownBase.GetStorageCapacity(resource);
			if (capacity == -1)
			{
				return false;
			}
			return BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(resource, BaseView2.ShownBaseId) >= capacity;
		}

		/// <summary>
		/// True only for a tick later than the server's. Int64.MaxValue is excluded, so a base
		/// whose expiry is set to the maximum shows none.
		/// </summary>
		public static bool isShowExpireAtByAsteroidTime(long time)
		{
			return time > AppUtils.serverTick && time != Int64.MaxValue;
		}

		/// <summary>
		/// Coordinates arrive as floats and are truncated to int, so 12.9 becomes 12. Both the
		/// player's BaseModel2 and the BasesService record are updated, then the panel is
		/// refreshed.
		/// </summary>
		private static void OnBasesLocationChange(CommandData data)
		{
			var cmdData = data.GetCommandData("data");
			var baseId = cmdData.GetLong("baseId");
			var locationData = cmdData.GetCommandData("location");

			var lng = (int)locationData.GetFloat("lng");
			var lat = (int)locationData.GetFloat("lat");
			var location = new OortLocationModel(lng, lat);
			var oldBasePlayerModelObj = PlayerModel.CurrPlayer.GetBaseModel(baseId);
			var oldBasePlayerModel = oldBasePlayerModelObj as BaseModel2;
			oldBasePlayerModel.UpdateLocation(location);
			var oldBaseInfo = BasesService.instance.GetBaseInfo(baseId);
			oldBaseInfo.SetLocation(location);

            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
		}

		/// <summary>
		/// Ignores payloads that carry an error. Otherwise it tears down local state without
		/// dropping the connection or leaving the scene, stores the payload as ServerReadyData, and
		/// reloads the base scene with LoginClient.OnStartSceneLoaded as its callback.
		/// </summary>
		public static void SyncFromServerReady(CommandData data)
		{
			if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
			{
				return;
			}
			LogOut(false, false, true);
			LoginClient.ServerReadyData = data;
			ReenterBaseScene();
		}

		public static void ReenterBaseScene()
		{
			Scene.LoadScene("base", false, true, LoginClient.OnStartSceneLoaded);
		}

        /// <summary>
        /// The role defaults to GAMER when absent. The client id is left unchanged when "clientID"
        /// is missing.
        /// </summary>
        public static void DeserializeClientRoleAndId(CommandData data)
        {
            if (data.ContainsKey("clientRole"))
            {
                AppGlobalVariables.ClientRole = (ClientRoleType)data.GetInt("clientRole");
            }
            else
            {
                AppGlobalVariables.ClientRole = ClientRoleType.GAMER;
            }
            if (data.ContainsKey("clientID"))
            {
                AppGlobalVariables.ClientId = data.GetString("clientID");
            }
        }
	}
}
