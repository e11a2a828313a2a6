/*
 * A popup that lists events and quests and filters them by advisor, either with one checkbox and
 * count label per advisor or, when _advisorFilterCombobox is assigned, with a single dropdown. The
 * static Show methods open the popup through PopUpController, store the view as Instance and call
 * Init, which resets the filter to ALL, picks the tab and raises the opened event. Filter state
 * lives in _advisorsChecked, indexed by each advisor's integer value. Changes are broadcast
 * through the static OnAdvisorFilterChanged so that lists elsewhere can refilter. A content slider
 * moves from the lists panel to quest, event or text details, and OnBackPressed walks that chain
 * back.
 */
using AstroLords.UI.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Quests
{
    public class EventsQuestsView : MonoBehaviour
    {
        public static event System.Action OnEventsQuestsViewOpened;
        public static event System.Action OnEventsQuestsViewClosed;
        /// <summary>
        /// Raised by ChangeFilter and by Init with the advisor whose filter changed; being static,
        /// subscribers need no reference to the view.
        /// </summary>
        public static event System.Action<Advisors> OnAdvisorFilterChanged;

        /// <summary>
        /// Panel indices inside _contentSlider; OnBackPressed compares ShownInd against
        /// TextDetailsSlidingPanel to decide where back leads.
        /// </summary>
        private const int ListsSlidingPanel = 0;
        private const int QuestDetailsSlidingPanel = 1;
        private const int EventDetailsSlidingPanel = 2;
        private const int TextDetailsSlidingPanel = 3;

        public UILabel AllFilterCountLabel;
        public UILabel MainFilterCountLabel;
        public UILabel SpyFilterCountLabel;
        public UILabel ExplorerFilterCountLabel;
        public UILabel ScientistFilterCountLabel;
        public UILabel BuilderFilterCountLabel;
        public UILabel MilitaristFilterCountLabel;
        public UILabel DiplomatFilterCountLabel;
        public UILabel ProducerFilterCountLabel;
        private List<UILabel> filterCountLabels;
        public UILabel TotalCountLabel;
        public UILabel TotalEventsCountLabel;

        public UICheckbox AllFilterCheckbox;
        public UICheckbox MainFilterCheckbox;
        public UICheckbox SpyFilterCheckbox;
        public UICheckbox ExplorerFilterCheckbox;
        public UICheckbox ScientistFilterCheckbox;
        public UICheckbox BuilderFilterCheckbox;
        public UICheckbox MilitaristFilterCheckbox;
        public UICheckbox DiplomatFilterCheckbox;
        public UICheckbox ProducerFilterCheckbox;

        /// <summary>
        /// When assigned, this dropdown replaces the per-advisor checkboxes: AdvisorIsChecked,
        /// GetAdvisorEnabled and SetCountsForAdvisors read or write it instead, and its selected
        /// index is cast directly to Advisors.
        /// </summary>
        [SerializeField]
        private PopupListWithIcons _advisorFilterCombobox;

        public GameObject _showNewsButton;

        private List<UICheckbox> filterCheckboxes;

        public UISprite EventsTabHighlight;
        public UISprite QuestsTabHighlight;
        public GameObject EventsTab;
        public QuestsTabView QuestsTab;

        /// <summary>
        /// True lets ChangeFilter toggle advisors independently and keep ALL in sync; false makes
        /// the given advisor the only one checked.
        /// </summary>
        [SerializeField]
        private bool allowMultiFilterCheck = true;

        /// <summary>
        /// One flag per advisor, indexed by (int)advisor; Awake allocates nine entries and sets
        /// them all true.
        /// </summary>
        private bool[] _advisorsChecked;
        private bool _eventsTabActive;
        /// <summary>
        /// Set while ChangeFilter runs, so any nested call that re-enters it, for example from the
        /// checkbox handlers reacting to checkboxes it sets, returns at once instead of recursing.
        /// </summary>
        private bool _lock;

        [SerializeField]
        private ContentSlider _contentSlider;
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private QuestView _questDetails;
        [SerializeField]
        private EventSlotObserverBuilder _eventDetails;
        [SerializeField]
        private UILabel _textDetails;
        [SerializeField]
        private UIDraggablePanel _textDetailsDraggable;

        /// <summary>
        /// Remembered so OnBackPressed can return from the text panel to the quest or event it was
        /// opened from.
        /// </summary>
        private BaseEventItemData _parentEvent;
        private QuestModel _parentQuest;

        /// <summary>
        /// Each checkbox handler forwards its advisor and the checkbox's current state to
        /// ChangeFilter; none of them is called from within this class.
        /// </summary>
        public void OnAllFilterCheckedChanged()
        {
            ChangeFilter(Advisors.ALL, AllFilterCheckbox.isChecked);
        }

        public void OnMainFilterCheckedChanged()
        {
            ChangeFilter(Advisors.MAIN, MainFilterCheckbox.isChecked);
        }

        public void OnSpyFilterCheckedChanged()
        {
            ChangeFilter(Advisors.SPY, SpyFilterCheckbox.isChecked);
        }

        public void OnExplorerFilterCheckedChanged()
        {
            ChangeFilter(Advisors.EXPLORER, ExplorerFilterCheckbox.isChecked);
        }

        public void OnScientistFilterCheckedChanged()
        {
            ChangeFilter(Advisors.SCIENTIST, ScientistFilterCheckbox.isChecked);
        }

        public void OnBuilderFilterCheckedChanged()
        {
            ChangeFilter(Advisors.BUILDER, BuilderFilterCheckbox.isChecked);
        }

        public void OnMilitaristFilterCheckedChanged()
        {
            ChangeFilter(Advisors.MILITARIST, MilitaristFilterCheckbox.isChecked);
        }

        public void OnDiplomatFilterCheckedChanged()
        {
            ChangeFilter(Advisors.DIPLOMAT, DiplomatFilterCheckbox.isChecked);
        }

        public void OnProducerFilterCheckedChanged()
        {
            ChangeFilter(Advisors.PRODUCER, ProducerFilterCheckbox.isChecked);
        }

        /// <summary>
        /// The dropdown has a single selection, so the chosen advisor is always passed as checked.
        /// </summary>
        public void OnFilterComboboxChanged()
        {
            ChangeFilter(SelectedAdvisor, true);
        }

        public Advisors SelectedAdvisor
        {
            // The cast assumes a dropdown item's index equals the advisor's enum value; Awake adds
            // the items in Enum.GetValues order.
            get { return (Advisors)_advisorFilterCombobox.SelectedInd; }
        }

        public void OnEventsTabPressed()
        {
            ShowTab(true);
        }

        public void OnQuestsTabPressed()
        {
            ShowTab(false);
        }

        public void OnShowNewsClick()
        {
            AstroLords.News.NewsView.Show();
        }

        /// <summary>
        /// Clears the notification for a quest still shown in the details panel, closes the popup,
        /// then notifies subscribers.
        /// </summary>
        public void OnClosePressed()
        {
            if (_questDetails != null && _questDetails.Quest != null)
                QuestNotificationsManager.RemoveQuest(_questDetails.Quest.Id, _questDetails.Quest.Name);

            Hide();

            if (OnEventsQuestsViewClosed != null)
                OnEventsQuestsViewClosed();
        }

        /// <summary>
        /// An advisor passes when it or ALL is selected. Example with checkboxes: ALL off and SPY
        /// on gives true for SPY and false for MAIN.
        /// </summary>
        public bool AdvisorIsChecked(Advisors advisor)
        {
            if (_advisorFilterCombobox != null)
                return SelectedAdvisor == advisor || SelectedAdvisor == Advisors.ALL;
            return _advisorsChecked[(int)advisor] || _advisorsChecked[(int)Advisors.ALL];
        }

        public bool EventsTabActive
        {
            get { return _eventsTabActive; }
        }

        /// <summary>
        /// True shows the events tab, false the quests tab; the choice is kept in _eventsTabActive
        /// so OnBackPressed can restore the same tab.
        /// </summary>
        public void ShowTab(bool eventsOrQuests)
        {
            _eventsTabActive = eventsOrQuests;
            if (EventsTab != null)
                EventsTab.SetActive(eventsOrQuests);
            EventsTabHighlight.gameObject.SetActive(eventsOrQuests);
            QuestsTabHighlight.gameObject.SetActive(!eventsOrQuests);
            if (!eventsOrQuests)
                QuestsTab.Show();
            else
                QuestsTab.Hide();
        }

        /// <summary>
        /// Stricter than AdvisorIsChecked: in dropdown mode selecting ALL does not enable other
        /// advisors, and in checkbox mode it reads the checkbox itself, returning false when that
        /// field is unset.
        /// </summary>
        public bool GetAdvisorEnabled(Advisors advisor)
        {
            if (_advisorFilterCombobox != null)
            {
                return (int)advisor == _advisorFilterCombobox.SelectedInd;
            }
            UILabel countLabel;
            UICheckbox checkbox;
            GetUIForAdvisor(advisor, out countLabel, out checkbox);
            return checkbox != null && checkbox.isChecked;
        }

        /// <summary>
        /// Updates _advisorsChecked, keeps the checkboxes consistent and raises
        /// OnAdvisorFilterChanged only when a flag actually changes.
        /// </summary>
        private void ChangeFilter(Advisors filter, bool isChecked)
        {
            if (_lock)
                return;

            _lock = true;

            UILabel countLabel;
            UICheckbox checkbox;
            GetUIForAdvisor(filter, out countLabel, out checkbox);
            if (allowMultiFilterCheck)
            {
                // When the flag already has this value nothing happens and no event fires, for
                // example when Init passes ALL as true while everything is already checked.
                if (_advisorsChecked[(int)filter] != isChecked)
                {
                    _advisorsChecked[(int)filter] = isChecked;
                    // Toggling ALL copies the All checkbox's state onto every advisor checkbox and
                    // isChecked onto every flag.
                    if (filter == Advisors.ALL)
                    {
                        foreach (Advisors adv in Enum.GetValues(typeof(Advisors)))
                        {
                            GetUIForAdvisor(adv, out countLabel, out checkbox);
                            if (checkbox != null)
                                checkbox.isChecked = AllFilterCheckbox.isChecked;
                        }
                        for (int i = 0; i < _advisorsChecked.Length; i++)
                            _advisorsChecked[i] = isChecked;
                    }
                    else
                    {
                        // Any other advisor recomputes ALL: it is true only when every non-ALL
                        // flag is true. For example, unchecking SPY clears ALL, and checking it
                        // again while the rest stay on sets ALL again.
                        bool isAll = true;
                        foreach (Advisors adv in Enum.GetValues(typeof(Advisors)))
                        {
                            if (adv == Advisors.ALL)
                                continue;

                            if (!_advisorsChecked[(int)adv])
                                isAll = false;
                        }
                        if (isAll)
                            AllFilterCheckbox.isChecked = true;
                        else
                            AllFilterCheckbox.isChecked = false;
                        _advisorsChecked[(int)Advisors.ALL] = isAll;
                    }
                    // Fires once with the advisor that was toggled, including ALL, not once per
                    // flag that changed.
                    if (OnAdvisorFilterChanged != null)
                        OnAdvisorFilterChanged(filter);
                }
            }
            else
            {
                // Exclusive mode: isChecked is ignored and the given advisor becomes the only true
                // flag. Choosing ALL leaves ALL alone set, which AdvisorIsChecked still treats as
                // every advisor passing.
                bool changed = false;
                foreach (Advisors adv in Enum.GetValues(typeof(Advisors)))
                {
                    if (_advisorsChecked[(int)adv] == (adv == filter))
                        continue;
                    _advisorsChecked[(int)adv] = (adv == filter);
                    changed = true;
                }
                if (changed && OnAdvisorFilterChanged != null)
                    OnAdvisorFilterChanged(filter);
            }

            _lock = false;
        }

        /// <summary>
        /// Maps an advisor to its count label and checkbox fields; either output is null when its
        /// field is unset, and an unhandled value logs an error and returns both as null.
        /// </summary>
        private void GetUIForAdvisor(Advisors advisor, out UILabel countLabel, out UICheckbox checkbox)
        {
            switch (advisor)
            {
                case Advisors.ALL:
                    {
                        countLabel = AllFilterCountLabel;
                        checkbox = AllFilterCheckbox;
                    } break;
                case Advisors.MAIN:
                    {
                        countLabel = MainFilterCountLabel;
                        checkbox = MainFilterCheckbox;
                    } break;
                case Advisors.SPY:
                    {
                        countLabel = SpyFilterCountLabel;
                        checkbox = SpyFilterCheckbox;
                    } break;
                case Advisors.EXPLORER:
                    {
                        countLabel = ExplorerFilterCountLabel;
                        checkbox = ExplorerFilterCheckbox;
                    } break;
                case Advisors.SCIENTIST:
                    {
                        countLabel = ScientistFilterCountLabel;
                        checkbox = ScientistFilterCheckbox;
                    } break;
                case Advisors.BUILDER:
                    {
                        countLabel = BuilderFilterCountLabel;
                        checkbox = BuilderFilterCheckbox;
                    } break;
                case Advisors.MILITARIST:
                    {
                        countLabel = MilitaristFilterCountLabel;
                        checkbox = MilitaristFilterCheckbox;
                    } break;
                case Advisors.DIPLOMAT:
                    {
                        countLabel = DiplomatFilterCountLabel;
                        checkbox = DiplomatFilterCheckbox;
                    } break;
                case Advisors.PRODUCER:
                    {
                        countLabel = ProducerFilterCountLabel;
                        checkbox = ProducerFilterCheckbox;
                    } break;
                default:
                    {
                        countLabel = null;
                        checkbox = null;
                        Debug.LogError("No count label and checkbox found");
                    } break;
            }
        }

        /// <summary>
        /// counts is read by position in EnumUtils.getValues order, so it needs at least one entry
        /// per advisor. In dropdown mode a count of 3 sets the item text to "3 " followed by the
        /// advisor's localized title.
        /// </summary>
        public void SetCountsForAdvisors(int[] counts)
        {
            UILabel countLabel;
            UICheckbox checkbox;

            int i = 0;
            foreach (Advisors advisor in EnumUtils.getValues<Advisors>())
            {
                if (_advisorFilterCombobox == null)
                {
                    GetUIForAdvisor(advisor, out countLabel, out checkbox);
                    if (countLabel != null)
                        countLabel.text = counts[i].ToString();
                }
                else
                {
                    _advisorFilterCombobox.ChangeText(i, counts[i].ToString() + " " + GetLocalizedAdvisor(advisor));
                }
                i++;
            }
        }

        /// <summary>
        /// Assigned by Show and OnEnable and cleared by OnDisable, so it is null while no view is
        /// enabled.
        /// </summary>
        public static EventsQuestsView Instance { get; private set; }

        /// <summary>
        /// Starts with every advisor checked and fills the dropdown with one icon and localized
        /// name per advisor, selecting item 0. It then binds a new EventsModel to the events tab
        /// and notifies its observers once.
        /// </summary>
        void Awake()
        {
            transform.localScale = Vector3.one;

            _advisorsChecked = new bool[9];

            UILabel countLabel;
            UICheckbox checkbox;

            foreach (Advisors advisor in Enum.GetValues(typeof(Advisors)))
            {
                GetUIForAdvisor(advisor, out countLabel, out checkbox);
                if (checkbox != null)
                    checkbox.isChecked = true;
                _advisorsChecked[(int)advisor] = true;
            }
            if (_advisorFilterCombobox != null)
            {
                List<string> imagesNames = new List<string>();
                List<string> advisorsNames = new List<string>(); ;
                foreach (Advisors advisor in Enum.GetValues(typeof(Advisors)))
                {
                    imagesNames.Add(AtlasManager.GetAdvisorPicName(advisor));
                    advisorsNames.Add(GetLocalizedAdvisor(advisor));
                }
                _advisorFilterCombobox.SetItems(imagesNames, advisorsNames, 0);
            }
            // EventsTab must carry an EventsMainObserverBuilder; otherwise GetComponent returns
            // null and the next call throws.
            EventsModel eventsModel = new EventsModel();
            EventsTab.GetComponent<EventsMainObserverBuilder>().InitWithModel(eventsModel);
            eventsModel.NotifyObservers();
        }

        private static string GetLocalizedAdvisor(Advisors advisor)
        {
            // The advisor's enum name fills the placeholder in the localization key.
            return AstroLordsLocalization.getFormat("MISSIONS_ADVISORS_{0}_TITLE", advisor.ToString());
        }

        /// <summary>
        /// Passing true opens the quests tab and false the events tab, because Init hands the
        /// negation to ShowTab.
        /// </summary>
        public static void Show(bool questsOrEvents)
        {
            Instance = PopUpController.Instance.showPopUp("EventsQuests/EventsQuests").GetComponent<EventsQuestsView>();
            Instance.Init(questsOrEvents);
        }

        /// <summary>
        /// Opens on the quests tab, fills the quest details and jumps the slider there instantly; a
        /// started quest also gets its accept button set.
        /// </summary>
        public static void Show(QuestModel shownQuest)
        {
            Show(true);
            Instance.OnQuestDetailsPressed(shownQuest);
            // instant
            Instance._contentSlider.ShowContentInstantly(QuestDetailsSlidingPanel);
            if (shownQuest.Status == QuestStatus.Started)
                Instance._questDetails.SetAcceptButton();
        }

        /// <summary>
        /// The dropdown is set to ALL before ChangeFilter so SelectedAdvisor agrees with the flags,
        /// and the tab is shown only after the filter has been reset.
        /// </summary>
        private void Init(bool questsOrEvents)
        {
            if (_advisorFilterCombobox != null)
                _advisorFilterCombobox.SelectedInd = (int)Advisors.ALL;
            EventsTabHighlight.gameObject.SetActive(false);
            QuestsTabHighlight.gameObject.SetActive(false);

            // In multi-check mode this re-checks everything only if ALL was off; in exclusive mode
            // it leaves ALL as the only true flag.
            ChangeFilter(Advisors.ALL, true);

            ShowTab(!questsOrEvents);

            if (_showNewsButton != null)
                _showNewsButton.SetActive(AstroLords.News.NewsModel.Instance.NewsCount(true) != 0 || AstroLords.News.NewsModel.Instance.NewsCount(false) != 0);

            if (OnEventsQuestsViewOpened != null)
                OnEventsQuestsViewOpened();

            // Announces every non-ALL advisor that is still unchecked. After the call above this
            // fires for each of them in exclusive mode and for none in multi-check mode.
            foreach (Advisors advisor in Enum.GetValues(typeof(Advisors)))
            {
                if (!_advisorsChecked[(int)advisor] && advisor != Advisors.ALL)
                    if (OnAdvisorFilterChanged != null)
                        OnAdvisorFilterChanged(advisor);
            }

            InitContentSlider();
        }

        /// <summary>
        /// Does nothing when no PopUpController instance exists.
        /// </summary>
        public void Hide()
        {
            if (PopUpController.Instance != null)
                PopUpController.Instance.closePopup();
        }

        void OnDisable()
        {
            Instance = null;
        }

        void OnEnable()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns to the lists panel with the back button hidden; skipped when no slider is
        /// assigned.
        /// </summary>
        private void InitContentSlider()
        {
            if (_contentSlider == null)
                return;

            _contentSlider.ShowContentInstantly(ListsSlidingPanel);
            _backButton.SetActive(false);
        }

        public void OnQuestDetailsPressed(QuestModel quest)
        {
            OnQuestDetailsPressed(quest, true);
        }

        /// <summary>
        /// moveLeft is true when moving forward from a list and false when OnBackPressed returns
        /// from the text panel; it is passed to ShowContent.
        /// </summary>
        private void OnQuestDetailsPressed(QuestModel quest, bool moveLeft)
        {
            _questDetails.SetQuest(quest);
            _contentSlider.ShowContent(QuestDetailsSlidingPanel, moveLeft);
            _backButton.SetActive(true);
        }

        public void OnEventDetailsPressed(BaseEventItemData eventModel)
        {
            OnEventDetailsPressed(eventModel, true);
        }

        private void OnEventDetailsPressed(BaseEventItemData eventModel, bool moveLeft)
        {
            _parentEvent = eventModel;
            _eventDetails.Build(eventModel, null);
            _contentSlider.ShowContent(EventDetailsSlidingPanel, moveLeft);
            _backButton.SetActive(true);
        }

        /// <summary>
        /// parentQuest decides where back returns; null sends it to the event last shown through
        /// OnEventDetailsPressed.
        /// </summary>
        public void OnTextDetailsPressed(string text, QuestModel parentQuest)
        {
            _parentQuest = parentQuest;
            _textDetails.text = text;
            if (_textDetailsDraggable != null)
                _textDetailsDraggable.ResetPosition();
            _contentSlider.ShowContent(TextDetailsSlidingPanel, true);
            _backButton.SetActive(true);
        }

        /// <summary>
        /// From the text panel, back returns to its parent quest or event; from any other panel it
        /// returns to the lists and reapplies the active tab.
        /// </summary>
        public void OnBackPressed()
        {
            if (_contentSlider.ShownInd == TextDetailsSlidingPanel)
            {
                if (_parentQuest != null)
                    OnQuestDetailsPressed(_parentQuest, false);
                else
                    OnEventDetailsPressed(_parentEvent, false);
            }
            else
            {
                ShowTab(_eventsTabActive);
                _contentSlider.ShowContent(ListsSlidingPanel, false);
                _backButton.SetActive(false);
            }
        }
    }
}
