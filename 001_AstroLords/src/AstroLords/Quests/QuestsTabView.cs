/*
 * Displays the player's quests as a scrolling list split into a current tab and a completed tab,
 * filtered by the advisors that EventsQuestsView reports as enabled and sorted newest first.
 * ShowTab is the single refresh path. It is reached from the tab buttons, the combobox, advisor
 * filter changes, Show and each QuestsModel notification. It rebuilds _viewedQuestList, queues
 * viewed requests for hidden unseen quests, updates the counters and then rebuilds the views. When
 * DynamicContentPanel is assigned, views are created and destroyed in windows through the
 * IDynamicContentView methods; otherwise the AppUtils endless-scroll helpers manage them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Observers;
using AstroLords.UI;
using UnityEngine;

namespace AstroLords.Quests
{
	public class QuestsTabView : MonoBehaviour, IObserver, IDynamicContentView
	{
		public UISprite CurrentTabBlackout;
		public UISprite ArchievedTabBlackout;
		/// <summary>
		/// Awake fills this with two entries, and OnTabComboboxChanged treats index 1 as the
		/// completed tab.
		/// </summary>
		[SerializeField] private PopupListWithIcons _statusFilterCombobox;
		[SerializeField] private UITable _questsTable;
		[SerializeField] private GameObject _questsParent;
		public QuestView QuestViewPrefab;
		[SerializeField] PaginationView _pagination;
		[SerializeField] int _pageSize;
		int _shownPage;
		public UILabel CurrentCountLabel;
		public UILabel CompletedCountLabel;
		public UIDraggablePanel QuestsDraggablePanel;
		public RadioButtonController UniqueQuestSelectionController;
		/// <summary>
		/// Views that currently exist, in the same order as their quests in _viewedQuestList; with
		/// the dynamic panel, element 0 belongs to _minVisibleItemInd.
		/// </summary>
		private List<QuestView> _questViews = new List<QuestView>();
		public DynamicContentUIPanel DynamicContentPanel;

		/// <summary>
		/// Raised by OnQuestToggleClicked. UnsubscribeHandlers sets both to null, so every
		/// subscriber is dropped whenever this view is disabled.
		/// </summary>
		public static event System.Action<QuestView> OnQuestOpened;
		public static event System.Action<QuestView> OnQuestClosed;


		/// <summary>
		/// Remembers the last chosen tab, so Show, filter changes and model updates refresh the
		/// same tab.
		/// </summary>
		private bool _completedTabShown;
		/// <summary>
		/// Rebuilt by ShowTab and then pruned in UpdateCounts; the spawn methods index into it.
		/// </summary>
		private List<QuestModel> _viewedQuestList;


		#region IDynamicContentProvider

		/// <summary>
		/// Creates views for up to itemsCount quests after the last shown index and appends them.
		/// Example: with _maxVisibleItemInd 4, itemsCount 3 and 6 quests, only index 5 is created
		/// and _maxVisibleItemInd becomes 5. Returns null when the bottom is already shown.
		/// </summary>
		IEnumerable<DynamicContentItem> IDynamicContentView.SpawnItemsDown(int itemsCount, DynamicContentUIPanel parent)
		{
			if (!CanSpawnDown)
				return null;
			List<DynamicContentItem> result = new List<DynamicContentItem>();
			int i;
			for (i = _maxVisibleItemInd + 1; i <= _maxVisibleItemInd + itemsCount && i < _viewedQuestList.Count; i++)
			{
				QuestView questView = CreateView(_viewedQuestList[i], parent);
				_questViews.Add(questView);
				result.Add(questView.GetComponent<DynamicContentItem>());
			}
			// The loop leaves i one past the last created index; if nothing was created, the
			// bottom index stays unchanged.
			_maxVisibleItemInd = i - 1;
			UniqueQuestSelectionController.UpdateContents();
			return result;
		}

		/// <summary>
		/// Mirrors SpawnItemsDown upward, walking from the index above the top toward 0. Each view
		/// is inserted at the front, so _questViews keeps list order while the returned list is
		/// nearest-first. Example: _minVisibleItemInd 2 with itemsCount 5 creates indices 1 and 0
		/// and leaves _minVisibleItemInd at 0.
		/// </summary>
		IEnumerable<DynamicContentItem> IDynamicContentView.SpawnItemsUp(int itemsCount, DynamicContentUIPanel parent)
		{
			if (!CanSpawnUp)
				return null;
			List<DynamicContentItem> result = new List<DynamicContentItem>();
			int i;
			for (i = _minVisibleItemInd - 1; i >= _minVisibleItemInd - itemsCount && i >= 0; i--)
			{
				QuestView questView = CreateView(_viewedQuestList[i], parent);
				_questViews.Insert(0, questView);
				result.Add(questView.GetComponent<DynamicContentItem>());
			}
			_minVisibleItemInd = i + 1;
			UniqueQuestSelectionController.UpdateContents();
			return result;
		}

		/// <summary>
		/// Destroys up to itemsCount views from the end of _questViews and lowers
		/// _maxVisibleItemInd to match. It returns 0 while only one index is in range. Example:
		/// range 3..7 with itemsCount 2 destroys the views for 7 and 6 and sets _maxVisibleItemInd
		/// to 5.
		/// </summary>
		int IDynamicContentView.RemoveItemsDown(int itemsCount)
		{
			if (_maxVisibleItemInd == _minVisibleItemInd)
				return 0;
			int removedCount = 0;
			int i;
			for (i = _maxVisibleItemInd; i > _maxVisibleItemInd - itemsCount && i >= 0; i--)
			{
				QuestView view = _questViews[_questViews.Count - 1];
				_questViews.RemoveAt(_questViews.Count - 1);
				Destroy(view.gameObject);
				removedCount++;
			}
			_maxVisibleItemInd = i;
			UniqueQuestSelectionController.UpdateContents();
			return removedCount;
		}

		/// <summary>
		/// Destroys views from the front and advances _minVisibleItemInd. Example: range 3..7 with
		/// itemsCount 2 removes indices 3 and 4 and sets _minVisibleItemInd to 5.
		/// </summary>
		int IDynamicContentView.RemoveItemsUp(int itemsCount)
		{
			if (_maxVisibleItemInd == _minVisibleItemInd)
				return 0;
			int removedCount = 0;
			int i;
			for (i = _minVisibleItemInd; i < _minVisibleItemInd + itemsCount && i < _viewedQuestList.Count; i++)
			{
				QuestView view = _questViews[0];
				_questViews.RemoveAt(0);
				Destroy(view.gameObject);
				removedCount++;
			}
			_minVisibleItemInd = i;
			UniqueQuestSelectionController.UpdateContents();
			return removedCount;
		}
		#endregion //IDynamicContentProvider


		/// <summary>
		/// Assigned in Awake, so it refers to the most recently awakened instance.
		/// </summary>
		public static QuestsTabView Instance { get; private set; }

		#region MonoBehaviour
		void Awake()
		{
			Instance = this;
			if (CurrentTabBlackout != null)
				CurrentTabBlackout.gameObject.SetActive(false);
			if (ArchievedTabBlackout != null)
				ArchievedTabBlackout.gameObject.SetActive(false);
			// The prefab serves as an inactive template; CreateView activates each clone.
			QuestViewPrefab.gameObject.SetActive(false);
			if (_statusFilterCombobox != null)
			{
				var ids = new List<string>();
				var labels = new List<string>();
				ids.Add(string.Empty);
				labels.Add(AstroLordsLocalization.getValue("MISSIONS_CURRENT_TITLE"));
				ids.Add("3icon");
				labels.Add(AstroLordsLocalization.getValue("MISSIONS_FINALIZED_TITLE"));
				_statusFilterCombobox.SetItems(ids, labels, 0);
			}
		}

		private void SubscribeHandlers()
		{
			EventsQuestsView.OnAdvisorFilterChanged += OnFilterChanged;
		}

		private void UnsubscribeHandlers()
		{
			EventsQuestsView.OnAdvisorFilterChanged -= OnFilterChanged;

			OnQuestOpened = null;
			OnQuestClosed = null;
		}
		#endregion MonoBehaviour

		#region Actions
		public void OnCurrentTabPressed()
		{
			ShowTab(false);
		}

		public void OnCompletedTabPressed()
		{
			ShowTab(true);
		}

		public void OnTabComboboxChanged()
		{
			// Index 0 is the current entry and index 1 the finalized entry, in the order Awake
			// added them.
			var showCompletedTab = _statusFilterCombobox.SelectedInd == 1;
			ShowTab(showCompletedTab);
		}

		void OnFilterChanged(Advisors changedAdvisor)
		{
			// The quest list is not rebuilt while the events tab is active; the next Show or model
			// update applies the new advisor filter.
			if (EventsQuestsView.Instance.EventsTabActive)
				return;
			ShowTab(_completedTabShown);
		}
		#endregion//Actions

		public void Show()
		{
			gameObject.SetActive(true);
			ShowTab(_completedTabShown);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void OnEnable()
		{
			// Observation and the advisor subscription follow the enabled state, so after Hide the
			// tab gets no updates until Show enables it again.
			QuestsModel.Instance.AddObserver(this);
			SubscribeHandlers();
		}

		void OnDisable()
		{
			UnsubscribeHandlers();
			if (QuestsModel.Instance != null)
				QuestsModel.Instance.RemoveObserver(this);
		}
		#region IObserver
		/// <summary>
		/// Any model change rebuilds the whole current tab.
		/// </summary>
		public void UpdateData(IObservable data)
		{
			ShowTab(_completedTabShown);
		}
		#endregion //IObserver

		/// <summary>
		/// Counts visible quests per advisor for both lists, prunes _viewedQuestList to the shown
		/// tab, and publishes the counts. Each visible quest matches both its own advisor and ALL.
		/// An active quest adds 1 to each slot it matches; an archived quest adds ClaimedCount +
		/// FailedCount. Example: a visible archived quest with claimed 2 and failed 1 adds 3 to its
		/// advisor's slot and 3 to ALL.
		/// </summary>
		void UpdateCounts()
		{
			var count = 0;
			var active = 0;
			var completed = 0;

			var currentAdvCounts = new int[9];//9 - count of possible advisors
			var archivedAdvCounts = new int[9];

			foreach (var quest in QuestsModel.Instance.ActiveQuests)
			{
				foreach (Advisors adv in Enum.GetValues(typeof(Advisors)))
				{
					//as each quest should have advisor id, we are counting anyway
					if (QuestFilter(quest, new List<Advisors>{adv}))
						currentAdvCounts[(int)adv]++;
				}
			}
			foreach (var quest in QuestsModel.Instance.ArchievedQuests)
			{
				foreach (Advisors adv in Enum.GetValues(typeof(Advisors)))
				{
					//as each quest should have advisor id, we are counting anyway
					if (QuestFilter(quest, new List<Advisors>{adv}))
						archivedAdvCounts[(int)adv] += quest.ClaimedCount + quest.FailedCount;
				}
			}
			// Walks backward so RemoveAt does not shift entries not yet checked. A quest stays
			// only if its presence in ArchievedQuests matches the shown tab.
			for (int i = _viewedQuestList.Count - 1; i >= 0; i--)
			{
				//remove invisible and not currently shown quests
				if (!QuestFilter(_viewedQuestList[i], _completedTabShown))
				{
					_viewedQuestList.RemoveAt(i);
				}
			}
			// Totals are read from the ALL slot, which every visible quest reaches.
			active += currentAdvCounts[(int)Advisors.ALL];
			completed += archivedAdvCounts[(int)Advisors.ALL];
			count = active + completed;
			// Only the shown tab's per-advisor counts go to EventsQuestsView.
			if (_completedTabShown)
				EventsQuestsView.Instance.SetCountsForAdvisors(archivedAdvCounts);
			else
				EventsQuestsView.Instance.SetCountsForAdvisors(currentAdvCounts);
			if (EventsQuestsView.Instance.TotalCountLabel != null)
				EventsQuestsView.Instance.TotalCountLabel.text = count.ToString ();
			if (CurrentCountLabel != null)
				CurrentCountLabel.text = active.ToString();
			if (CompletedCountLabel != null)
				CompletedCountLabel.text = completed.ToString();
		}

		void ShowTab(bool completedTab)
		{
			_completedTabShown = completedTab;
			// The current-tab blackout is shown while the completed tab is up, and the other
			// blackout otherwise.
			if (CurrentTabBlackout != null)
				CurrentTabBlackout.gameObject.SetActive(completedTab);
			if (ArchievedTabBlackout != null)
				ArchievedTabBlackout.gameObject.SetActive(!completedTab);

			if (DynamicContentPanel != null)
			{
				DynamicContentPanel.Reset();
			}

			// The list must be rebuilt before UpdateCounts prunes it and before UpdateList creates
			// views from it.
			_viewedQuestList = GetQuestsToShow();
			SendViewForNotLocalizedQuests();
			UpdateCounts();

			UpdateList();
		}

		/// <summary>
		/// With DynamicContentPanel, this destroys every view and empties the visible range, so the
		/// next SpawnItemsDown starts at index 0. Without it, the list, views and scroll widgets go
		/// to AppUtils.UpdateEndlessScrollItems with a callback that binds each view through
		/// SetQuest.
		/// </summary>
		void UpdateList()
		{
			if (_questViews == null)
			{
				_questViews = new List<QuestView>();
			}

			if (DynamicContentPanel != null)
			{
				for (int i = 0; i < _questViews.Count; i++)
				{
					Destroy(_questViews[i].gameObject);
				}
				_questViews.Clear();
				InitSpawningItems();
			}				
			else
			{
				AppUtils.UpdateEndlessScrollItems(_viewedQuestList, _questViews, (model, view) => { view.SetQuest(model); },
				QuestViewPrefab, _draggablePanel, _grid, ref _currOffset, _pageSize, true, _startScrollHlp, _endScrollHlp);
			}		
		}

		/// <summary>
		/// Runs every frame and passes _currOffset by reference, so the helper can carry the scroll
		/// offset from frame to frame.
		/// </summary>
		void Update()
		{
			AppUtils.UpdateEndlessScroll(_viewedQuestList, _questViews, (model, view) => { view.SetQuest(model); },
			QuestViewPrefab, _draggablePanel, _grid, ref _currOffset, _pageSize, true, false);
		}

		void OnPageChanged(int shownPage)
		{
			// A negative page is clamped to 0.
			_shownPage = Mathf.Max(0, shownPage);
			UpdateList();
		}

		/// <summary>
		/// Accepts a visible quest when the list contains ALL or the quest's ViewConfig.Advisor; an
		/// empty list rejects every quest.
		/// </summary>
		bool QuestFilter(QuestModel quest, List<Advisors> advisorsEnabled)
		{
			if (!quest.Visible)//do not show qust twice, for active and complited tabs
				return false;
			if (advisorsEnabled.Contains(Advisors.ALL) || advisorsEnabled.Contains(quest.ViewConfig.Advisor))
				return true;
			return false;
		}

		bool QuestFilter(QuestModel quest, bool completedTabShown)
		{
			if (!quest.Visible)//do not show quest twice, for active and complited tabs
				return false;

			var isCompleted = false;

			// A quest counts as completed exactly when some archived quest has the same Id.
			foreach (var archievedQuest in QuestsModel.Instance.ArchievedQuests)
			{
				if (archievedQuest.Id == quest.Id)
				{
					isCompleted = true;
					break;
				}
			}
			if (isCompleted != completedTabShown)
				return false;

			return true;
		}

		List<QuestModel> GetQuestsToShow()
		{
			// Only advisors that EventsQuestsView reports as enabled take part in the filter.
			var questsAdvisorsEnabled = new List<Advisors>();
			foreach (Advisors adv in Enum.GetValues(typeof(Advisors)))
			{
				if (EventsQuestsView.Instance.GetAdvisorEnabled (adv))
				{
					questsAdvisorsEnabled.Add(adv);
				}
			}

			var questsToShow = new List<QuestModel>();
			IEnumerable<QuestModel> originalList = _completedTabShown ? QuestsModel.Instance.ArchievedQuests : QuestsModel.Instance.ActiveQuests;
			foreach (var quest in originalList)
			{
				if (QuestFilter(quest, questsAdvisorsEnabled))
				{
					questsToShow.Add(quest);
				}
			}
			questsToShow.Sort(delegate(QuestModel p1, QuestModel p2)
									{
										// Negating CompareTo reverses the order. For example,
										// start times 10 and 20 are listed as 20 then 10.
										return - 1 * (p1.StartTime.CompareTo(p2.StartTime));
									});
			return questsToShow;
		}

		/// <summary>
		/// Hidden active quests never reach the list, so those not yet viewed are queued to
		/// QuestsController as viewed.
		/// </summary>
		public void SendViewForNotLocalizedQuests()
		{
			foreach (var quest in QuestsModel.Instance.ActiveQuests)
			{
				if (!quest.Visible && !quest.Viewed)
				{
					QuestsController.Instance.EnqueueQuestViewedRequest(quest.Id);
				}
			}
		}

		/// <summary>
		/// Searches only the views that currently exist, so a quest outside the spawned range
		/// yields null.
		/// </summary>
		public QuestView ContainsQuestName(string requestedName)
		{
			foreach(var view in _questViews)
			{
				if(view.UniqueQuestName==requestedName)
				{
					return view;
				}
			}
			return null;
		}

		public void OnQuestToggleClicked(QuestView questView)
		{
			// A checked toggle records its quest as opened. An unchecked one clears _openedQuest
			// only when that quest has the same Id, and then OnQuestClosed is raised.
			if (questView.UiToggle.mChecked)
			{
				_openedQuest = questView.Quest;
				if (OnQuestOpened != null)
					OnQuestOpened(questView);
			}
			else
			{
				if (_openedQuest != null)
				{
					if (questView.Quest != null && _openedQuest.Id == questView.Quest.Id)
						_openedQuest = null;
				}
				if (OnQuestClosed != null)
					OnQuestClosed(questView);
			}
		}


		private void InitSpawningItems()
		{
			// An empty range keeps max one below min. For a non-empty list CanSpawnDown is then
			// true and spawning starts at 0; for an empty list both equal -1 and nothing spawns.
			_minVisibleItemInd = 0;
			_maxVisibleItemInd = -1;
		}

		private int _minVisibleItemInd;
		private int _maxVisibleItemInd;

		/// <summary>
		/// Clones the template under _questsParent with reset scale and position, and ties its
		/// DynamicContentItem to the panel before activating and binding it.
		/// </summary>
		private QuestView CreateView(QuestModel quest, DynamicContentUIPanel parent)
		{
			var view = ClassUtils.Instantiate(QuestViewPrefab, false) as QuestView;
			view.transform.parent = _questsParent.transform;
			view.transform.localScale = Vector3.one;
			view.transform.localPosition = Vector3.zero;
			view.GetComponent<DynamicContentItem>().Init(parent);
			view.gameObject.SetActive(true);
			view.SetQuest(quest);
			return view;
		}

		/// <summary>
		/// Set and cleared by OnQuestToggleClicked.
		/// </summary>
		private QuestModel _openedQuest;
		[SerializeField] private UIDraggablePanel _draggablePanel;
		[SerializeField] private UIGrid _grid;
		[SerializeField] private UISprite _startScrollHlp;
		[SerializeField] private UISprite _endScrollHlp;
		/// <summary>
		/// Scroll offset that the AppUtils helpers update through ref.
		/// </summary>
		private int _currOffset = 0;

		public bool CanSpawnDown 
		{ 
			get
			{
				// False once the last list index has a view.
				if (_maxVisibleItemInd == _viewedQuestList.Count - 1) 
					return false;
				return true;
			}
		}
		public bool CanSpawnUp 
		{
			get
			{
				if (_minVisibleItemInd <= 0)
					return false;
				return true;
			}
		}
		/// <summary>
		/// Both are true only when more than one index is in range.
		/// </summary>
		public bool CanRemoveDown { get { return _minVisibleItemInd < _maxVisibleItemInd; } }
		public bool CanRemoveUp { get { return _minVisibleItemInd < _maxVisibleItemInd; } }
	}
}
