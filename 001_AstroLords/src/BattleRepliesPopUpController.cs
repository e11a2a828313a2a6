/*
 * Runs the replay popup with a tab for recently finished replays and a tab for saved ones. On
 * enable it requests the replays and subscribes to the profile's replay and replay-limit
 * observables. Once both lists are present it hides the spinner, fills in the count labels and
 * shows the recent tab through an endless-scroll helper, which is then updated every frame. It
 * also keeps two static, newest-first lists of battle ids marked as spoiled, for own and for other
 * profiles. Each id is cut to its first six characters, and both lists are stored in PlayerPrefs
 * as comma-joined strings.
 */
using Battle;

using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Observers;

using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class BattleRepliesPopUpController : MonoBehaviour, IObserver
{
	/// <summary>
	/// Spoiled-replay ids are cut to this many characters before they are stored or looked up.
	/// </summary>
	private const int BattleIdLength = 6;
	private bool _shownRecentTab = true;
	private int _currOffset;
	private List<BattleRepeatSlot> _shownReplays = new List<BattleRepeatSlot>();
	private int _shownPage;
	private List<RepeatInfo> _repeats;
	[SerializeField] private int _pageSize = 3;
	
	private const int MaxBytesPerReplaysInMemory = 10000;
	
	private const int MaxReplaysCount = 714;
	private const int MaxOwnReplays = 150;
	/// <summary>
	/// Works out to 714 - 150 = 564 entries for replays from other profiles.
	/// </summary>
	private const int MaxOtherReplays = MaxReplaysCount - MaxOwnReplays;
    
    private static List<string> _ownSpoiledReplays = new List<string>();
    private static List<string> _otherSpoiledReplays = new List<string>();
    
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is only non-null while the popup is active.
    /// </summary>
    public static BattleRepliesPopUpController Instance {get; private set;}
    [SerializeField] private UILabel _lastRepeatsCount;
	[SerializeField] private UILabel _savedRepeatsCount;

	[SerializeField] private WaitingArrowWithBlackout _waiting;

	[SerializeField] private UIDraggablePanel _draggablePanel;
	[SerializeField] private UIGrid _replaysGrid;
	[SerializeField] private BattleRepeatSlot _prefab;

	[SerializeField] private UISprite _startScrollHlp;
	[SerializeField] private UISprite _endScrollHlp;

	[SerializeField] private GameObject _lastActiveSprite;
	[SerializeField] private GameObject _savedActiveSprite;

	public static void Init()
	{
		// Static entry point; it loads the spoiled-replay lists from PlayerPrefs.
		InitReplaysSaving();
	}

	private void OnEnable()
	{
        // The request is sent before the observers are added. The response is handled in
        // UpdateData.
        ProfileController.Instance.GetBattleRepeates();
        Instance = this;
        
        _waiting.ShowWaiting();

		UpdateCounts();

		ProfileModel.RepeatsObservable.AddObserver(this);
        ProfileController2.ReplayLimitBuffable.AddObserver(this);

        if(_prefab!=null)
            _prefab.gameObject.SetActive(false);
    }

    private void OnDisable()
	{
		ProfileModel.RepeatsObservable.RemoveObserver(this);
		ProfileController2.ReplayLimitBuffable.RemoveObserver(this);
        Instance = null;
	}

	public void OnLastClick()
    {
        _lastActiveSprite.SetActive(true);
        _savedActiveSprite.SetActive(false);
        ShowTab(true);
    }

	public void OnSavedClick()
    {
        _savedActiveSprite.SetActive(true);
        _lastActiveSprite.SetActive(false);
        ShowTab(false);
    }
	
	public void UpdateData(IObservable data)
	{
		// Waits until both replay lists have arrived, so a partial update leaves the spinner
		// showing.
		if (ProfileController.Instance.Model.RecentlyFinishedRepeats == null || ProfileController.Instance.Model.SavedRepeats == null)
			return;

		_waiting.Hide();
		UpdateCounts();
		// Every data or limit update moves the view back to the recent tab, page 0.
		ShowTab(true);
	}
	
	private void UpdateCounts()
	{
		// Does nothing until the profile model and the shown profile's data exist.
		if (ProfileController.Instance == null || ProfileController.Instance.Model == null || ProfileView2.ShownPersonalData == null)
			return;
		
		int recentReplaysCount = 0;
		if (ProfileController.Instance.Model.RecentlyFinishedRepeats != null)
		{
			recentReplaysCount = ProfileController.Instance.Model.RecentlyFinishedRepeats.Count;
		}
		
		int savedReplaysCount = 0;
		if (ProfileController.Instance.Model.SavedRepeats != null)
		{
			savedReplaysCount = ProfileController.Instance.Model.SavedRepeats.Count;
		}

		// Counts are shown only when the profile on display belongs to the current player;
		// otherwise the labels are cleared.
		if (ProfileView2.ShownPersonalData.name == PlayerModel.CurrPlayer.Name)
		{
			_lastRepeatsCount.text = string.Format("{0}/{1}", recentReplaysCount, 10);
		}
		else
		{
			_lastRepeatsCount.text = string.Empty;
		}
		
		string extraSloats = string.Empty;
		// Slots above the initial limit are shown in an NGUI color tag. For example, a limit of 15
		// with an initial limit of 10 gives saved/10 followed by +5.
		if (ProfileController2.ReplayLimit > ConfigBattleRepeat.Instance.InitialLimit)
		{
			extraSloats = "[FF00FF]+" + (ProfileController2.ReplayLimit-ConfigBattleRepeat.Instance.InitialLimit) + "[-]";
		}

		if (ProfileView2.ShownPersonalData.name == PlayerModel.CurrPlayer.Name)
		{
			_savedRepeatsCount.text = string.Format("{0}/{1}{2}", savedReplaysCount, ConfigBattleRepeat.Instance.InitialLimit, extraSloats);
		}
		else
		{
			_savedRepeatsCount.text = string.Empty;
		}
    }

	public bool GetReplaySpoiled(string battleId)
	{
		// Matches SetReplaySpoiled's truncation, so an id such as "ABCDEFGH" is checked as
		// "ABCDEF" in both lists.
		if (battleId.Length > BattleIdLength) {
			battleId = battleId.Remove(BattleIdLength);
		}

		return _ownSpoiledReplays.Contains(battleId) || _otherSpoiledReplays.Contains(battleId);
	}
	
	public void SetReplaySpoiled(string battleId)
	{
		if (battleId.Length > BattleIdLength) {
			battleId = battleId.Remove(BattleIdLength);
		}
		
		if (ProfileController.Instance.IsOwnProfile)
        {
            // New ids go to the front, so the trim below drops the oldest entries past the cap.
            _ownSpoiledReplays.Insert(0, battleId);
        } else
        {
            _otherSpoiledReplays.Insert(0, battleId);
        }

        if (_ownSpoiledReplays.Count > MaxOwnReplays)
        {
            // Keeps only the first MaxOwnReplays entries. With 152 entries, the 2 from index 150
            // on are removed.
            _ownSpoiledReplays.RemoveRange(MaxOwnReplays, _ownSpoiledReplays.Count - MaxOwnReplays);
        }

        if (_otherSpoiledReplays.Count > MaxOtherReplays)
        {
            _otherSpoiledReplays.RemoveRange(MaxOtherReplays, _otherSpoiledReplays.Count - MaxOtherReplays);
        }

        // Both lists are written out again after every change, as ids separated by commas, with no
        // separator before the first id.
        StringBuilder sb = new StringBuilder();
        bool first = true;
        foreach (string replayId in _ownSpoiledReplays)
        {
            if (first)
            {
                first = false;
            } else
            {
                sb.Append(',');
            }
            sb.Append(replayId);
        }
        
        PlayerPrefs.SetString("OwnSpoiledReplays", sb.ToString());
        
        sb = new StringBuilder();
        first = true;
        foreach (string replayId in _otherSpoiledReplays)
        {
            if (first)
            {
                first = false;
            } else
            {
                sb.Append(',');
            }
            sb.Append(replayId);
        }
        
        PlayerPrefs.SetString("OtherSpoiledReplays", sb.ToString());
	}

    /// <summary>
    /// Clears both lists and fills them from PlayerPrefs by splitting on commas, which reverses the
    /// format written by SetReplaySpoiled.
    /// </summary>
    private static void InitReplaysSaving()
    {
        _ownSpoiledReplays.Clear();
        if (PlayerPrefs.HasKey("OwnSpoiledReplays"))
        {
            var spoiled = PlayerPrefs.GetString("OwnSpoiledReplays");
            var splitted = spoiled.Split(',');
            foreach (var battleId in splitted)
            {
                _ownSpoiledReplays.Add(battleId);
            }
        }
        
        _otherSpoiledReplays.Clear();
        if (PlayerPrefs.HasKey("OtherSpoiledReplays"))
        {
            var spoiled = PlayerPrefs.GetString("OtherSpoiledReplays");
            var splitted = spoiled.Split(',');
            foreach (var battleId in splitted)
            {
                _otherSpoiledReplays.Add(battleId);
            }
        }
    }


    #region ReplaysPageActions

	private List<RepeatInfo> GetRepeats()
	{
		return _shownRecentTab ? ProfileController.Instance.Model.RecentlyFinishedRepeats : ProfileController.Instance.Model.SavedRepeats;
	}

	private void ShowTab(bool shownRecentTab)
	{
		// Without a grid, the tab and page state is left unchanged.
		if (_replaysGrid == null) {
			return;
		}

		_shownRecentTab = shownRecentTab;
        _shownPage = 0;
		ShowReplayPage();
	}

	private void OnPageChanged(int page)
	{
		_shownPage = page;
		ShowReplayPage();
	}

	private void ShowReplayPage()
	{
		_repeats = GetRepeats();
		// Slot views are built with no table helper. The recent tab uses
		// RepeatsType.SavedFromLast10; the saved tab uses RepeatsType.Saved.
		AppUtils.UpdateEndlessScrollItems(_repeats, _shownReplays, (model, view) => {
			view.Build(model, null, _shownRecentTab ? RepeatsType.SavedFromLast10 : RepeatsType.Saved);
		}, _prefab, _draggablePanel, _replaysGrid, ref _currOffset, _pageSize, true,
			_startScrollHlp, _endScrollHlp);
	}

	private void Update()
	{
		// The endless scroll is driven every frame, but only after a tab has been shown and
		// _repeats has been set.
		if (_repeats == null) {
			return;
		}

		AppUtils.UpdateEndlessScroll(_repeats, _shownReplays, (model, view) => {
			view.Build(model, null, _shownRecentTab ? RepeatsType.SavedFromLast10 : RepeatsType.Saved);
		}, _prefab, _draggablePanel, _replaysGrid, ref _currOffset, _pageSize);
	}
	
	#endregion

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
}
