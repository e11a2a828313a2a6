/*
 * Shows the player rating as a paged popup list that can be filtered, sorted and searched, with
 * page data supplied by RatingController. The static Show and ShowLast open the popup through
 * PopUpController and then initialise it. Each user action builds a new RatingPageState and passes
 * it to StartShowingPage, which stores it as the requested state and asks the controller for that
 * page. OnPageLoaded shows a response only if its state equals the requested one. ShowRatingPage
 * then updates the labels, the tab and sort indicators and the reusable row views. The handlers
 * must be subscribed and the rows created before the first request, and the handlers are removed
 * when this popup is closed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.UI.InternalMail;
using UnityEngine;

namespace AstroLords.UI.Rating
{
    public class RatingView : MonoBehaviour
    {
        /// <summary>
        /// Names the five score tabs. _shownTab records the tab that matches the column being
        /// sorted, and GetSortColumnByTab maps a tab back to its RatingField.
        /// </summary>
        private enum TabEnum
        {
            AliensDestroyed,
            Generals,
            Overall,
            Robberies,
            Victories
        }

        /// <summary>
        /// Used in UpdatePagination: a slider move turns into a page request only after ServerTick
        /// has moved more than this many ticks past the last slider change.
        /// </summary>
        private const long SliderReactionDelay = 300;

        /// <summary>
        /// Sets how many row views InitRows creates, and scales page indexes into record offsets,
        /// so page index 3 gives offset 3 * 14 = 42.
        /// </summary>
        [SerializeField] private int _pageSize = 14;
        public string overallTitleKey;
        public string generalsTitleKey;
        public string victoriesTitleKey;
        public string robberiesTitleKey;
        public string aliensDestroyedTitleKey;
        /// <summary>
        /// Localization key for the search placeholder. When the search label shows this text
        /// (compared without regard to case), it counts as "no search".
        /// </summary>
        public string searchKey;
		/// <summary>
		/// Each of these five descriptions is made visible only while its own column is the sorted
		/// one; ShowRatingPageState hides the others.
		/// </summary>
		public UILabel overallRatingUpdatingDescription;
		public UILabel generalsRatingUpdatingDescription;
		public UILabel victoriesRatingUpdatingDescription;
		public UILabel robberiesRatingUpdatingDescription;
		public UILabel aliensDestroyedRatingUpdatingDescription;
        public RatingRecordView _ratingRowPrefab;
        public UIGrid RowsGrid;
        public UICheckbox FilterAllCheckbox;
        public UICheckbox FilterAlliesCheckbox;
        public UICheckbox FilterEnemiesCheckbox;
        public UICheckbox FilterMeCheckbox;
		public UICheckbox FilterClanCheckbox;
        public UICheckbox FilterFractionCheckbox;
        [SerializeField] private PopupListWithIcons _filterSelection;
        /// <summary>
        /// Runs parallel to the filter popup's items: the popup index i selects
        /// _filterSelectionItems[i].
        /// </summary>
        private List<RatingFilter> _filterSelectionItems;
        public UISprite AliensDestroyedTabBackground;
        public UISprite GeneralsTabBackground;
        public UISprite OverallTabBackground;
        public UISprite RobberiesTabBackground;
        public UISprite VictoriesTabBackground;
        [SerializeField] private PopupListWithIcons _tabSelection;
        /// <summary>
        /// Runs parallel to the tab popup's items, in the order Overall, Generals, Victories,
        /// Robberies, Aliens destroyed.
        /// </summary>
        private List<RatingField> _tabSelectionItems;
        /// <summary>
        /// True only while ShowRatingPageState sets the tab popup's selection, so
        /// OnTabComboboxValueChanged ignores that change and does not start a new request.
        /// </summary>
        private bool _programmaticalChangesEnabled;
        public UILabel TabRowCaptionLabel;
        
        /// <summary>
        /// Both sprite names are assigned on each initialisation, before any page is shown.
        /// </summary>
        private string spriteNameTabUnselected;
	    private string spriteNameTabSelected;
        public UILabel PagesCountLabel;
        public UILabel ShownPageLabel;
        public UIInput ShownPageInput;
        public UILabel SearchInputLabel;
        [SerializeField] private PaginationView _pagination;
        public UISprite NameSortAscendingView;
        public UISprite NameSortDescendingView;
        public UISprite TabColumnSortAscendingView;
        public UISprite TabColumnSortDescendingView;
        public UISprite ClanSortAscendingView;
        public UISprite ClanSortDescendingView;
        public UISprite CoordinatesSortAscendingView;
        public UISprite CoordinatesSortDescendingView;

        /// <summary>
        /// Zero-based index of the page on screen; the label shows it plus one.
        /// </summary>
        private int shownPageInd;
        /// <summary>
        /// State of the page now on screen. It stays null until a page is shown, and every change
        /// handler returns while it is null.
        /// </summary>
        private RatingPageState _shownState;
        /// <summary>
        /// Static, so the tab choice persists across popup instances.
        /// </summary>
        private static TabEnum _shownTab;
        private RatingPage _shownPage;
        /// <summary>
        /// The state most recently requested. Any response whose state does not equal it is
        /// discarded.
        /// </summary>
        private RatingPageState _requestedState;
        /// <summary>
        /// Static and kept after the popup closes, so ShowLast can show the same page again without
        /// a request. InitInstanceWithPrevData needs it to be non-null.
        /// </summary>
        private static RatingPage _lastShownPage;

        private List<RatingRecordView> _ratingRows;
        /// <summary>
        /// Maps each avatar URL to the textures waiting for it, so several rows with the same URL
        /// share one entry.
        /// </summary>
        private Dictionary<string, List<UITexture>> _avatarRequests;
        /// <summary>
        /// Int64.MaxValue means no slider change is pending, because no ServerTick value can be
        /// greater than it.
        /// </summary>
        private long _prevSliderChangeTime = Int64.MaxValue;

        public int PageSize { get { return _pageSize; } }

        /// <summary>
        /// The search name may be null or empty, which shows the default state instead.
        /// </summary>
        public static void Show(string searchedUserName)
        {
	        var ratingView = PopUpController.Instance.showPopUp("Rating/Rating").GetComponent<RatingView>();
            ratingView.InitInstance(searchedUserName);
        }

        public static void ShowLast()
        {
            // Does nothing while PopUpController reports its popups as not ready.
            if (!PopUpController.Instance.PopupsInitedNotBetweenScene)
                return;

            var ratingView = PopUpController.Instance.showPopUp("Rating/Rating").GetComponent<RatingView>();
            ratingView.InitInstanceWithPrevData();
        }

        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static RatingView Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            // Polls every frame so that a slider change waiting out its delay is picked up.
            UpdatePagination();
        }

        /// <summary>
        /// The order matters. Subscribe comes before StartShowingPage so the response reaches
        /// OnPageLoaded. InitRows runs first because ShowRows indexes _ratingRows.
        /// InitAvatarsDownloading creates the dictionary that ShowRows clears.
        /// </summary>
        private void InitInstance(string searchedUserName)
        {
            RatingController.Instance.InitBeforeShow();
	        spriteNameTabSelected = "standart_tab1";
	        spriteNameTabUnselected = "standart_tab2";

			if (SearchInputLabel != null)
			    SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);

            // Accepts only digit characters; returning char 0 rejects the typed character.
            if (ShownPageInput != null)
                ShownPageInput.validator = (currentText, nextChar) =>
                {
                    if (Char.IsDigit(nextChar))
                        return nextChar;
                    return (char)0;
                };

            Subscribe();

            InitRows();
            InitAvatarsDownloading();

            if (!String.IsNullOrEmpty(searchedUserName))
            {
                // Falls back to the controller's default state when this instance has shown
                // nothing yet.
                var state = _shownState == null ? RatingController.Instance.DefaultPageState : _shownState;
                // Keeps the filter, sort column, direction and offset, and changes only the
                // searched name.
                var searcheredState = new RatingPageState(state.Filter, state.SortedColumn, searchedUserName,
                    state.SortAscending, state.Offset);

                if (SearchInputLabel != null)
                    SearchInputLabel.text = searchedUserName;

                StartShowingPage(searcheredState);
            }
            else
                StartShowingPage(RatingController.Instance.DefaultPageState);

	        // Builds five entries with empty values and localized texts. The order of the texts
	        // must match _tabSelectionItems.
	        if (_tabSelection != null)
	        {
		        var itemsValues = new List<string>();
		        var itemsTexts = new List<string>();
		        _tabSelectionItems = new List<RatingField>();

		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_OVERALL"));
		        _tabSelectionItems.Add(RatingField.OVERALL);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_GENERALS"));
		        _tabSelectionItems.Add(RatingField.SUMM_LORDS_LEVELS);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_VICTORIES"));
		        _tabSelectionItems.Add(RatingField.ARENA_WINS);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_ROBBERIES"));
		        _tabSelectionItems.Add(RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_COLUMN_ALIENDSDESTROYED"));
		        _tabSelectionItems.Add(RatingField.DESTROYED_ALIEN_BASES);

		        // IndexOf returns -1 for a column with no tab, such as NAME, and Mathf.Max turns
		        // that into 0 (Overall). _requestedState was set by StartShowingPage just above.
		        var initSelectInd = Mathf.Max(0, _tabSelectionItems.IndexOf(_requestedState.SortedColumn));

		        _tabSelection.SetItems(itemsValues, itemsTexts, initSelectInd);
	        }

	        if (_filterSelection != null)
	        {
		        var itemsValues = new List<string>();
		        var itemsTexts = new List<string>();
		        _filterSelectionItems = new List<RatingFilter>();

		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ALL"));
		        _filterSelectionItems.Add(RatingFilter.ALL);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ALLIES"));
		        _filterSelectionItems.Add(RatingFilter.ALLIES);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ENEMIES"));
		        _filterSelectionItems.Add(RatingFilter.ENEMIES);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_ME"));
		        _filterSelectionItems.Add(RatingFilter.ME);
		        itemsValues.Add(string.Empty);
		        itemsTexts.Add(AstroLordsLocalization.getValue("GAME_RATING_FILTERS_CLAN"));
		        _filterSelectionItems.Add(RatingFilter.CLANS);
				itemsValues.Add(string.Empty);
				itemsTexts.Add(AstroLordsLocalization.getValue("DIPLOMACY_FRACTION_TITLE"));
				_filterSelectionItems.Add(RatingFilter.FRACTIONS);

		        // Selects the entry whose position in _filterSelectionItems matches the requested
		        // filter.
		        _filterSelection.SetItems(itemsValues, itemsTexts, _filterSelectionItems.IndexOf(_requestedState.Filter));
	        }
        }

        /// <summary>
        /// Reopens the popup on the cached page. A searched name equal to the current player's
        /// name, such as the one GetSearchedName fills in, is treated as no search.
        /// </summary>
        private void InitInstanceWithPrevData()
        {
	        RatingController.Instance.InitBeforeShow();
	        spriteNameTabSelected = "standart_tab1";
	        spriteNameTabUnselected = "standart_tab2";

	        var prevSearchText = _lastShownPage.PageState.SearchedUsername;
	        if (prevSearchText == PlayerModel.CurrPlayer.Name)
		        prevSearchText = string.Empty;

			if (SearchInputLabel != null)
            {
                if (!string.IsNullOrEmpty(prevSearchText))
		            SearchInputLabel.text = prevSearchText;
                else
                    SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);
            }

            // Same digit-only validator as in InitInstance.
            if (ShownPageInput != null)
                ShownPageInput.validator = (currentText, nextChar) =>
                { 
                    if (Char.IsDigit(nextChar)) 
                        return nextChar; 
                    return (char)0; 
                };

            Subscribe();

            InitRows();
            InitAvatarsDownloading();

            // Sets the search label back to the localized placeholder, replacing any text restored
            // above.
            ResetSearch();

            // Shows the cached page directly, with no request and no waiting popup;
            // _requestedState is left unchanged.
            ShowRatingPage(_lastShownPage);
        }

        public void HideWindow()
        {
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// Every popup close raises this event, so it reacts only when this popup is the one
        /// closed.
        /// </summary>
        private void OnPopupControllerClosedPopup(GameObject closedPopup)
        {
            if (closedPopup != gameObject)
                return;

            Unsubscribe();
            DestroyAvatarsDownloading();
        }

        /// <summary>
        /// Paired with Unsubscribe, which runs only from OnPopupControllerClosedPopup.
        /// </summary>
        private void Subscribe()
        {
            RatingController.Instance.OnRatingPageReceived += OnPageLoaded;
            PopUpController.Instance.onClosePopUp += OnPopupControllerClosedPopup;

            if (_pagination != null)
                _pagination.OnPageChanged += OnPaginationPageChanged;
        }

        private void Unsubscribe()
        {
            RatingController.Instance.OnRatingPageReceived -= OnPageLoaded;
            PopUpController.Instance.onClosePopUp -= OnPopupControllerClosedPopup;

            if (_pagination != null)
                _pagination.OnPageChanged -= OnPaginationPageChanged;
        }

        private void OnDestroy()
        {

        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Each checkbox handler acts only when its checkbox is checked, so calls made while it is
        /// unchecked do nothing.
        /// </summary>
        public void OnFilterAllPressed()
        {
            if (FilterAllCheckbox.isChecked)
                ChangeFilter(RatingFilter.ALL);
        }

        public void OnFilterAlliesPressed()
        {
            if (FilterAlliesCheckbox.isChecked)
                ChangeFilter(RatingFilter.ALLIES);
        }

        public void OnFilterEnemiesPressed()
        {
            if (FilterEnemiesCheckbox.isChecked)
                ChangeFilter(RatingFilter.ENEMIES);
        }

        public void OnFilterMePressed()
        {
            if (FilterMeCheckbox.isChecked)
                ChangeFilter(RatingFilter.ME);
        }

		public void OnFilterClansPressed()
		{
			if (FilterClanCheckbox.isChecked)
				ChangeFilter(RatingFilter.CLANS);
		}

        public void OnFilterFractionsPressed()
        {
            if (FilterFractionCheckbox.isChecked)
                ChangeFilter(RatingFilter.FRACTIONS);
        }

        /// <summary>
        /// Ignored while ShowRatingPageState is setting the selection. Otherwise the selected index
        /// is mapped to a filter through the parallel list.
        /// </summary>
        public void OnFilterComboboxValueChanged()
        {
            if (_programmaticalChangesEnabled)
                return;

            var filter = _filterSelectionItems[_filterSelection.SelectedInd];
            ChangeFilter(filter);
        }

        public void OnSearchNamePressed()
        {
            SearchView.ShowSearch(AstroLordsLocalization.getValue("GAME_RATING_SEARCHINRATING"), OnPlayerNameSelected);
        }

        /// <summary>
        /// Ignores null or empty input. Strips one trailing '|' (for example "Name|" becomes
        /// "Name") and ignores the placeholder text itself.
        /// </summary>
        private void OnPlayerNameSelected(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

			if (name[name.Length - 1] == '|')
			{
				name = name.Remove(name.Length - 1);
			}

			if (name != AstroLordsLocalization.getValue(searchKey))
			    SearchPlayer(name);
        }

        /// <summary>
        /// Tab presses pass canChangeAscending false, so pressing the current tab again does
        /// nothing. A new tab always starts in descending order.
        /// </summary>
        public void OnAliensDestroyedTabPressed()
        {
            ChangeSortColumn(RatingField.DESTROYED_ALIEN_BASES, false, true);
        }

        public void OnGeneralsTabPressed()
        {
            ChangeSortColumn(RatingField.SUMM_LORDS_LEVELS, false, true);
        }

        public void OnOverallTabPressed()
        {
            ChangeSortColumn(RatingField.OVERALL, false, true);
        }

        public void OnRobberiesTabPressed()
        {
            ChangeSortColumn(RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS, false, true);
        }

        public void OnVictoriesTabPressed()
        {
            ChangeSortColumn(RatingField.ARENA_WINS, false, true);
        }

        public void OnTabComboboxValueChanged()
        {
            if (_programmaticalChangesEnabled)
                return;

            var sortColumn = _tabSelectionItems[_tabSelection.SelectedInd];
            ChangeSortColumn(sortColumn, false, true);
        }

        /// <summary>
        /// Header clicks pass canChangeAscending true, so clicking the column already sorted flips
        /// the direction.
        /// </summary>
        public void OnSortByNumberPressed()
        {
            var sortColumn = GetSortColumnByTab(TabEnum.Overall);
            ChangeSortColumn(sortColumn, true, false);
        }

        public void OnSortByNamePressed()
        {
            ChangeSortColumn(RatingField.NAME, true, false);
        }

        /// <summary>
        /// Uses _shownTab so that the shared tab-column header sorts by whichever tab is active.
        /// </summary>
        public void OnSortByCurrTabPressed()
        {
            var sortColumn = GetSortColumnByTab(_shownTab);
            ChangeSortColumn(sortColumn, true, false);
        }

        /// <summary>
        /// The default branch handles Overall and any value not listed. Its position among the
        /// cases does not affect which branch matches.
        /// </summary>
        private static RatingField GetSortColumnByTab(TabEnum tab)
        {
            switch (tab)
            {
                case TabEnum.AliensDestroyed:
                    return RatingField.DESTROYED_ALIEN_BASES;
                case TabEnum.Generals:
                    return RatingField.SUMM_LORDS_LEVELS;
                default:
                    return RatingField.OVERALL;
                case TabEnum.Robberies:
                    return RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS;
                case TabEnum.Victories:
                    return RatingField.ARENA_WINS;
            }
        }

        public void OnSortByClanPressed()
        {
            ChangeSortColumn(RatingField.CLAN_NAME, true, false);
        }

        public void OnSortByCoordinatesPressed()
        {
            ChangeSortColumn(RatingField.COORDINATES, true, false);
        }

        public void OnFirstPagePressed()
        {
            ChangePage(0);
        }

        /// <summary>
        /// Does nothing until a page has been shown.
        /// </summary>
        public void OnLastPagePressed()
        {
            if (_shownPage != null)
                ChangePage(_shownPage.TotalPagesCount - 1);
        }

        /// <summary>
        /// Depends on the clamping in ChangePage. On page 0, prev clamps -1 to 0, which equals
        /// shownPageInd, so no request is made.
        /// </summary>
        public void OnPrevPagePressed()
        {
            ChangePage(shownPageInd - 1);
        }

        public void OnNextPagePressed()
        {
            ChangePage(shownPageInd + 1);
        }

        /// <summary>
        /// Removes every non-digit and converts the 1-based input to a 0-based index, so "1a2"
        /// becomes 12 and then ChangePage(11). Text that is empty after stripping, or too large for
        /// Int32, fails TryParse, and the label is restored to the current page.
        /// </summary>
        public void OnEnteredPage()
        {
            int targetPage;
            var pageStr = ShownPageLabel.text;
            
            for (int i = pageStr.Length - 1; i >= 0; i--)
            {
                if (!Char.IsDigit(pageStr[i]))
                    pageStr = pageStr.Remove(i, 1);
            }

            if (Int32.TryParse(pageStr, out targetPage))
                ChangePage(targetPage - 1);
            else
                ShownPageLabel.text = (shownPageInd + 1).ToString();
        }

        /// <summary>
        /// Only records the time. The page change happens later in UpdatePagination, so a
        /// continuous drag sends a single request.
        /// </summary>
        public void OnPaginationPageChanged(int page)
        {
            _prevSliderChangeTime = AppGlobalVariables.ServerTick;
        }

        private void UpdatePagination()
        {
            // Example: a change at tick 1000 fires at the first Update where ServerTick exceeds
            // 1300. The time is then reset so the change fires only once.
            if (_prevSliderChangeTime < AppGlobalVariables.ServerTick - SliderReactionDelay)
            {
				ChangePage(_pagination.CurrPage);
                _prevSliderChangeTime = Int64.MaxValue;
            }
        }

        private void ResetSearch()
        {
            if (SearchInputLabel != null)
                SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);
        }

        /// <summary>
        /// Returns the label text if it differs from the placeholder, compared without regard to
        /// case, and otherwise the player's own name, upper-cased either way ("bob" becomes "BOB").
        /// </summary>
        private string GetSearchedName(RatingFilter filter)
        {
            string searchedName;
            var searchKeyTxt = AstroLordsLocalization.getValue(searchKey);

            if (SearchInputLabel != null && SearchInputLabel.text.ToUpper() != searchKeyTxt.ToUpper())
                searchedName = SearchInputLabel.text;
            else
                searchedName = RatingController.PlayerName;

			return searchedName.ToUpper();
        }

        /// <summary>
        /// Does nothing before the first page or when the filter is unchanged. Starts from offset 0
        /// and saves the sort and filter to local config as soon as the request is sent, before any
        /// response arrives.
        /// </summary>
        private void ChangeFilter(RatingFilter filter)
        {
            if (_shownState == null || _shownState.Filter == filter)
                return;

            var searchedName = GetSearchedName(filter);

            var newState = new RatingPageState(filter, _shownState.SortedColumn, searchedName,
                _shownState.SortAscending, 0);

            StartShowingPage(newState);

	        RatingController.SaveLocalConfig(newState.SortedColumn, newState.Filter, newState.SortAscending);
        }

        /// <summary>
        /// The name comparison ignores case. Offset -1 is passed instead of a page offset, as
        /// ChangeSortColumn also does.
        /// </summary>
        private void SearchPlayer(string playerName)
        {
            if (_shownState == null || _shownState.SearchedUsername.ToUpper() == playerName.ToUpper())
                return;

            var targetPage = -1;
            var newState = new RatingPageState(_shownState.Filter, _shownState.SortedColumn, playerName,
                _shownState.SortAscending, targetPage);
            StartShowingPage(newState);
        }

        /// <summary>
        /// Example: OVERALL is sorted descending. OnSortByNumberPressed (true, false) finds the
        /// same column and flips it to ascending. OnOverallTabPressed (false, true) returns early.
        /// Any tab press on another column forces descending.
        /// </summary>
        private void ChangeSortColumn(RatingField sortedColumn, bool canChangeAscending, bool forceSortDescending)
        {
            if (_shownState == null)
                return;

            var sortAsc = _shownState.SortAscending;
            if (_shownState.SortedColumn == sortedColumn)
            {
                if (!canChangeAscending)
                    return;

                sortAsc = !sortAsc;
            }

            if (forceSortDescending)
                sortAsc = false;

			var searchedName = GetSearchedName(_shownState.Filter);

            var newState = new RatingPageState(_shownState.Filter, sortedColumn, searchedName, sortAsc, -1);
            StartShowingPage(newState);

			RatingController.SaveLocalConfig(newState.SortedColumn, newState.Filter, newState.SortAscending);
        }

        /// <summary>
        /// Resets the search label, so paging always requests with an empty searched name.
        /// </summary>
        private void ChangePage(int page)
        {
            if (_shownState == null || _shownPage == null)
                return;

			if (SearchInputLabel != null)
				SearchInputLabel.text = AstroLordsLocalization.getValue(searchKey);
            
            int totalPages = _shownPage.TotalPagesCount;
            // Mathf.Clamp checks the minimum first. With 5 pages, 7 becomes 4. With 0 pages the
            // maximum is -1, so any page of 0 or more becomes -1 and the next check returns.
            page = Mathf.Clamp(page, 0, totalPages - 1);

            if (shownPageInd == page || page == -1)
                return;

            shownPageInd = page;

            // Offset is the 0-based page times _pageSize.
            var newState = new RatingPageState(_shownState.Filter, _shownState.SortedColumn, 
				string.Empty, _shownState.SortAscending, shownPageInd * _pageSize);

            StartShowingPage(newState);
        }

	    /// <summary>
	    /// Needs a shown page. It changes _shownState in place, and that object is also the
	    /// PageState of _shownPage and _lastShownPage, then requests the same state again.
	    /// </summary>
	    public void Refresh()
	    {
		    _shownState.ChangePlayerName(GetSearchedName(_shownState.Filter));
            StartShowingPage(_shownState);
	    }

        /// <summary>
        /// The requested state is recorded before the request, so OnPageLoaded can match the
        /// response even if it is delivered during RequestPage.
        /// </summary>
        private void StartShowingPage(RatingPageState state)
        {
            _requestedState = state;

            WaitingTimerPopup.Show();
            RatingController.Instance.RequestPage(state, _pageSize);
        }

        /// <summary>
        /// Hides the waiting popup for every response, including stale ones. A null or non-matching
        /// page only resets the search label.
        /// </summary>
        private void OnPageLoaded(RatingPage page)
        {
            WaitingTimerPopup.Hide();

            if (page == null || !page.PageState.Equals(_requestedState))
            {
                ResetSearch();
                return;
            }

            ShowRatingPage(page);
        }

        private void ShowRatingPage(RatingPage page)
        {
            // _shownState, _shownPage and the static _lastShownPage all come from the same page
            // object.
            _shownState = page.PageState;
            ShowRatingPageState(page.PageState);

            _shownPage = page;
            _lastShownPage = page;

            if (PagesCountLabel != null)
                PagesCountLabel.text = page.TotalPagesCount.ToString();

			if (_pagination != null)
				_pagination.SetPagesCount(page.TotalPagesCount, page.PageState.Offset / _pageSize);

            if (ShownPageLabel != null)
            {
                // The division is done on integers before the cast, so CeilToInt never rounds up:
                // offset 20 with size 14 gives index 1, shown as "2".
                shownPageInd = Mathf.CeilToInt((float) (page.PageState.Offset / _pageSize));
                ShownPageLabel.text = (shownPageInd + 1).ToString();
            }

            ShowRows(page);
        }

        /// <summary>
        /// Checks only the matching filter checkbox. The null check on FilterAllCheckbox stands for
        /// all six.
        /// </summary>
        private void ShowRatingPageState(RatingPageState state)
        {
            if (FilterAllCheckbox != null)
            {
                switch (state.Filter)
                {
                    case RatingFilter.ALL:
                        FilterAllCheckbox.isChecked = true;
                        break;
                    case RatingFilter.ALLIES:
                        FilterAlliesCheckbox.isChecked = true;
                        break;
                    case RatingFilter.CLANS:
                        FilterClanCheckbox.isChecked = true;
                        break;
                    case RatingFilter.ENEMIES:
                        FilterEnemiesCheckbox.isChecked = true;
                        break;
                    case RatingFilter.ME:
                        FilterMeCheckbox.isChecked = true;
                        break;
                    case RatingFilter.FRACTIONS:
                        FilterFractionCheckbox.isChecked = true;
                        break;
                }
            }

	        // Hides every description first. Only the five tab columns turn one back on, so NAME,
	        // CLAN_NAME and COORDINATES leave them all hidden and leave _shownTab and the tab
	        // sprites unchanged.
	        overallRatingUpdatingDescription.gameObject.SetActive(false);
	        generalsRatingUpdatingDescription.gameObject.SetActive(false);
	        victoriesRatingUpdatingDescription.gameObject.SetActive(false);
	        robberiesRatingUpdatingDescription.gameObject.SetActive(false);
	        aliensDestroyedRatingUpdatingDescription.gameObject.SetActive(false);

            switch (state.SortedColumn)
            {
                case RatingField.ARENA_WINS:
                    UnsetTabs();
                    if (VictoriesTabBackground != null)
                        VictoriesTabBackground.spriteName = spriteNameTabSelected;
                    if (TabRowCaptionLabel != null)
                        TabRowCaptionLabel.text = AstroLordsLocalization.getValue(victoriesTitleKey);
		            victoriesRatingUpdatingDescription.gameObject.SetActive(true);
                    _shownTab = TabEnum.Victories;
                    break;
                case RatingField.DESTROYED_ALIEN_BASES:
                    UnsetTabs();
                    if (AliensDestroyedTabBackground != null)
                        AliensDestroyedTabBackground.spriteName = spriteNameTabSelected;
                    if (TabRowCaptionLabel != null)
                        TabRowCaptionLabel.text = AstroLordsLocalization.getValue(aliensDestroyedTitleKey);
					aliensDestroyedRatingUpdatingDescription.gameObject.SetActive(true);
                    _shownTab = TabEnum.AliensDestroyed;
                    break;
                case RatingField.SUMM_LORDS_LEVELS:
                    UnsetTabs();
                    if (GeneralsTabBackground != null)
                        GeneralsTabBackground.spriteName = spriteNameTabSelected;
                    if (TabRowCaptionLabel != null)
                        TabRowCaptionLabel.text = AstroLordsLocalization.getValue(generalsTitleKey);
					generalsRatingUpdatingDescription.gameObject.SetActive(true);
                    _shownTab = TabEnum.Generals;
                    break;
                case RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS:
                    UnsetTabs();
                    if (RobberiesTabBackground != null)
                        RobberiesTabBackground.spriteName = spriteNameTabSelected;
                    if (TabRowCaptionLabel != null)
                        TabRowCaptionLabel.text = AstroLordsLocalization.getValue(robberiesTitleKey);
					robberiesRatingUpdatingDescription.gameObject.SetActive(true);
                    _shownTab = TabEnum.Robberies;
                    break;
                case RatingField.OVERALL:
                    UnsetTabs();
                    if (OverallTabBackground != null)
                        OverallTabBackground.spriteName = spriteNameTabSelected;
                    if (TabRowCaptionLabel != null)
                        TabRowCaptionLabel.text = AstroLordsLocalization.getValue(overallTitleKey);
					overallRatingUpdatingDescription.gameObject.SetActive(true);
                    _shownTab = TabEnum.Overall;
                    break;
            }

			// The flag is raised around the assignment so OnTabComboboxValueChanged ignores it. A
			// column with no tab selects index 0.
			if (_tabSelection != null && _tabSelectionItems != null)
			{
				_programmaticalChangesEnabled = true;

				var sortColumnInd = _tabSelectionItems.IndexOf(state.SortedColumn);
				_tabSelection.SelectedInd = Mathf.Max(0, sortColumnInd);

				_programmaticalChangesEnabled = false;
			}

            // The null check on TabColumnSortAscendingView stands for all eight sort arrows, here
            // and in the switch below.
            if (TabColumnSortAscendingView != null)
            {
	            TabColumnSortAscendingView.gameObject.SetActive(false);
	            TabColumnSortDescendingView.gameObject.SetActive(false);
	            NameSortAscendingView.gameObject.SetActive(false);
	            NameSortDescendingView.gameObject.SetActive(false);
	            ClanSortAscendingView.gameObject.SetActive(false);
	            ClanSortDescendingView.gameObject.SetActive(false);
	            CoordinatesSortAscendingView.gameObject.SetActive(false);
	            CoordinatesSortDescendingView.gameObject.SetActive(false);
            }

            // All five tab columns share the single tab-column arrow pair.
            switch (state.SortedColumn)
            {
                case RatingField.ARENA_WINS:
                case RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS:
                case RatingField.DESTROYED_ALIEN_BASES:
                case RatingField.SUMM_LORDS_LEVELS:
                case RatingField.OVERALL:
                    if (TabColumnSortAscendingView != null)
                    {
                        if (state.SortAscending)
                        {
                            TabColumnSortAscendingView.gameObject.SetActive(true);
                        }
                        else
                        {
                            TabColumnSortDescendingView.gameObject.SetActive(true);
                        }
                    }
                    break;
                case RatingField.NAME:
                    if (TabColumnSortAscendingView != null)
                    {
                        if (state.SortAscending)
                        {
                            NameSortAscendingView.gameObject.SetActive(true);
                        }
                        else
                        {
                            NameSortDescendingView.gameObject.SetActive(true);
                        }
                    }
                    break;
                case RatingField.CLAN_NAME:
                    if (TabColumnSortAscendingView != null)
                    {
                        if (state.SortAscending)
                        {
                            ClanSortAscendingView.gameObject.SetActive(true);
                        }
                        else
                        {
                            ClanSortDescendingView.gameObject.SetActive(true);
                        }
                    }
                    break;
                case RatingField.COORDINATES:
                    if (TabColumnSortAscendingView != null)
                    {
                        if (state.SortAscending)
                        {
                            CoordinatesSortAscendingView.gameObject.SetActive(true);
                        }
                        else
                        {
                            CoordinatesSortDescendingView.gameObject.SetActive(true);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The null check on AliensDestroyedTabBackground stands for all five tab backgrounds.
        /// </summary>
        private void UnsetTabs()
        {
            if (AliensDestroyedTabBackground != null)
            {
                AliensDestroyedTabBackground.spriteName = spriteNameTabUnselected;
                GeneralsTabBackground.spriteName = spriteNameTabUnselected;
                OverallTabBackground.spriteName = spriteNameTabUnselected;
                RobberiesTabBackground.spriteName = spriteNameTabUnselected;
                VictoriesTabBackground.spriteName = spriteNameTabUnselected;
            }
        }

        /// <summary>
        /// Destroys the rows from any earlier initialisation, in reverse order, and creates
        /// _pageSize fresh rows under RowsGrid. The prefab itself is deactivated.
        /// </summary>
        private void InitRows()
        {
            _ratingRowPrefab.gameObject.SetActive(false);

            if (_ratingRows != null)
            {
                for (int i = _ratingRows.Count - 1; i >= 0; i--)
                    Destroy(_ratingRows[i].gameObject);
            }

            _ratingRows = new List<RatingRecordView>();
            for (int i = 0; i < _pageSize; i++)
            {
                var newRow = ClassUtils.Instantiate(_ratingRowPrefab, false) as RatingRecordView;
                newRow.transform.parent = RowsGrid.transform;
                newRow.transform.localScale = Vector3.one;
                newRow.transform.localPosition = Vector3.zero;

                _ratingRows.Add(newRow);
            }
        }

        /// <summary>
        /// Pending avatar requests are dropped first. The rank is Offset + i + 1, so offset 28 and
        /// i 0 give rank 29. A row is highlighted when HighlightedPlayerIndex equals its absolute
        /// index. PlayerRecords.Count must not exceed _pageSize.
        /// </summary>
        private void ShowRows(RatingPage page)
        {
            ResetAvatarDownloading();

            for (int i = 0; i < page.PlayerRecords.Count; i++)
            {
                _ratingRows[i].gameObject.SetActive(true);
                _ratingRows[i].Show(page.PageState.Offset + i + 1, page.PlayerRecords[i], 
                    page.PageState.SortedColumn, page.HighlightedPlayerIndex == i + page.PageState.Offset);
            }

            // Hides the rows left unused on a short last page.
            for (int i = page.PlayerRecords.Count; i < _ratingRows.Count; i++)
            {
                _ratingRows[i].gameObject.SetActive(false);
            }

            // Repositions now and also sets repositionNow, which asks the grid to reposition
            // again.
            RowsGrid.Reposition();
            RowsGrid.repositionNow = true;
        }

        private void InitAvatarsDownloading()
        {
            _avatarRequests = new Dictionary<string, List<UITexture>>();
            // OnAvatarLoaded is static, so DestroyAvatarsDownloading must remove this handler when
            // the popup closes.
            RatingController.OnAvatarLoaded += OnAvatarDownloaded;
        }

        private void DestroyAvatarsDownloading()
        {
            RatingController.OnAvatarLoaded -= OnAvatarDownloaded;
        }

        /// <summary>
        /// Ignores null or empty URLs. It adds the texture to the URL's waiting list and calls
        /// StartLoadAvatar on every call, even when that URL is already waiting.
        /// </summary>
        private void AddAvatarDownloadRequest(string url, UITexture avatarSprite)
        {
            if (url == null || url == string.Empty)
                return;

            if (_avatarRequests.ContainsKey(url))
                _avatarRequests[url].Add(avatarSprite);
            else
                _avatarRequests.Add(url, new List<UITexture> { avatarSprite });

            RatingController.StartLoadAvatar(url);
        }

        /// <summary>
        /// Assigns the avatar to every texture waiting for this URL and removes the entry. URLs not
        /// in the dictionary, such as those cleared by ResetAvatarDownloading, are ignored.
        /// </summary>
        private void OnAvatarDownloaded(string url, Texture2D avatar)
        {
            if (!_avatarRequests.ContainsKey(url))
                return;

            var avatarSprites = _avatarRequests[url];
            foreach (var sprite in avatarSprites)
                sprite.mainTexture = avatar;

            _avatarRequests.Remove(url);
        }

        /// <summary>
        /// Clearing means that downloads for a previous page finishing late do not overwrite the
        /// avatars of reused rows.
        /// </summary>
        private void ResetAvatarDownloading()
        {
            _avatarRequests.Clear();
        }
    }
}
