/*
 * Singleton MonoBehaviour that sends rating-page requests over the network, matches each response
 * to its request by message id, and publishes the built pages to subscribers. RequestPage stores
 * the requested state under the Guid the send call returns. The response handler looks that state
 * up, removes it, and builds a RatingPage from the data, the previous page and the view's page
 * size. It then raises OnRatingPageReceived and appends the page to a cache that Update trims to a
 * fixed size. Default sort and filter settings come from the shared config unless values saved in
 * PlayerPrefs replace them, and avatar textures are downloaded by coroutines and announced through
 * a static event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.UI.Rating
{
public class RatingController : MonoBehaviour 
	{
	/// <summary>
	/// Upper bound for _cachedPages; Update trims the list each frame, so it can exceed this count
	/// briefly between a publish and the next frame.
	/// </summary>
	const int maxCachedPagesSize = 20;

	public const bool FakeData = false;

	/// <summary>
	/// Set in Awake by the first instance; later instances destroy their own GameObject.
	/// </summary>
	public static RatingController Instance;

	//сохранять страницы рейтинга т.к. могут их запрашивать много раз
	List<RatingPage> _cachedPages;

	/// <summary>
	/// Previous published page, or null after an error response, handed to the next RatingPage
	/// constructor.
	/// </summary>
	RatingPage lastReceivedPage = null;

	//идентификаторы сообщений, ответы на которые запрошены, а также информация об открытой в данный момент вкладке, о запрашиваемом смещении 
	Dictionary<Guid, RatingPageState> _pageRequests;

	public event Action<RatingPage> OnRatingPageReceived;
	public static event Action<string, Texture2D> OnAvatarLoaded;
	public RatingConfig Config {get; private set;}

	#region Init
	void Awake()
		{
		// A duplicate returns before touching Instance or subscribing, so the first controller
		// stays the only one registered.
		if ((Instance != null) && (Instance != this))
			{
			Destroy(gameObject);
			return;
			}
	Instance = this;
	_cachedPages = new List<RatingPage>();
	_pageRequests = new Dictionary<Guid, RatingPageState>();
	InitConfig();
	Subscribe();
	// Keeps the controller and its network subscription alive across scene loads; OnDestroy
	// removes the subscription.
	DontDestroyOnLoad(this);
		}

	void OnDestroy()
		{
		UnSubscribe();
		}

	//ничего не запрашивать пока не получено имя игрока
	public void InitBeforeShow()
		{
		InitPageManaging();
		}

	void InitConfig()
		{
		// The shared config is read first and replaced whole when a locally saved one exists, so
		// PlayerPrefs values win.
		RatingConfig localConfig = LoadLocalConfig();
		Config = ConfigController.Instance.getConfig<RatingConfig>();

		if (localConfig != null)
			{
			Config = localConfig;
			}
		}

	public static RatingConfig LoadLocalConfig()
		{	  
		// Only the defaultSortField key decides whether a local config exists; the other two keys
		// read as 0 when missing, giving enum value 0 and ascending false.
		if (!PlayerPrefs.HasKey("defaultSortField"))
			{
			return null;
			}

		RatingField loadedDefaultSortField = (RatingField)PlayerPrefs.GetInt("defaultSortField");
		RatingFilter loadedDefaultFilter = (RatingFilter)PlayerPrefs.GetInt("defaultFilter");		   
		bool loadedDefaultAscending = PlayerPrefs.GetInt("defaultAscending") == 1 ? true : false;

		// Enum names, not their ints, go into the CommandData that RatingConfig is built from.
		CommandData data = new CommandData();
		data.SetString("defaultSortField", loadedDefaultSortField.ToString());
		data.SetString("defaultFilter", loadedDefaultFilter.ToString());
		data.SetBool("defaultAscending", loadedDefaultAscending);

		return new RatingConfig(data);
		}

	public static void SaveLocalConfig(RatingField defaultSortField, RatingFilter defaultFilter, bool defaultAscending)
		{
		// Saved as ints and cast back in LoadLocalConfig, so reordering the enums changes what
		// saved values mean.
		PlayerPrefs.SetInt("defaultSortField", (int)defaultSortField);
		PlayerPrefs.SetInt("defaultFilter", (int)defaultFilter);				
		PlayerPrefs.SetInt("defaultAscending", defaultAscending ? 1 : 0);
		}

	public static void ResetLocalConfig()
		{
		PlayerPrefs.DeleteKey("defaultSortField");
		PlayerPrefs.DeleteKey("defaultFilter");	
		PlayerPrefs.DeleteKey("defaultAscending");
		}

	void Subscribe()
		{
		NetworkCommandsProcessor.Instance.OnGetRatingPageResponse += OnRatingPageReceivedHandler;
		}

	void UnSubscribe()
		{
		NetworkCommandsProcessor.Instance.OnGetRatingPageResponse -= OnRatingPageReceivedHandler;
		}

	public RatingPageState DefaultPageState 
		{
		get
			{
			// Built from Config on each access, so later changes to Config show up in new states.
			return new RatingPageState(Config.defaultFilter, Config.defaultSortField, PlayerName, false, -1);
			}
		}

	void InitPageManaging()
		{
		// Only logs an error; later requests are not blocked.
		if ((PlayerName == " ") || (PlayerName == string.Empty) || (PlayerName == null))
			{
			Debug.LogError("Player name hasnt received yet, rating can start only after player name received");
			}
		}
	#endregion

	#region Requests
	public void RequestPage(RatingPageState state, int pageSize)
		{
		Guid messageId;

		// A search for the player's own name, compared case-insensitively, uses the current-player
		// request; any other non-empty name asks for that player's page; otherwise the page at
		// state.Offset is requested.
		if ((state.SearchedUsername != null) && (state.SearchedUsername.ToUpper() == PlayerName.ToUpper()))
			{
			messageId = NetworkCommandsProcessor.Instance.SendCurrentPlayerRatingPageRequest(state.Filter, state.SortedColumn, state.SortAscending, pageSize);
			}
		else if ((state.SearchedUsername != string.Empty) && (state.SearchedUsername != null))
			{
			messageId = NetworkCommandsProcessor.Instance.SendPointedPlayerRatingPageRequest(state.SearchedUsername, state.Filter, state.SortedColumn, state.SortAscending, pageSize);
			}
		else
			{
			messageId = NetworkCommandsProcessor.Instance.SendCertainRatingPageRequest(state.Offset, state.Filter, state.SortedColumn, state.SortAscending, pageSize);
			}

		// The Guid links the response back to this state; Dictionary.Add throws if the same id is
		// already pending.
		_pageRequests.Add(messageId, state);
		}

	void OnRatingPageReceivedHandler(CommandData data)
		{
		Guid messageId = new Guid(data.GetString("messageId"));

		if (!_pageRequests.ContainsKey(messageId))
			{
			Debug.Log("Rating received page it wasn't asking for");
			_pageRequests.Remove(messageId);
			return;
			}

		// On error the user sees an alert and subscribers receive null, so a waiting view is still
		// notified.
		string errorCode = NetworkCommandsProcessor.GetError(data);
		if (errorCode != AppGlobalConstants.ErrorCodes.None)
			{
			PopUpController.Instance.showAlertWithMessageKey(errorCode);
			_pageRequests.Remove(messageId);
			PublishReceivedPage(null);
			return;
			}
		
		RatingPageState pageState = _pageRequests[messageId];
		_pageRequests.Remove(messageId);

		// Page size comes from the RatingView singleton, not from the pageSize given to
		// RequestPage.
		RatingPage ratingPage = new RatingPage(data, pageState, lastReceivedPage, RatingView.Instance.PageSize);
		PublishReceivedPage(ratingPage);
		}

	void PublishReceivedPage(RatingPage receivedPage)
		{
		if (OnRatingPageReceived != null)
			{
			OnRatingPageReceived(receivedPage);
			}

		// Stored after notification; it becomes the previous page for the next response.
		lastReceivedPage = receivedPage;
		AddPageToCache(receivedPage);
		}

	void AddPageToCache(RatingPage page)
		{
		_cachedPages.Add(page);
		}

	/// <summary>
	/// Builds one log string with the page state followed by a line per player record.
	/// </summary>
	void DebugLogPage(RatingPage page)
		{
		string str = String.Format("Rating page:\n searched username={0}, filter={1}, sort column={2},  ascending={3}, offset={4}\n rows count = {5}",
			page.PageState.SearchedUsername, page.PageState.Filter, page.PageState.SortedColumn, page.PageState.SortAscending, page.PageState.Offset, page.PlayerRecords.Count);	

		foreach (var record in page.PlayerRecords)
			{
			str += String.Format("\nname=\"{0}\", avatar=\"{1}\", arenawins={2}, overall={3}, capturedasteroids={4}, destroyedaliens={5}, enemyattacks={6}, coo={7}:{8}, lords={9}", 
				record.PlayerName, record.AvatarURL, record.ArenaWinsNum, record.RatingOverall, record.CapturedAsteroidsNum, record.DestroyedAlienBasesNum, record.EnemyBaseSuccessfulAttacksNum, record.Lattitude, record.Longitude,
				record.SummLordsLevels);
			}

		Debug.Log(str);
		}

	public static string PlayerName { get{return AstroLords.Player.PlayerModel.CurrPlayer.Name;} }
	#endregion

	#region Pages cache
	void UpdateCache()
		{
		if (_cachedPages == null)
			{
			return;
			}

		// Removes from the front, so the oldest pages go first; with 23 pages, three removals
		// leave the 20 newest.
		while (_cachedPages.Count > maxCachedPagesSize)
			{
			_cachedPages.RemoveAt(0);
			}
		}
	#endregion

	#region Update
	void Update()
		{
		UpdateCache();
		}
	#endregion

	#region Avatars
	public static void StartLoadAvatar(string url)
		{
		// Runs on the singleton's coroutine runner, so Instance must already exist.
		Instance.StartCoroutine(StartingLoadingAvatar(url));
		}

	static System.Collections.IEnumerator StartingLoadingAvatar(string url)
		{
		using (WWW loader = new WWW(url))
			{
			yield return loader;

			// On a download error only a log is written and no event is raised, so listeners for
			// that url are never called.
			if (!string.IsNullOrEmpty(loader.error))
				{
				Debug.Log(loader.error);
				}
			else
				{
				OnAvatarLoadingFinished(url, loader.texture);
				}
			}
		}

	static void OnAvatarLoadingFinished(string url, Texture2D avatar)
		{
		if (OnAvatarLoaded != null)
			{
			OnAvatarLoaded(url, avatar);
			}
		}

	#endregion
	}
}
