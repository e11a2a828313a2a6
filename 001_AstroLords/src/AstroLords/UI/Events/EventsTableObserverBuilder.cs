/*
 * Lists the model's events newest first in a scrollable panel. UpdateData copies and sorts the
 * events. With a dynamic panel it resets the panel and empties the visible window; the panel then
 * calls the IDynamicContentView spawn and remove methods, which grow or shrink that window of
 * built slots. Without a panel, a paged endless scroll driven from Update is used instead.
 * Per-event checkboxes and the select-all checkbox are kept in step through a reentrancy flag, and
 * deletion of checked, chosen or all events goes through EventService.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Events;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Events
{
	public sealed class EventsTableObserverBuilder : BaseObserverBuilder<EventsModel>, IDynamicContentView
	{
		[SerializeField]
		UIDraggablePanel _draggablePanel;
		[SerializeField]
		UnicalUIToggleSectionBehaviour _unicalSectionBehaviour;
		[SerializeField]
		EventSlotObserverBuilder _prefabItem;
		[SerializeField]
		UIGrid _parent;
		[SerializeField]
		UISprite _startScrollHlp;
		[SerializeField]
		UISprite _endScrollHlp;
		/// <summary>
		/// Page size passed to both endless-scroll helper calls.
		/// </summary>
		[SerializeField]
		int _pageSize = 5;
		int _currOffset;
		List<EventSlotObserverBuilder> _shownEvents = new List<EventSlotObserverBuilder>();
		[SerializeField]
		UICheckbox _allItemsCheckbox;
		[SerializeField]
		RadioButtonController UniqueEventSelectionController;
		List<BaseEventItemData> _viewedEventsModel;
		float prevTweenerYSize;
		float prevTweenerYPos;
		GameObject prevTweener;
		/// <summary>
		/// Set while code changes checkbox states, so the change callbacks that result do not
		/// recompute select-all.
		/// </summary>
		bool _programaticallChangingCheckboxes;
		public DynamicContentUIPanel DynamicContentPanel;
		/// <summary>
		/// Inclusive index range into _viewedEventsModel of the built slots, kept in step with the
		/// order of _shownEvents; min 0 with max -1 means none are built.
		/// </summary>
		int _minVisibleItemInd;
		int _maxVisibleItemInd;
		[SerializeField]
		EditModeView _editModeView;
		[SerializeField]
		WaitingArrowWithBlackout _deleteAllWaiting;

		/// <summary>
		/// Builds up to itemsCount slots after the current last one, stopping at the list end, and
		/// appends them. Example: with max 4, count 3 and 6 events, only index 5 is built and max
		/// becomes 5.
		/// </summary>
		IEnumerable<DynamicContentItem> IDynamicContentView.SpawnItemsDown(int itemsCount, DynamicContentUIPanel parent)
		{
			if (!CanSpawnDown)
				return null;

			var result = new List<DynamicContentItem>();
			int i = _maxVisibleItemInd + 1;
			for (; i <= _maxVisibleItemInd + itemsCount && i < _viewedEventsModel.Count; i++)
			{
				//initializing base element from prefab
				EventSlotObserverBuilder element = CreateView(_viewedEventsModel[i], parent);
				_shownEvents.Add(element);
				result.Add(element.GetComponent<DynamicContentItem>());
			}
			// i has stopped one past the last built index.
			_maxVisibleItemInd = i - 1;

			UniqueEventSelectionController.UpdateContents();

			return result;
		}

		/// <summary>
		/// Builds slots above the first one in descending index order, inserting each at the front
		/// of _shownEvents so it stays in index order. Example: with min 3 and count 5, indices 2,
		/// 1 and 0 are built and min becomes 0.
		/// </summary>
		IEnumerable<DynamicContentItem> IDynamicContentView.SpawnItemsUp(int itemsCount, DynamicContentUIPanel parent)
		{
			if (!CanSpawnUp)
				return null;

			var result = new List<DynamicContentItem>();
			int i = _minVisibleItemInd - 1;
			for (; i >= _minVisibleItemInd - itemsCount && i >= 0; i--)
			{
				//initializing base element from prefab
				EventSlotObserverBuilder element = CreateView(_viewedEventsModel[i], parent);
				_shownEvents.Insert(0, element);
				result.Add(element.GetComponent<DynamicContentItem>());
			}
			_minVisibleItemInd = i + 1;

			UniqueEventSelectionController.UpdateContents();

			return result;
		}

		int IDynamicContentView.RemoveItemsDown(int itemsCount)
		{
			// Returns 0 when the window holds exactly one slot, and also when none are built (min
			// 0, max -1 is not equal, so that case goes through the loop).
			if (_maxVisibleItemInd == _minVisibleItemInd)
				return 0;

			int removedItemCount = 0;
			int i = _maxVisibleItemInd;
			// Takes slots from the end of the window. Example: with min 2, max 6 and count 3,
			// indices 6, 5 and 4 are destroyed and max becomes 3.
			for (; i > _maxVisibleItemInd - itemsCount && i >= 0; i--)
			{
				EventSlotObserverBuilder childObject = _shownEvents[_shownEvents.Count - 1];
				_shownEvents.RemoveAt(_shownEvents.Count - 1);
				Destroy(childObject.gameObject);
				removedItemCount++;
			}
			_maxVisibleItemInd = i;

			UniqueEventSelectionController.UpdateContents();

			return removedItemCount;
		}

		int IDynamicContentView.RemoveItemsUp(int itemsCount)
		{
			if (_maxVisibleItemInd == _minVisibleItemInd)
				return 0;

			int removedItemCount = 0;
			int i = _minVisibleItemInd;
			// Takes slots from the front. Example: with min 2, max 6 and count 2, indices 2 and 3
			// are destroyed and min becomes 4.
			for (; i < _minVisibleItemInd + itemsCount && i < _viewedEventsModel.Count; i++)
			{
				EventSlotObserverBuilder childObject = _shownEvents[0];
				_shownEvents.RemoveAt(0);
				Destroy(childObject.gameObject);
				removedItemCount++;
			}
			_minVisibleItemInd = i;

			UniqueEventSelectionController.UpdateContents();

			return removedItemCount;
		}

		protected override void UpdateData(EventsModel observedData)
		{
			// A null model leaves the current list and slots untouched.
			if (observedData == null)
				return;

			base.UpdateData(observedData);
			// Works on a copy, so sorting does not reorder the model's own list.
			_viewedEventsModel = new List<BaseEventItemData>(observedData.EventItems);
			// Sorts newest first by time; null entries sort before all others.
			_viewedEventsModel.Sort((x, y) =>
			{
				if (x == null && y == null)
					return 0;
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				return -1 * x.eventInfo.time.CompareTo(y.eventInfo.time);
			});

			if (DynamicContentPanel != null)
			{
				// The panel is reset and every built slot destroyed before the window restarts, so
				// spawning begins again from the top of the new list.
				DynamicContentPanel.Reset();

				if (_shownEvents == null)
				{
					_shownEvents = new List<EventSlotObserverBuilder>();
				}
				else
				{
					for (int i = 0; i < _shownEvents.Count; i++)
					{
						Destroy(_shownEvents[i].gameObject);
					}
					_shownEvents.Clear();
				}

				for (int i = 0; i < _viewedEventsModel.Count; i++)
				{
					// Each event's checked state is overwritten with the select-all state, so
					// individual selections do not survive a model update.
					_viewedEventsModel[i].eventInfo.IsChecked = _allItemsCheckbox.isChecked;
				}

				if (_viewedEventsModel.Count == 0)
				{
					// An empty list cannot count as all checked, so select-all is cleared.
					_allItemsCheckbox.isChecked = false;
				}

				InitSpawningItems();
			}
			else
				UpdateList();
		}

		/// <summary>
		/// Path without a dynamic panel: leaves edit mode and lets the endless-scroll helper fill
		/// slots through Build.
		/// </summary>
		void UpdateList()
		{
			if (_editModeView != null)
				_editModeView.EnableEditMode(false, false);
			AppUtils.UpdateEndlessScrollItems(_viewedEventsModel, _shownEvents, (model, view) => view.Build(model, this),
						_prefabItem, _draggablePanel, _parent, ref _currOffset, _pageSize, true, _startScrollHlp, _endScrollHlp);
		}

		void Update()
		{
			// Runs every frame whichever path UpdateData took, with the same lists and offset as
			// UpdateList.
			AppUtils.UpdateEndlessScroll(_viewedEventsModel, _shownEvents, (model, view) => view.Build(model, this),
						_prefabItem, _draggablePanel, _parent, ref _currOffset, _pageSize, true, false);
		}

		void OnEnable()
		{
			// Hides the template item, rebuilds from the current data and only then registers as
			// an observer.
			_prefabItem.gameObject.SetActive(false);
			UpdateData(observedData);
			model.AddObserver(this);
			if (_editModeView != null)
			{
				// The delegate reads _shownEvents on every call, so the edit view always sees the
				// currently built slots.
				_editModeView.Init(() => _shownEvents.ConvertAll((x) => (EditModeView.IItem)x),
							OnDeleteEvents);
			}
		}

		void OnDisable()
		{
			model.RemoveObserver(this);
		}

		public override void Dealloc()
		{
			// Afterwards both lists are null; the dynamic-panel path of UpdateData recreates
			// _shownEvents when it finds it null.
			_shownEvents.Clear();
			_shownEvents = null;
			_viewedEventsModel = null;

			base.Dealloc();
		}

		/// <summary>
		/// Adds nothing; the Reset handler is attached in Start and removed in
		/// UnregisterEventHandlers.
		/// </summary>
		protected override void RegisterEventHandlers()
		{
		}

		protected override void UnregisterEventHandlers()
		{
			EventService.OnEventsChange -= Reset;
		}

		void Start()
		{
			EventService.OnEventsChange += Reset;
		}

		public void onUnicalSectionTweenComplete(UITweener tweener)
		{
		}

		/// <summary>
		/// Clears the remembered tweener object, position and size each time the event service
		/// reports a change.
		/// </summary>
		public void Reset()
		{
			prevTweener = null;
			prevTweenerYPos = 0f;
			prevTweenerYSize = 0f;
		}

		/// <summary>
		/// Pushes the select-all state to every built slot's checkbox and to every event, including
		/// events that have no slot. The flag makes each slot's resulting callback only record its
		/// state.
		/// </summary>
		public void OnAllEventsCheckboxChanged()
		{
			if (_programaticallChangingCheckboxes)
				return;

			_programaticallChangingCheckboxes = true;
			foreach (var item in _shownEvents)
			{
				item._checkBox.isChecked = _allItemsCheckbox.isChecked;
			}

			foreach (var item in _viewedEventsModel)
			{
				item.eventInfo.IsChecked = _allItemsCheckbox.isChecked;
			}

			_programaticallChangingCheckboxes = false;
		}

		public void OnEventCheckboxChanged(BaseEventItemData eventInfo, bool isChecked)
		{
			// The state is recorded before the flag check, so programmatic changes still reach the
			// event.
			eventInfo.eventInfo.IsChecked = isChecked;
			if (_programaticallChangingCheckboxes)
				return;

			bool containsChecked = false;
			bool containsUnchecked = false;
			foreach (var e in _viewedEventsModel)
			{
				if (e.eventInfo.IsChecked)
				{
					containsChecked = true;
				}
				else
				{
					containsUnchecked = true;
				}
			}

			_programaticallChangingCheckboxes = true;
			// Select-all is on only when every event is checked; with no events both flags stay
			// false and it turns off.
			_allItemsCheckbox.isChecked = containsChecked && !containsUnchecked;
			_programaticallChangingCheckboxes = false;
		}

		/// <summary>
		/// Collects the ids of all checked events in the list, built or not, and deletes them with
		/// no completion callback.
		/// </summary>
		public void DeleteCheckedEvents()
		{
			var ids = new List<string>();
			foreach (var e in _viewedEventsModel)
			{
				if (e.eventInfo.IsChecked)
				{
					ids.Add(e.eventInfo.id);
				}
			}

			EventService.DeleteEvents(ids, null);
		}

		void InitSpawningItems()
		{
			//	This items can be changed ONLY on spawning/removing functions (otherwise scrollview can crash or work wrong). If another ways are needed, update scrollview class first.
			_minVisibleItemInd = 0;
			// Max below min marks an empty window, so the first SpawnItemsDown starts at index 0.
			_maxVisibleItemInd = -1;
		}

		/// <summary>
		/// Creates the view for specified model.
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="eventModel">Event model.</param>
		/// <param name="parent">Parent.</param>
		EventSlotObserverBuilder CreateView(BaseEventItemData eventModel, DynamicContentUIPanel parent)
		{
			var element = ClassUtils.Instantiate(_prefabItem, false) as EventSlotObserverBuilder;
			element.transform.parent = DynamicContentPanel.transform;
			element.transform.localScale = Vector3.one;
			element.transform.localPosition = Vector3.zero;
			element.gameObject.SetActive(true);
			// Init gets the panel passed by the caller, while the transform is parented to
			// DynamicContentPanel.
			element.GetComponent<DynamicContentItem>().Init(parent);
			element.gameObject.SetActive(true);
			// Build runs last, after activation, so the slot's OnEnable has already subscribed it
			// to diplomacy changes.
			element.Build(eventModel, this);
			return element;
		}

		#region IDynamicContentView implementations

		public bool CanSpawnDown
		{
			get
			{
				// For an empty list, max -1 equals Count - 1, so nothing spawns.
				if (_maxVisibleItemInd == _viewedEventsModel.Count - 1)
					return false;
				else
					return true;
			}
		}

		public bool CanSpawnUp
		{
			get
			{
				// True while slots remain above the first built one.
				if (_minVisibleItemInd <= 0)
					return false;
				else
					return true;
			}
		}

		public bool CanRemoveDown
		{
			get
			{
				// Removal in either direction requires at least two built slots.
				return (_minVisibleItemInd < _maxVisibleItemInd);
			}
		}

		public bool CanRemoveUp
		{
			get
			{
				return (_minVisibleItemInd < _maxVisibleItemInd);
			}
		}

		#endregion

		/// <summary>
		/// Edit-mode delete callback: maps the chosen slots to event ids and passes onResponse to
		/// the service, so the edit view learns the outcome.
		/// </summary>
		void OnDeleteEvents(List<EditModeView.IItem> itemsToDelete, Action<bool> onResponse)
		{
			var ids = new List<string>();
			foreach (var item in itemsToDelete)
			{
				var eventItem = item as EventSlotObserverBuilder;
				ids.Add(eventItem.EventId);
			}
			EventService.DeleteEvents(ids, onResponse);
		}

		/// <summary>
		/// The confirmation text shows the event count at the moment the popup opens, while ids are
		/// collected only after confirmation. The waiting indicator is hidden when the service
		/// responds, whether or not the delete succeeded.
		/// </summary>
		public void OnDeleteAllPressed() // called from button "Delete all" in inspector
		{
			ConfirmationPopup.Show((confirmed) =>
			{
				if (!confirmed)
					return;

				_deleteAllWaiting.ShowWaiting();
				var ids = new List<string>();
				foreach (var e in _viewedEventsModel)
				{
					ids.Add(e.eventInfo.id);
				}
				EventService.DeleteEvents(ids, (success) =>
				{
					_deleteAllWaiting.Hide();
				});
			}, string.Format(AstroLordsLocalization.getValue("DELETE_ALL_EVENTS_BY_FILTER_CONFIRMATION"),
				_viewedEventsModel.Count));
		}
	}
}
