/*
 * Caches short player info (avatar id, fraction, clan) in static dictionaries keyed by upper-cased
 * name, and fetches missing names from the server in batches. Get and GetAvatar answer from the
 * cache or queue callbacks in _playerInfoRequests. Update must run repeatedly: once the oldest
 * queued name has waited a second and no batch is in flight, it sends all queued names in one
 * ProfileGetOtherUserAvatars request. The reply fills the cache and runs the callbacks, and avatar
 * ids become downloads through PicturesDownloadManager. OnLogin must run first because it creates
 * the dictionaries, and alien names skip all of this and get a bundled texture.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords;
using AstroLords.Configs;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using JetBrains.Annotations;

public class PlayerShortInfoManager: MonoBehaviour {
	/// <summary>
	/// Seconds the oldest queued name waits, so lookups made close together share one server call.
	/// </summary>
	const float GettingAvatarIdDelay = 1f;
	public const string AvatarDownloadingFailedTexture = "Textures/unknown_lord";
	public const string AlienAvatarTextureName = "Textures/AlienAvatar";
	
	/// <summary>
	/// Entries added by the GetAvatar overload with an explicit id hold only the avatar id
	/// (OnlyAvatarDownloaded true); Get and GetIfAlreadyDownloaded treat such entries as misses.
	/// </summary>
	static Dictionary<string, PlayerShortModel> _nameToShortInfo;

	/// <summary>
	/// Time.time when a name was queued into an empty _playerInfoRequests; the batch delay is
	/// measured from here.
	/// </summary>
	static float _playerInfoOldestRequestTime;

	//name : callbacks
	static Dictionary<string, List<Action<PlayerShortModel>>> _playerInfoRequests;
	static Dictionary<string, List<Action<bool>>> _avatarTextureRequests;

	public static event Action OnOwnAvatarChanged;


	public static Texture2D _noAvatarTexture;
	public static Texture2D _alienAvatarTexture;
	
	/// <summary>
	/// True while a batch awaits its reply; names queued meanwhile wait until the reply clears it.
	/// </summary>
	static bool _gettingAvatarIdsInProcess;

	/// <summary>
	/// Creates fresh dictionaries; most other methods use them without null checks, so this must
	/// run before them.
	/// </summary>
	public static void OnLogin() {
		_nameToShortInfo = new Dictionary<string, PlayerShortModel>();
		_playerInfoRequests = new Dictionary<string, List<Action<PlayerShortModel>>>();
		_gettingAvatarIdsInProcess = false;
		
		_avatarTextureRequests = new Dictionary<string,  List<Action<bool>>>();
	}

	/// <summary>
	/// Clearing leaves a batch that is in flight unaffected, since that batch's dictionary was
	/// captured separately; its callbacks still run when the reply arrives.
	/// </summary>
	public static void OnLogout() {
		if(_nameToShortInfo == null) {
			return;
		}
		
		_nameToShortInfo.Clear();
		_playerInfoRequests.Clear();
		_avatarTextureRequests.Clear();
	}

	/// <summary>
	/// The key is upper-cased like every lookup key; the next GetAvatar for this player goes back
	/// to the server.
	/// </summary>
	public static void ResetPlayersAvatar() {
		string name = AstroLords.Player.PlayerModel.CurrPlayer.Name.ToUpper();
		if(_nameToShortInfo != null) {
			_nameToShortInfo.Remove(name);
		}
	}

	/// <summary>
	/// Order: alien check, then cached id (avatar-only entries count here), else a queued lookup;
	/// onAvatarReceived gets false if no id is found.
	/// </summary>
	public static void GetAvatar(string name, UITexture view, Action<bool> onAvatarReceived) {
		AppUtils.Assert(!String.IsNullOrEmpty(name), "Name cant be null");
		// Upper-casing makes lookups case-insensitive: "Lord" and "LORD" share one entry.
		name = name.ToUpper();
		
		if(ReturnAlienAvatarIfNeeded(name, view, onAvatarReceived)) {
			return;
		}
		
		if(_nameToShortInfo.ContainsKey(name)) {
			GetAvatarTextureById(_nameToShortInfo[name].AvatarId, view, onAvatarReceived);
		} else {
			GetAvatarByNotExistingId(name, view, onAvatarReceived);
		}
	}
	/// <summary>
	/// With a known id there is no server lookup; the id is recorded (a new entry is avatar-only)
	/// and the download starts directly.
	/// </summary>
	public static void GetAvatar(string name, string avatarId, UITexture view, Action<bool> onAvatarReceived) {
		AppUtils.Assert(!String.IsNullOrEmpty(name), "Name cant be null");
		name = name.ToUpper();

		if(ReturnAlienAvatarIfNeeded(name, view, onAvatarReceived)) {
			return;
		}

		if(_nameToShortInfo.ContainsKey(name)) {
			_nameToShortInfo[name].UpdateAvatarId(avatarId);
		} else {
			_nameToShortInfo.Add(name, new PlayerShortModel(name, avatarId));
		}

		GetAvatarTextureById(avatarId, view, onAvatarReceived);
	}
	
	/// <summary>
	/// Queued lookups are only sent while this runs.
	/// </summary>
	public static void Update() {
		UpdateIdsDownloading();
	}

	static void GetAvatarByNotExistingId(string name, UITexture view, Action<bool> onAvatarReceived) {
		AddPlayerInfoRequest(name, playerInfo => {
			if(playerInfo != null) {
				GetAvatarTextureById(playerInfo.AvatarId, view, onAvatarReceived);
			} else if(onAvatarReceived != null) {
				onAvatarReceived(false);
			}
		});
	}

	/// <summary>
	/// All callbacks for one name share a list, so one batch entry answers them all. Example: names
	/// queued at t=5.0 and t=5.8 both go out on the first Update at or after t=6.0.
	/// </summary>
	static void AddPlayerInfoRequest(string name, Action<PlayerShortModel> onResponse) {
		if(_playerInfoRequests.Count == 0) {
			_playerInfoOldestRequestTime = Time.time;
		}
		
		List<Action<PlayerShortModel>> requestList;
		if(!_playerInfoRequests.ContainsKey(name)) {
			requestList = new List<Action<PlayerShortModel>>();
			_playerInfoRequests.Add(name, requestList);
		} else {
			requestList = _playerInfoRequests[name];
		}

		requestList.Add(onResponse);
	}

	public static void GetAvatarTextureById(string avatarId, UITexture view, Action<bool> onAvatarReceived) {
		// A null or empty id reports false without starting any download.
		if(String.IsNullOrEmpty(avatarId)) {
			if(onAvatarReceived != null) {
				onAvatarReceived(false);
			}
			return;
		}
		
		// The URL is the configured downloadurl plus the id: "base/" with id "42" gives "base/42".
		string url = ConfigController.Instance.getConfig<ProfileConfig>().downloadurl + avatarId + String.Empty;
		PicturesDownloadManager.GetPicture(url, view, onAvatarReceived);
	}

	public static Texture2D NoAvatarTexture {
		get {
			// Loaded from Resources on first use; it is loaded again if the cached reference
			// compares equal to null, which includes a destroyed Unity object.
			if(_noAvatarTexture == null) {
				_noAvatarTexture = (Texture2D)Resources.Load(AvatarDownloadingFailedTexture);
			}
			return _noAvatarTexture;
		}
	}

	public static Texture2D AlienAvatarTexture {
		get {
			if(_alienAvatarTexture == null) {
				_alienAvatarTexture = (Texture2D)Resources.Load(AlienAvatarTextureName);
			}
			return _alienAvatarTexture;
		}
	}
	
	static void UpdateIdsDownloading() {
		if(_playerInfoRequests.Count == 0 || _gettingAvatarIdsInProcess) {
			return;
		}
		
		// Returns early until the delay has passed since the oldest queued name.
		if(Time.time < _playerInfoOldestRequestTime + GettingAvatarIdDelay) {
			return;
		}

		var getAvatarCommand = new CommandData(ServerCommand.ProfileGetOtherUserAvatars);
		var list = new System.Collections.ArrayList();
		foreach(var pair in _playerInfoRequests) {
			list.Add(pair.Key);
		}
		getAvatarCommand.SetArray("users", list);

		// The captured dictionary ties this reply to exactly the names sent.
		var requestsInProcess = _playerInfoRequests;
		_gettingAvatarIdsInProcess = true;
		NetworkCommandsProcessor.SendToServer(getAvatarCommand, (responseData, requestData) => OnAvatarIdsReceived(responseData, requestData, requestsInProcess));

		// New requests go into a fresh dictionary for the next batch and never mix with the one in
		// flight.
		_playerInfoRequests = new Dictionary<string, List<Action<PlayerShortModel>>>();
	}

	static void OnAvatarIdsReceived(CommandData responseData, CommandData requestData, Dictionary<string, List<Action<PlayerShortModel>>> avatarIdRequests) {
		// The flag is cleared first, so the next Update can send names queued during this request.
		_gettingAvatarIdsInProcess = false;
		
		if(!NetworkCommandsProcessor.GetSuccess(responseData)) {
			// When the request fails, every waiting callback receives null.
			foreach(var requestList in avatarIdRequests.Values) {
				foreach(var request in requestList) {
					if(request != null) {
						request(null);
					}
				}
			}
			return;
		}

		var users = responseData.GetArray("data");
		foreach(CommandData userData in users) {
			// Reply names are upper-cased to match the cache and request keys.
			string name = userData.GetString("name").ToUpper();
			string avatarId = userData.GetString("avatar");

			string clan = userData.TryGetString("clan");
			string fraction = userData.TryGetString("fraction");
			
			// A reply entry always becomes a full model (OnlyAvatarDownloaded false) and replaces
			// any avatar-only entry.
			var playerShortModel = new PlayerShortModel(name, avatarId, fraction, clan);

			if(!_nameToShortInfo.ContainsKey(name)) {
				_nameToShortInfo.Add(name, playerShortModel);
			} else {
				_nameToShortInfo[name] = playerShortModel;
			}

			List<Action<PlayerShortModel>> requestList;
			if(!avatarIdRequests.TryGetValue(name, out requestList)) {
				continue;
			}
			foreach(var request in requestList) {
				if(request != null) {
					request(playerShortModel);
				}
			}
			// Removing answered names leaves only the names the reply did not include.
			avatarIdRequests.Remove(name);
		}

		// These names were requested but not returned, so their callbacks get null.
		foreach(string name in avatarIdRequests.Keys) {
			Debug.Log($"Avatar get id failed, no avatar id for {name}");
			var requestList = avatarIdRequests[name];
			foreach(var request in requestList) {
				if(request != null) {
					request(null);
				}
			}
		}
	}

	/// <summary>
	/// Whether a name is alien is decided from the name alone; pic may be null, and the callback is
	/// told true.
	/// </summary>
	static bool ReturnAlienAvatarIfNeeded(string name, [CanBeNull] UITexture pic, Action<bool> onAvatarReceived) {
		if(DiplomacyService.GetPlayerTypeFromName(name) == PlayerType.ALIEN) {
			if(pic != null) {
				pic.mainTexture = AlienAvatarTexture;
			}
			if(onAvatarReceived != null) {
				onAvatarReceived(true);
			}
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// The four-argument constructor builds full info. The two-argument one sets only the avatar id
	/// and leaves Fraction and Clan null.
	/// </summary>
	public class PlayerShortModel {
		public readonly string Name;

		public PlayerShortModel(string name, string avatarId, string fraction, string clan) {
			Name = name;
			AvatarId = avatarId;
			Fraction = fraction;
			Clan = clan;
			OnlyAvatarDownloaded = false;
		}

		public PlayerShortModel(string name, string avatarId) {
			Name = name;
			AvatarId = avatarId;
			OnlyAvatarDownloaded = true;
		}

		public string AvatarId {
			get;
			private set;
		}

		public string Fraction {
			get; 
			private set; 
		}

		public string Clan {
			get;
			private set; 
		}
		
		public bool OnlyAvatarDownloaded {
			get;
			private set;
		}

		public void UpdateAvatarId(string avatarId) {
			AvatarId = avatarId;
		}

		public void UpdateClan(string clanName) {
			Clan = clanName;
		}

		public void UpdateFraction(string fractionName) {
			Fraction = fractionName;
		}
	}

	/// <summary>
	/// Alien or empty names get a placeholder with empty fields and the name as passed. A full
	/// cache entry answers synchronously; otherwise the callback waits for a batch reply and may
	/// receive null.
	/// </summary>
	public static void Get(string name, Action<PlayerShortModel> onResponse) {
		AppUtils.Assert(!String.IsNullOrEmpty(name), "Name cant be null");

		if(String.IsNullOrEmpty(name) || DiplomacyService.GetPlayerTypeFromName(name) == PlayerType.ALIEN) {
			if(onResponse != null) onResponse.Invoke(new PlayerShortModel(name, string.Empty, string.Empty, string.Empty));
			return;
		}
		
		name = name.ToUpper();
		if(_nameToShortInfo.ContainsKey(name) && !_nameToShortInfo[name].OnlyAvatarDownloaded) {
			if(onResponse != null) onResponse.Invoke(_nameToShortInfo[name]);
		} else {
			AddPlayerInfoRequest(name, onResponse);
		}
	}

	/// <summary>
	/// This synchronous variant queues nothing; it returns null until a full entry is cached.
	/// </summary>
	public static PlayerShortModel GetIfAlreadyDownloaded(string name) {
		AppUtils.Assert(!String.IsNullOrEmpty(name), "Name cant be null");

		if(String.IsNullOrEmpty(name) || DiplomacyService.GetPlayerTypeFromName(name) == PlayerType.ALIEN) {
			return new PlayerShortModel(name, string.Empty, string.Empty, string.Empty);
		}

		name = name.ToUpper();
		if(_nameToShortInfo.ContainsKey(name) && !_nameToShortInfo[name].OnlyAvatarDownloaded) {
			return _nameToShortInfo[name];
		}
		return null;
	}

	public static void UpdateOwnClan(string clanName) {
		// Only an existing entry for PlayerModel.CurrPlayerName is changed; if there is none, this
		// does nothing.
		if(!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName, out var ownInfo)) {
			return;
		}
		ownInfo.UpdateClan(clanName);
	}

	public static void UpdateOwnFraction(string fractionName) {
		if(!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName, out var ownInfo)) {
			return;
		}
		ownInfo.UpdateFraction(fractionName);
	}

	/// <summary>
	/// Any existing entry is replaced with a full model; the name is stored as passed, without the
	/// upper-casing that lookups apply.
	/// </summary>
	public static void UpdatePlayer(string name, string clan, string fraction, string avatarId) {
		AppUtils.Assert(!String.IsNullOrEmpty(name), "Name cant be null");
		var model = new PlayerShortModel(name, avatarId, fraction, clan);

		if(_nameToShortInfo.ContainsKey(name)) {
			_nameToShortInfo[name] = model;
		} else {
			_nameToShortInfo.Add(name, model);
		}
	}

	/// <summary>
	/// Drops the cached entry first. If none remains under CurrPlayerName, it calls GetAvatar
	/// without a view to fetch the player's info, then writes the new id and raises
	/// OnOwnAvatarChanged only once an entry exists.
	/// </summary>
	public static void UpdateOwnAvatar(string newAvatar) {
		ResetPlayersAvatar();
		if(!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName, out var curPlayer)) {
			//dirty hack for reload avatar when player loggin
			GetAvatar(PlayerModel.CurrPlayerName, null, (avatar) => {
				if(_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName, out var player)) {
					player.UpdateAvatarId(newAvatar);
					if(OnOwnAvatarChanged != null) OnOwnAvatarChanged();
				}
			});
		} else {
			curPlayer.UpdateAvatarId(newAvatar);
			if(OnOwnAvatarChanged != null) OnOwnAvatarChanged();
		}
	}
}
