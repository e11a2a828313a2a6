/*
 * Runs a daily-prize popup with five slot-machine reels that spin onto prizes the server has
 * already chosen, plus paid rerolls, paid unlocking of further days and a paid prize multiplier.
 * Requests go through DailyPrizeController; its static events and response callbacks drive what
 * this view shows next. Show waits until the first reel container reports a scheduled reposition,
 * because reels are measured from laid-out item positions. Each reel is a nested SlotMachiene
 * built from Prize objects: random filler prizes plus the one winning prize. The reel moves its
 * table down linearly and wraps by one loop length so it looks endless. Update drives the reels,
 * the deferred start and a highlight animation over blocks that reveals whether a multiplication
 * worked.
 */
namespace AstroLords.UI.DailyPrize
{
    using AstroLords.Cards;
    using AstroLords.Domain;
    using AstroLords.Player;
    using Astrolords.Datatypes;
    using Assets.Scripts.AstroLords.Config;
    using Assets.Scripts.AstroLords.Net;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class DailyPrizeView : PopupNoParameters
    {
        /// <summary>
        /// Every per-slot array and loop uses this fixed count, so the inspector lists of slot
        /// parents must hold at least five entries.
        /// </summary>
        private const int SlotMachienesCount = 5;
        /// <summary>
        /// Days are 1-based up to this value; day-indexed price arrays are read with day - 1.
        /// </summary>
        private const int MaxOpenedDay = 5;
        /// <summary>
        /// Seconds between repeats of the multiplier run sound while the highlight animation plays.
        /// </summary>
        private const float SoundDuration = 1.4f;

        public List<UITable> slotParents;
        public List<UIGrid> slotParentGrids;
        public UnityEngine.GameObject prizePrefabsParent;
        public UnityEngine.GameObject prizeOfficersPrefab;
        public UnityEngine.GameObject prizeCountablePrefab;
        public UILabel dailyPrizeLabel;
        public string _currentDayLabelKey;
        public string _ActivateKey;
        public string _rerollConfirmaionKey;
        public string _activateConfirmationKey;

        [SerializeField]
        private int ItemsInSlotCount = 10;
        [SerializeField]
        private float _rotationSpeedMultiplier = 1f;
        public UILabel currentDayLabel;
        public UILabel currentDayLabel2;
        public List<UILabel> dayStateLabel;
        public List<UISprite> dayStateBlackout;
        public List<UISprite> dayStateShineness;
        public List<UISprite> dayStateEmptyCellSprite;
        public List<Collider> dayStateActivateButtons;
        public List<UILabel> dayActivateLabel;
        public List<GameObject> dayActivateButton;

        public List<UILabel> multiplierPrices;
        public UnityEngine.GameObject rollButton;
        public UnityEngine.GameObject rerollButton;
        public UnityEngine.GameObject collectButton;
        public UnityEngine.GameObject rerollButtonDim;

        public static DailyPrizeView Instance;

        /// <summary>
        /// -1 means no Show call is waiting; any other value is the day stored by a Show that
        /// arrived before the deferred start.
        /// </summary>
        private int _dayToOpenAfterLateStart = -1;
        private bool _lateStarted;
        private List<Prize> _prizesToOpenAfterLateStart;
        
        /// <summary>
        /// Scales the configured reel speed, in local units per second, by the inspector
        /// multiplier; 300 and 1.5 give 450.
        /// </summary>
        private float rotationSpeed { get { return ConfigGeneralVisualization.Instance.DailyBonusRotationSpeed * _rotationSpeedMultiplier; } }
        private SlotMachiene[] _slotMachienes;
        private Vector3[] _slotParentsStartPositions;
        private bool _isRotating;
        /// <summary>
        /// Server-chosen winning prizes, index-aligned with the reels: entry i is the prize reel i
        /// must stop on and the one the multiplier effects later update.
        /// </summary>
        private List<Prize> _prizesToWinAfterRotate;
        [SerializeField]
        private WaitingArrowWithBlackout _collectWaiting;
        /// <summary>
        /// Current 1-based day; RequestReroll and the success handlers subtract one to index the
        /// config price arrays.
        /// </summary>
        private int _openedDay;

        [SerializeField]
        private GameObject _multipliersParent;
        [SerializeField]
        private List<UIButton> _multiplyButtons;
        [SerializeField]
        private List<GameObject> _multiplyButtonDims;
        [SerializeField]
        private List<Animation> _multiplyButtonAnimations;
        [SerializeField]
        private GameObject _successPrefab;
        [SerializeField]
        private GameObject _failPrefab;
        /// <summary>
        /// These two flags are true only on the single frame where the highlight passes the
        /// midpoint of a block; the reveal coroutine polls them.
        /// </summary>
        private bool _shownSuccess;
        private bool _shownFail;

        private bool _multiplierAnimationIsPlaying;
        private int _highlightedBlockInd;
        [SerializeField]
        private List<UISprite> _blocks;
        private float _blockHighlightTime;
        private float _soundRemainingDuration;
        [SerializeField]
        private GameObject _multiplySuccessX2Effect;
        [SerializeField]
        private GameObject _multiplySuccessX5Effect;
        [SerializeField]
        private GameObject _multiplyFailEffect;

        /// <summary>
        /// Uses the UITable list when it has entries and otherwise falls back to the UIGrid list,
        /// so either layout works as long as one of them holds five entries.
        /// </summary>
        private IRepositionable GetSlotParent(int i)
        {
            if (slotParents != null && slotParents.Count > 0)
            {
                return slotParents[i];
            }
            else
            {
                return slotParentGrids[i];
            }
        }

        /// <summary>
        /// Closing without collecting warns the player first and then closes the popup; nothing is
        /// sent to the server.
        /// </summary>
        public void OnClosePressed()
        {
            PopUpController.Instance.showAlertWithMessageKey("NOT_COLLECTED_DAILY_PRIZE_ALERT");
            Hide();
        }

        public void OnRollPressed()
        {
            Rotate();
        }
        public void OnRollAgainPressed()
        {
            RequestReroll();
        }
        public void OnCollectPressed()
        {
            _collectWaiting.ShowWaiting();
            Collect(_collectWaiting.Hide);
        }
        /// <summary>
        /// Only ever asks for the next day: with _openedDay 3 it requests day 4. At MaxOpenedDay it
        /// does nothing, and the clamp keeps the value within 1..5.
        /// </summary>
        public void OnActivateNextSlotPressed()
        {
            if (_openedDay < MaxOpenedDay)
            {
                RequestActivateDay(Mathf.Clamp(_openedDay + 1, 1, MaxOpenedDay));
            }
        }

        /// <summary>
        /// Sets the static Instance before anything else, because the static
        /// GetPrizePrefabForEntity used by every Prize reads it. Start positions are captured in
        /// InitSlotMachienes after the mobile reposition, so rebuilds return to the spread-out
        /// layout.
        /// </summary>
        private void Awake()
        {
            Instance = this;

            transform.localScale = Vector3.one;
            if (AppGlobalVariables.MobileUI)
            {
                MobileReposition();
            }

            InitSlotMachienes();
            SubscribeToEvents();
        }

        /// <summary>
        /// Also tells the controller to drop its own handlers, along with the event unsubscription
        /// that clears Opened.
        /// </summary>
        private void OnDestroy()
        {
            UnsubscribeFromEvents();
            DailyPrizeController.Instance.UnsubscribeHandlers();
        }

        public override void OnEnable()
        {
            base.OnEnable();
        }
        public override void OnDisable()
        {
            base.OnDisable();
        }

        private void Init()
        {
            InitInterfaceState();
        }

        /// <summary>
        /// Clears InitialRollPerformed so the next SetOpenedDay shows the roll button and hides
        /// multipliers. The multiplier buttons are set up 0.1 s later, dimmed when TotalMultiplier
        /// is already above 1.
        /// </summary>
        private void InitInterfaceState()
        {
            DailyPrizeController.Instance.InitialRollPerformed = false;
            MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () => InitMultiplyButtons(DailyPrizeController.Instance.TotalMultiplier > 1));
        }

        /// <summary>
        /// True from Awake until OnDestroy, because SubscribeToEvents and UnsubscribeFromEvents set
        /// it.
        /// </summary>
        public static bool Opened { get; private set; }
        private void SubscribeToEvents()
        {
            DailyPrizeController.OnRerollPrizesReceived += OnRerollSuccess;
            DailyPrizeController.OnNotEnoughResourcesForRoll += OnRerollFail;
            DailyPrizeController.OnNextDayActivated += OnActivateDaySuccess;
            DailyPrizeController.OnNotEnoughResourcesForActivateNextDay += OnActivateDayFail;
            DailyPrizeController.OnBonusCollected += OnCollectSuccess;
            Opened = true;
        }

        private void UnsubscribeFromEvents()
        {
            DailyPrizeController.OnRerollPrizesReceived -= OnRerollSuccess;
            DailyPrizeController.OnNotEnoughResourcesForRoll -= OnRerollFail;
            DailyPrizeController.OnNextDayActivated -= OnActivateDaySuccess;
            DailyPrizeController.OnNotEnoughResourcesForActivateNextDay -= OnActivateDayFail;
            DailyPrizeController.OnBonusCollected -= OnCollectSuccess;
            Opened = false;
        }

        /// <summary>
        /// The repositions run on every call, but the rest is deferred. Before the late start the
        /// arguments are only stored; UpdateLateStart calls Show again later, and that call runs
        /// Init and SetOpenedDay.
        /// </summary>
        public void Show(List<Prize> prizes, int day)
        {
            for (int i = 0; i < SlotMachienesCount; i++)
            {
                MonoBehaviourInstance.RepositionAfterSmallDelay(GetSlotParent(i));
                if (slotParentGrids != null && slotParentGrids.Count > 0)
                {
                    slotParentGrids[i].Reposition();
                }
            }
            if (!_lateStarted)
            {
                _dayToOpenAfterLateStart = day;
                _prizesToOpenAfterLateStart = prizes;
                return;
            }
            Init();
            SetOpenedDay(prizes, day);
        }
        /// <summary>
        /// Raised by the controller after a successful collect; plays the collect sound and closes
        /// the popup.
        /// </summary>
        public void OnCollectSuccess()
        {
            SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyCollect);
            Hide();
        }
        private void Hide()
        {
            PopUpController.Instance.closePopup();
        }
        /// <summary>
        /// Polled every frame. It fires once, when a Show is pending and slot 0 reports its
        /// reposition as scheduled. Setting _lateStarted before calling Show makes that nested call
        /// take the full path instead of storing the arguments again.
        /// </summary>
        private void UpdateLateStart()
        {
            bool repositionScheduled = GetSlotParent(0).RepositionSceduled;
            if (!_lateStarted && _dayToOpenAfterLateStart != -1 && repositionScheduled)
            {
                _lateStarted = true;
                Show(_prizesToOpenAfterLateStart, _dayToOpenAfterLateStart);
            }
        }

        /// <summary>
        /// Spreads the columns evenly over the screen in NGUI units: with 5 columns and an adjusted
        /// width of 1000, the x positions become 0, 200, 400, 600 and 800. It moves each column's
        /// parent transform, not the table itself.
        /// </summary>
        private void MobileReposition()
        {
            for (int i = 0; i < slotParents.Count; ++i)
            {
                var posObj = slotParents[i].transform.parent;
                var pos = posObj.localPosition;
                pos.x = Screen.width * UIRoot.GetPixelSizeAdjustment(gameObject) / slotParents.Count * i;
                posObj.localPosition = pos;
            }
        }

        /// <summary>
        /// _currentDayLabelKey is a format string taking the day number. The day-state labels get
        /// days 1 to 5, and the first four activate labels get the same text when at least four
        /// exist.
        /// </summary>
        private void InitLabelsText(int openedDays)
        {
            currentDayLabel.text = AstroLordsLocalization.getValue(string.Format(_currentDayLabelKey, openedDays));
            if (currentDayLabel2 != null)
            {
                currentDayLabel2.text = AstroLordsLocalization.getValue(string.Format(_currentDayLabelKey, openedDays));
            }
            for (int i = 0; i < MaxOpenedDay; i++)
            {
                dayStateLabel[i].text = AstroLordsLocalization.getValue(string.Format(_currentDayLabelKey, i + 1));
            }

            if (dayActivateLabel.Count >= SlotMachienesCount - 1)
            {
                dayActivateLabel[0].text = AstroLordsLocalization.getValue(_ActivateKey);
                dayActivateLabel[1].text = AstroLordsLocalization.getValue(_ActivateKey);
                dayActivateLabel[2].text = AstroLordsLocalization.getValue(_ActivateKey);
                dayActivateLabel[3].text = AstroLordsLocalization.getValue(_ActivateKey);
            }
        }

        /// <summary>
        /// Hides the prefab templates, stores each reel's laid-out position so every rebuild and
        /// respin starts from it, and writes the deuterium price of each multiplier into its label.
        /// </summary>
        private void InitSlotMachienes()
        {
            _slotMachienes = new SlotMachiene[SlotMachienesCount];

            _slotParentsStartPositions = new Vector3[SlotMachienesCount];

            prizePrefabsParent.SetActive(false);

            for (int i = 0; i < SlotMachienesCount; i++)
            {
                _slotParentsStartPositions[i] = GetSlotParent(i).GetGameObject().transform.localPosition;
            }

            for (int i = 0; i < multiplierPrices.Count; i++)
            {
                multiplierPrices[i].text = DailyRewardConfig.Instance.GetMultiplierPrice(i).Deuterium.ToString();
            }
        }

        /// <summary>
        /// Each call resets the reel tables to their start positions and builds new SlotMachienes,
        /// which destroy the old items. When the initial roll has already happened, each reel jumps
        /// straight to its winner without spinning; the i &lt; prizes.Count check skips reels that
        /// have no winner.
        /// </summary>
        private void ShowSlotMachienes(List<Prize> prizes, int openedDay)
        {
            _prizesToWinAfterRotate = prizes;
            for (int i = 0; i < SlotMachienesCount; i++)
            {
                GetSlotParent(i).GetGameObject().transform.localPosition = _slotParentsStartPositions[i];
                _slotMachienes[i] = new SlotMachiene(GetPrizesForSlot(openedDay, i, prizes), GetSlotParent(i));
                if (DailyPrizeController.Instance.InitialRollPerformed && i < prizes.Count)
                {
                    _slotMachienes[i].ViewPrize(prizes[i]);
                }
            }
        }

        /// <summary>
        /// Returns null when the config has no gift list for this day and slot, and such a reel
        /// becomes inactive. Otherwise it makes ItemsInSlotCount - 1 random fillers and inserts the
        /// server's winner at an index from Random.Range(0, Count - 1), whose upper bound is
        /// exclusive: with 9 fillers the winner lands at index 0 to 7. If the server sent fewer
        /// prizes than there are slots, null is inserted and an error is logged.
        /// </summary>
        private List<Prize> GetPrizesForSlot(int openedDay, int slotInd, List<Prize> prizesToWin)
        {
            List<Prize> prizes = new List<Prize>();
            var prizeConfigs = DailyRewardConfig.Instance.GetPossibleGifts(openedDay, slotInd);
            if (prizeConfigs == null)
            {
                return null;
            }
            for (int i = 0; i < ItemsInSlotCount - 1; i++)
            {
                if (prizeConfigs.Count == 0)
                {
                    Debug.Log("prizeConfigs.Count=0");
                }
                int ind = UnityEngine.Random.Range(0, prizeConfigs.Count);
                var prizeConfig = prizeConfigs[ind];
                var enumeratedPrizeConfig = prizeConfig as EnumeratedGiftGenerationConfig;
                var identifiablePrizeConfig = prizeConfig as IdentifiableGiftGenerationConfig;
                Prize prize = null;
                // Card-type entities become identifiable prizes with a random name; every other
                // entity becomes an amount prize with a random amount from the config range.
                if (prizeConfig.GivenEntity == EntityType.Artifact || prizeConfig.GivenEntity == EntityType.Officer || prizeConfig.GivenEntity == EntityType.Improve || prizeConfig.GivenEntity == EntityType.Contract)
                {
                    prize = GetIdentifiablePrizeForUnwinnableDailyBonus(identifiablePrizeConfig);
                }
                else
                {
                    prize = GetEnumeratedPrize(prizeConfig.GivenEntity, enumeratedPrizeConfig.Minimum, enumeratedPrizeConfig.Maximum);
                }
                if (prize != null)
                {
                    prizes.Add(prize);
                }
                else
                {
                    Debug.Log("Prize creation failed");
                }
            }
            Prize winPrize = null;
            if (slotInd < prizesToWin.Count)
            {
                winPrize = prizesToWin[slotInd];
            }
            else
            {
                Debug.LogError("Configs mismatch. Please load same configs to server and client");
            }
            prizes.Insert(UnityEngine.Random.Range(0, prizes.Count - 1), winPrize);
            return prizes;
        }

        /// <summary>
        /// Uses the integer overload of Random.Range, so the amount runs from minAmount to
        /// maxAmount - 1; a range of 10..20 never yields 20.
        /// </summary>
        private EnumeratedPrize GetEnumeratedPrize(EntityType entity, int minAmount, int maxAmount)
        {
            return new EnumeratedPrize(entity, UnityEngine.Random.Range(minAmount, maxAmount));
        }

        /// <summary>
        /// Builds display-only filler cards: a random config name, duration 0, id -1 and not added
        /// to the bag, so they appear in the reel but are never the server's winning prize.
        /// </summary>
        private IdentifiablePrize GetIdentifiablePrizeForUnwinnableDailyBonus(IdentifiableGiftGenerationConfig generationConfig)
        {
            var name = generationConfig.Names[UnityEngine.Random.Range(0, generationConfig.Names.Count)];
            var duration = 0; 
            var addToBag = false;
            var data = new CommandData();
            data.SetString("name", name);
            data.SetInt("duration", duration);
            data.SetLong("id", -1);
            var card = CardModel.CreateCard(generationConfig.GivenEntity, data, addToBag);
            return new IdentifiablePrize(card);
        }

        /// <summary>
        /// Static so Prize can call it. It goes through the singleton Instance, so a live view must
        /// exist before any prize view is created.
        /// </summary>
        private static GameObject GetPrizePrefabForEntity(EntityType entity)
        {
            if (entity == EntityType.Officer || entity == EntityType.Improve || entity == EntityType.Artifact || entity == EntityType.Contract)
            {
                return Instance.prizeOfficersPrefab;
            }
            else
            {
                return Instance.prizeCountablePrefab;
            }
        }

        /// <summary>
        /// Ignored until the deferred start has run. Reel i spins i + 1 loops at the same speed, so
        /// reel 0 covers 1 loop and reel 4 covers 5, and the reels stop one after another from left
        /// to right. Inactive reels are skipped and count as already stopped.
        /// </summary>
        public void Rotate()
        {
            if (!_lateStarted)
            {
                return;
            }
            SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyRotateRun);
            for (int i = 0; i < SlotMachienesCount; i++)
            {
                if (!_slotMachienes[i].IsActive)
                {
                    continue;
                }
                _slotMachienes[i].Rotate(rotationSpeed, i + 1, _slotMachienes[i].Prizes.IndexOf(_prizesToWinAfterRotate[i]));
            }
            _isRotating = true;
            SetRollingButtonsState();
        }
        /// <summary>
        /// Skips until the reels exist. Once every reel has stopped after a Rotate, it runs
        /// SetRollingEndedButtonStates exactly once, because it clears _isRotating.
        /// </summary>
        private void UpdateSlotMachienes()
        {
            if (_slotMachienes == null || _slotMachienes[0] == null)
            {
                return;
            }
            bool allRolled = true;
            for (int i = 0; i < SlotMachienesCount; i++)
            {
                _slotMachienes[i].Update();
                if (_slotMachienes[i].IsRotating)
                {
                    allRolled = false;
                }
            }
            if (_isRotating && allRolled)
            {
                _isRotating = false;
                SetRollingEndedButtonStates();
            }
        }

        /// <summary>
        /// onResponse runs when the server answers, whatever the result; OnCollectPressed uses it
        /// to hide the waiting indicator. Closing is left to the OnBonusCollected event.
        /// </summary>
        private void Collect(NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {
            DailyPrizeController.Instance.SendDailyBonusCollectRequest(onResponse);
        }
        
        /// <summary>
        /// Order matters: buttons are set from InitialRollPerformed before the reels are rebuilt,
        /// and ShowSlotMachienes reads the same flag to decide whether to jump to the winners.
        /// </summary>
        public void SetOpenedDay(List<Prize> prizes, int openedDay)
        {
            _openedDay = openedDay;
            SetOpenedDaysInDayState(openedDay);
            InitLabelsText(openedDay);
            SetStartRouletteButtonsState();
            ShowSlotMachienes(prizes, openedDay);
        }

        /// <summary>
        /// Before the first roll only the roll button is visible; after it, reroll, collect and the
        /// multiplier panel are visible instead.
        /// </summary>
        private void SetStartRouletteButtonsState()
        {
            Debug.LogWarning("Setted start roll! Should REroll: "+DailyPrizeController.Instance.InitialRollPerformed);
            rollButton.SetActive(!DailyPrizeController.Instance.InitialRollPerformed);
            rerollButton.SetActive(DailyPrizeController.Instance.InitialRollPerformed);
            collectButton.SetActive(DailyPrizeController.Instance.InitialRollPerformed);
            if (DailyPrizeController.Instance.InitialRollPerformed)
            {
                ShowMultipliers();
            }
            else
            {
                _multipliersParent.SetActive(false);
            }
        }
        /// <summary>
        /// Hides every action while reels spin or a reroll request is pending, so no second request
        /// can start.
        /// </summary>
        private void SetRollingButtonsState()
        {
            Debug.LogWarning("Setted ROLLING! Should REroll: " + DailyPrizeController.Instance.InitialRollPerformed);
            rollButton.SetActive(false);
            rerollButton.SetActive(false);
            collectButton.SetActive(false);
            _multipliersParent.SetActive(false);
        }
        /// <summary>
        /// Marks the initial roll as done, so the roll button hides and reroll shows. Collect and
        /// the multiplier panel are shown unconditionally.
        /// </summary>
        private void SetRollingEndedButtonStates()
        {
            Debug.LogWarning("Setted rolling ENDED! Should REroll: " + DailyPrizeController.Instance.InitialRollPerformed);
            DailyPrizeController.Instance.InitialRollPerformed = true;
            rollButton.SetActive(!DailyPrizeController.Instance.InitialRollPerformed);
            rerollButton.SetActive(DailyPrizeController.Instance.InitialRollPerformed);
            collectButton.SetActive(true);
            ShowMultipliers();

        }

        /// <summary>
        /// With openedDays 3: cells 0 to 2 are clear and shining, cells 3 and 4 are blacked out,
        /// only cell 4 shows the empty sprite, and activate button index 2 (for day 4) is the only
        /// one enabled. Buttons are offset by one because day 1 has none. On mobile every cell
        /// shines.
        /// </summary>
        private void SetOpenedDaysInDayState(int openedDays)
        {
            for (int i = 0; i < MaxOpenedDay; i++)
            {
                dayStateBlackout[i].gameObject.SetActive(i >= openedDays);
                dayStateEmptyCellSprite[i].gameObject.SetActive(i > openedDays);
                dayStateShineness[i].gameObject.SetActive(AppGlobalVariables.MobileUI || i < openedDays);
                if (i > 0)
                {
                    dayActivateButton[i - 1].SetActive(i == openedDays);
                    dayStateActivateButtons[i - 1].enabled = i == openedDays;
                }
            }
        }

        /// <summary>
        /// The reroll price depends on the current day: day 1 reads RotationPrice[0]. The request
        /// is sent only after the player confirms.
        /// </summary>
        private void RequestReroll()
        {
            ShowDeiteriumSpendingConfirmationWindow(DailyRewardConfig.Instance.RotationPrice[_openedDay - 1], AstroLordsLocalization.getValue(_rerollConfirmaionKey), OnRerollSpendAnswer);
        }
        private void OnRerollSpendAnswer(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }
            SetRollingButtonsState();
            DailyPrizeController.Instance.SendDailyBonusRerollRequest();
        }

        /// <summary>
        /// The deuterium is deducted locally only after the server confirms. The reels are rebuilt
        /// with the new winners and spun at once; InitialRollPerformed is still true, so the
        /// rebuild first shows the new winners before Rotate starts from that spot.
        /// </summary>
        private void OnRerollSuccess(List<Prize> prizes)
        {
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, DailyRewardConfig.Instance.RotationPrice[_openedDay - 1]);
            SetOpenedDay(prizes, _openedDay);
            Rotate();
        }

        /// <summary>
        /// Restores the pre-roll button set that SetRollingButtonsState hid when the request was
        /// sent.
        /// </summary>
        private void OnRerollFail()
        {
            Debug.Log("Rerolling slot machiene failed");
            SetStartRouletteButtonsState();
        }

        /// <summary>
        /// dayToActivate is 1-based, so day 2 costs DayOpenPrice[1].
        /// </summary>
        private void RequestActivateDay(int dayToActivate)
        {
            ShowDeiteriumSpendingConfirmationWindow(DailyRewardConfig.Instance.DayOpenPrice[dayToActivate - 1],
                AstroLordsLocalization.getValue(_activateConfirmationKey), OnActivateDaySpendAnswer);
        }
        private void OnActivateDaySpendAnswer(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }
            DailyPrizeController.Instance.SendDailyBonusActivateNextDayRequest();
        }

        /// <summary>
        /// Deducts the opening price locally, indexed by _openedDay - 1, then clears
        /// InitialRollPerformed. The rebuilt view then shows the roll button and unspun reels for
        /// the prizes the server returned.
        /// </summary>
        private void OnActivateDaySuccess(List<Prize> prizes)
        {
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, DailyRewardConfig.Instance.DayOpenPrice[_openedDay - 1]);

            DailyPrizeController.Instance.InitialRollPerformed = false;
            SetOpenedDay(prizes, _openedDay);
        }
        private void OnActivateDayFail()
        {
            Debug.Log("Activating day in daily prizes failed");
        }

        private void ShowDeiteriumSpendingConfirmationWindow(int amount, string message, Action<bool> onConfirmationResponse)
        {
            SpendingConfirmationPopup.Show(onConfirmationResponse, message,
                new EntityContainer(new Dictionary<EntityType, int>() { { EntityType.Deuterium, amount } }));
        }

        /// <summary>
        /// Reels advance first so that a reel finishing this frame updates the buttons before the
        /// multiplier animation runs.
        /// </summary>
        void Update()
        {
            UpdateSlotMachienes();
            UpdateLateStart();
            UpdateMultiplierAdvertisingAnimation();
        }

        private bool Sceme1Or2 { get { return ConfigGeneralVisualization.Instance.DailyBonusMultipliersSceme1Or2; } }
        /// <summary>
        /// A multiplier button is usable only when no multiplication is pending and either it is
        /// the current multiplier or none has been used yet, so after one use only the same
        /// multiplier can be pressed again. Reroll and day activation are usable only before any
        /// multiplication.
        /// </summary>
        private void InitMultiplyButtons(bool isMultiplying)
        {
            for (int i = 0; i < _multiplyButtons.Count; i++)
            {
                bool enabled = !isMultiplying && (DailyPrizeController.Instance.CurrMultiplierInd == i || DailyPrizeController.Instance.MultiplierCount <= 0);
                _multiplyButtonDims[i].SetActive(!enabled);
                if (enabled)
                {
                    _multiplyButtonAnimations[i].Play();
                }
                else
                {
                    _multiplyButtonAnimations[i].Stop();
                }
            }
            var rerollEnabled = !isMultiplying && DailyPrizeController.Instance.MultiplierCount <= 0;
            rerollButtonDim.SetActive(!rerollEnabled);
            foreach (var activateButton in dayStateActivateButtons)
            {
                activateButton.GetComponent<UIButton>().isEnabled = rerollEnabled;
            }
        }
        public void OnMultiplier0Pressed()
        {
            OnMultiplierPressed(0);
        }
        public void OnMultiplier1Pressed()
        {
            OnMultiplierPressed(1);
        }
        /// <summary>
        /// Refuses once MultiplierCount reaches the config cap for this button. With scheme 1 or 2
        /// enabled, the player confirms the price first, with a different question for the first
        /// multiplication and for later ones; otherwise the request goes out at once.
        /// </summary>
        private void OnMultiplierPressed(int ind)
        {
            if (ConfigGeneralVisualization.Instance.GetMaxDailyBonusMultiplyings(ind) <= DailyPrizeController.Instance.MultiplierCount)
            {
                PopUpController.Instance.showAlertWithMessageKey("DAILY_BONUS_MAX_MULTIPLY_REACHED");
                return;
            }
            SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyButtonPressing);
            if (Sceme1Or2)
            {
                SpendingConfirmationPopup.Show(
                    confirmed => OnMultiplyConfirmed(confirmed, ind),
                    DailyPrizeController.Instance.MultiplierCount <= 0 ? AstroLordsLocalization.getValue("MULTIPLY_CONFIRMATION_QUESTION") : AstroLordsLocalization.getValue("MULTIPLY_CONFIRMATION_QUESTION_2"),
                    DailyRewardConfig.Instance.GetMultiplierPrice(ind));
            }
            else
            {
                InitMultiplyButtons(true);
                DailyPrizeController.Instance.MultiplyPrize(ind, OnMultiplyResponse);
            }
        }
        private void OnMultiplyConfirmed(bool confirmed, int ind)
        {
            if (!confirmed)
            {
                return;
            }
            // Dims the buttons before sending so the multiplier cannot be pressed twice while the
            // answer is pending.
            InitMultiplyButtons(true);
            DailyPrizeController.Instance.MultiplyPrize(ind, OnMultiplyResponse);
        }
        /// <summary>
        /// multiplied is whether the multiplication took effect and success is whether the request
        /// went through. On failure the buttons are simply re-enabled. On success the highlight
        /// animation runs, for at least the configured duration under the scheme, and then lands on
        /// a result.
        /// </summary>
        private void OnMultiplyResponse(bool multiplied, bool success)
        {
            if (!success)
            {
                InitMultiplyButtons(false);
            }
            else
            {
                if (Sceme1Or2)
                {
                    StartCoroutine(PlayingMultiplierAdvertisingAnimation(multiplied, ConfigGeneralVisualization.Instance.DailyBonusMultipliersSceme1AnimationDuration));
                }
                else
                {
                    StartCoroutine(PlayingMultiplierAdvertisingAnimation(multiplied, 0));
                }
            }
        }
        /// <summary>
        /// Without the scheme the highlight animation runs as idle decoration whenever the panel is
        /// visible.
        /// </summary>
        private void ShowMultipliers()
        {
            _multipliersParent.gameObject.SetActive(true);
            InitMultiplyButtons(false);
            if (!Sceme1Or2)
            {
                StartMultiplierAdvertisingAnimation();
            }
        }
        /// <summary>
        /// After the minimum wait it keeps waiting frame by frame until the highlight shows the
        /// matching outcome: with multiplied true the loop condition reduces to !_shownSuccess, and
        /// with false it reduces to !_shownFail. The animation therefore always stops on a block of
        /// the right kind.
        /// </summary>
        private IEnumerator PlayingMultiplierAdvertisingAnimation(bool multiplied, float minDuration)
        {
            StartMultiplierAdvertisingAnimation();
            yield return new WaitForSeconds(minDuration);
            while ((!_shownSuccess || !multiplied) && (!_shownFail || multiplied))
            {
                yield return new WaitForEndOfFrame();
            }
            StopMultiplierAdvertisingAnimation();
            ShowMultipliedPrizes(multiplied);
        }

        /// <summary>
        /// Chooses the block duration by how many multiplications have been done, clamped to the
        /// list: a list of 3 durations with MultiplierCount 5 uses the last one.
        /// </summary>
        private float BlockHighlightDuration
        {
            get
            {
                var list = ConfigGeneralVisualization.Instance.DailyBonusMultipliersHighlightDurations;
                return list[Mathf.Clamp(DailyPrizeController.Instance.MultiplierCount, 0, list.Count - 1)];
            }
        }
        /// <summary>
        /// Does nothing if the animation is already running, so repeated starts do not reset it. It
        /// picks a start block from 0 to Count - 2 (the integer Range excludes its upper bound) and
        /// makes every block transparent.
        /// </summary>
        private void StartMultiplierAdvertisingAnimation()
        {
            if (_multiplierAnimationIsPlaying)
            {
                return;
            }
            _multiplierAnimationIsPlaying = true;
            _highlightedBlockInd = UnityEngine.Random.Range(0, _blocks.Count - 1);
            _blockHighlightTime = 0;
            _shownSuccess = false;
            _shownFail = false;

            foreach (var block in _blocks)
            {
                block.color = new Color(block.color.r, block.color.g, block.color.b, 0);
            }
        }
        /// <summary>
        /// Leaves the block the animation landed on fully opaque as the visible result.
        /// </summary>
        private void StopMultiplierAdvertisingAnimation()
        {
            _multiplierAnimationIsPlaying = false;
            var block = _blocks[_highlightedBlockInd];
            block.color = new Color(block.color.r, block.color.g, block.color.b, 1);
        }
        /// <summary>
        /// When stopped, the sound timer is reset to 0 so the run sound plays on the first animated
        /// frame next time. The alpha follows a triangle over one block duration D: 0 at the start,
        /// 1 at D/2 and 0 at D. With D = 0.4, time 0.1 gives 1 - |0.5 - 1| = 0.5.
        /// </summary>
        private void UpdateMultiplierAdvertisingAnimation()
        {
            if (!_multiplierAnimationIsPlaying)
            {
                _soundRemainingDuration = 0;
                return;
            }
            _soundRemainingDuration -= Time.deltaTime;
            if (_soundRemainingDuration < 0 && _multipliersParent.activeSelf)
            {
                _soundRemainingDuration = SoundDuration;
                SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyRun);
            }
            var lastBlockHighlightTime = _blockHighlightTime;
            _blockHighlightTime += Time.deltaTime;
            // The flags are cleared every frame, so each stays true only on the frame where the
            // midpoint is crossed.
            _shownSuccess = false;
            _shownFail = false;
            var block = _blocks[_highlightedBlockInd];
            block.color = new Color(block.color.r, block.color.g, block.color.b, 1 - Mathf.Abs(_blockHighlightTime / BlockHighlightDuration * 2 - 1));
            // The first half of the blocks counts as fail and the second half as success: with 6
            // blocks, indices 0 to 2 fail and 3 to 5 succeed.
            if (lastBlockHighlightTime < BlockHighlightDuration * 0.5f && BlockHighlightDuration * 0.5f <= _blockHighlightTime)
            {
                if (_highlightedBlockInd < _blocks.Count / 2)
                {
                    _shownFail = true;
                }
                else
                {
                    _shownSuccess = true;
                }
            }
            // After a full duration the highlight moves to the next block and wraps at the end of
            // the list.
            if (_blockHighlightTime > BlockHighlightDuration)
            {
                _blockHighlightTime = 0;
                _highlightedBlockInd = (_highlightedBlockInd + 1) % _blocks.Count;
            }
        }

        private void ShowMultipliedPrizes(bool multiplied)
        {
            StartCoroutine(ShowningMultipliedPrizes(multiplied));
        }
        /// <summary>
        /// Shows a bar effect 0.2 s after the animation lands and then, 0.8 s later, updates each
        /// reel's winning amount prize. Every view of it is updated, including the wrap-around
        /// copies, to amount × TotalMultiplier, and each gets the effect, with a pause of the
        /// configured effect duration between reels. Identifiable prizes are skipped. Afterwards
        /// the buttons are re-enabled and, without the scheme, the idle animation resumes.
        /// </summary>
        private IEnumerator ShowningMultipliedPrizes(bool multiplied)
        {
            yield return new WaitForSeconds(0.2f);
            if (multiplied)
            {
                SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplySuccess);
            }
            else
            {
                SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyFail);
            }
            var effectOnBarsPrefab = multiplied ? _successPrefab : _failPrefab;
            var effectOnBars = NGUITools.AddChild(effectOnBarsPrefab.transform.parent.gameObject, effectOnBarsPrefab, true);
            effectOnBars.SetActive(true);
            yield return new WaitForSeconds(0.8f);
            // A successful multiplication uses the X2 effect field for multiplier index 0 and the
            // X5 field for any other index; a failed one uses the fail effect.
            var effectPrefab = multiplied ? (DailyPrizeController.Instance.CurrMultiplierInd == 0 ? _multiplySuccessX2Effect : _multiplySuccessX5Effect) : _multiplyFailEffect;
            for (int i = 0; i < _prizesToWinAfterRotate.Count; i++)
            {
                var prize = _prizesToWinAfterRotate[i] as EnumeratedPrize;
                if (prize != null)
                {
                    foreach (var prizeInstance in _slotMachienes[i].Prizes[_slotMachienes[i].Prizes.IndexOf(_prizesToWinAfterRotate[i])].AllInstances)
                    {
                        var itemView = prizeInstance.GetComponent<DailyPrizeItemView>();
                        itemView.ShowEnumerable(prize.Entity, prize.Amount * DailyPrizeController.Instance.TotalMultiplier);
                        itemView.ShowCount();
                        var effectInstance = NGUITools.AddChild(itemView.gameObject, effectPrefab, true);
                        effectInstance.SetActive(true);
                    }

                    if (multiplied)
                    {
                        SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyOneResSuccess);
                    }
                    else
                    {
                        SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyOneResFail);
                    }
                    yield return new WaitForSeconds(ConfigGeneralVisualization.Instance.DailyBonusRewardEffectDuration);
                }
            }
            InitMultiplyButtons(false);
            if (!Sceme1Or2)
            {
                StartMultiplierAdvertisingAnimation();
            }
        }
        
        /// <summary>
        /// One entry on a reel. It knows its entity type and the views made for it. Instance is the
        /// view in the main run of the reel and is used for position math; AllInstances also
        /// includes the wrap-around copies.
        /// </summary>
        public abstract class Prize
        {
            protected EntityType _entity;
            public Prize(EntityType entity)
            {
                _entity = entity;
            }
            public EntityType Entity
            {
                get
                {
                    return _entity;
                }
            }
            public UnityEngine.GameObject Prebab
            {
                get
                {
                    return GetPrizePrefabForEntity(_entity);
                }
            }
            public UnityEngine.GameObject Instance { get; private set; }
            public List<GameObject> AllInstances { get;  private set; }
            /// <summary>
            /// Must run before AddToSlotView, because AllInstances starts as null; SlotMachiene
            /// calls it for every prize before laying them out.
            /// </summary>
            public void ClearInstances()
            {
                AllInstances = new List<GameObject>();
            }
            /// <summary>
            /// Makes an inactive copy of the prefab under the reel table and prefixes its name with
            /// the running index in three digits, so the fifth view gets "004". ind is advanced for
            /// the next call. Only calls with saveInstance true replace Instance.
            /// </summary>
            public virtual DailyPrizeItemView AddToSlotView(UnityEngine.Transform parent, bool saveInstance, ref int ind)
            {
                var instance = ClassUtils.Instantiate(Prebab, false) as GameObject;
                instance.transform.parent = parent;
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                instance.name = ind.ToString("000")+instance.name;
                ind++;
                if (saveInstance)
                {
                    Instance = instance;
                }
                AllInstances.Add(instance);
                return instance.GetComponent<DailyPrizeItemView>();
            }
            public override string ToString()
            {
                return string.Format("daily prize = {0}", Prebab);
            }
            public virtual void GiveToPlayer(int multiplier)
            {
                Debug.LogError("GiveToPlayer not implemented for prize = "+_entity.ToString());
            }
        }

        public class EnumeratedPrize : Prize
        {
            private int _amount;
            public EnumeratedPrize(EntityType entity, int amount) : base(entity)
            { 
                _amount = amount;
            }
            public int Amount
            {
                get
                {
                    return _amount;
                }
            }

            /// <summary>
            /// Shows the amount already scaled by the current TotalMultiplier, so reels rebuilt
            /// after a multiplication show multiplied values.
            /// </summary>
            public override DailyPrizeItemView AddToSlotView(UnityEngine.Transform parent, bool saveInstance, ref int ind)
            {
                var itemView = base.AddToSlotView(parent, saveInstance, ref ind);
                itemView.ShowEnumerable(_entity, _amount* DailyPrizeController.Instance.TotalMultiplier);
                return itemView;
            }

            public override string ToString()
            {
                return string.Format("daily prize = {1} of {0}", _entity.ToString(), _amount);
            }

            /// <summary>
            /// Adds amount × multiplier of the entity to the player's first base.
            /// </summary>
            public override void GiveToPlayer(int multiplier)
            {
                PlayerModel.CurrPlayer.AddToEntitiesCount(_entity, _amount * multiplier, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
            }
        }

        public class IdentifiablePrize : Prize
        {
            private CardModel _item;
            public IdentifiablePrize(CardModel item) : base(item.EnhancementCardType)
            {
                _item = item;
            }
            public override DailyPrizeItemView AddToSlotView(UnityEngine.Transform parent, bool saveInstance, ref int ind)
            {
                var itemView = base.AddToSlotView(parent, saveInstance, ref ind);
                itemView.ShowIdentifyable(_item.EnhancementCardType, _item.name);
                return itemView;
            }

            public override string ToString()
            {
                return string.Format("daily prize = {1} of {0}", _entity.ToString(), _item.name);
            }

            public override void GiveToPlayer(int multiplier)
            {
            }
        }

        /// <summary>
        /// One reel. Its table holds the prizes in order between wrap-around copies: the last two
        /// prizes before them and the first two after. Spinning moves the table down, and whenever
        /// it passes one loop length it jumps back up by exactly that length, which looks like
        /// endless scrolling.
        /// </summary>
        private class SlotMachiene
        {
            public List<Prize> Prizes;
            private IRepositionable _parent;
            private Vector3 _startTablePosition;
            private Vector3 _rotationStartTablePosition;
            private float _rotationDuration;
            private float _remainingRotationDuration;
            private float _loopDistance;
            private float _rotationSpeed;
            private float _rotationDist;
            public readonly bool IsActive;
            private List<DailyPrizeItemView> PrizeViews = new List<DailyPrizeItemView>();

            /// <summary>
            /// A null prize list makes the reel inactive, but its old items are still destroyed. At
            /// least two prizes are needed for the wrap copies.
            /// </summary>
            public SlotMachiene(List<Prize> prizes, IRepositionable parent)
            {
                IsActive = prizes != null;
                Prizes = prizes;
                _parent = parent;
                Transform parentTransform = _parent.GetGameObject().transform;
                
                // Each child is detached right after Destroy is requested, because Destroy only
                // takes effect later; otherwise GetChild(0) would return the same child again and
                // the loop would never end.
                while (parentTransform.GetChildCount() > 0)
                {
                    UnityEngine.Object.Destroy(parentTransform.GetChild(0).gameObject);
                    parentTransform.GetChild(0).parent = null;
                }
                if (!IsActive)
                {
                    return;
                }
                foreach (var prize in prizes)
                {
                    prize.ClearInstances();
                }
                PrizeViews.Clear();
                int ind = 0;
                DailyPrizeItemView item = prizes[prizes.Count - 2].AddToSlotView(parentTransform, false, ref ind);
                PrizeViews.Add(item);
                DailyPrizeItemView itemN = prizes[prizes.Count - 1].AddToSlotView(parentTransform, false, ref ind);
                PrizeViews.Add(itemN);
                foreach (var prize in prizes)
                {
                    item = prize.AddToSlotView(parentTransform, true, ref ind);
                    PrizeViews.Add(item);
                }
                DailyPrizeItemView itemU = prizes[0].AddToSlotView(parentTransform, false, ref ind);
                PrizeViews.Add(itemU);
                DailyPrizeItemView itemUN = prizes[1].AddToSlotView(parentTransform, false, ref ind);
                PrizeViews.Add(itemUN);
                // Positions are read only after Reposition has laid out the items.
                parent.Reposition();

                // One loop is the distance between the trailing copy of prize 0 and the real prize
                // 0, which is the full height of the prize list.
                _loopDistance = itemU.transform.localPosition.y - prizes[0].Instance.transform.localPosition.y;
                // Moves the table by the gap between the real prize 0 and the leading copy of the
                // last prize, so that prize 0 now sits where that copy was laid out.
                parentTransform.localPosition -= Vector3.up * (prizes[0].Instance.transform.localPosition.y - itemN.transform.localPosition.y);

                _startTablePosition = parentTransform.localPosition;
                _rotationStartTablePosition = _startTablePosition;
            }
            
            public event Action OnStoppedRotating;
            /// <summary>
            /// Total travel is the offset to the target prize plus whole loops, and the duration is
            /// that distance divided by speed, so more loops at the same speed take longer. It
            /// starts from wherever the table currently is.
            /// </summary>
            public void Rotate(float speed, int loops, int prizeInd)
            {
                if (!IsActive)
                {
                    return;
                }
                _rotationSpeed = speed;
                var prizeShiftY = GetPrizeShiftY(prizeInd);
                _rotationDist = prizeShiftY + _loopDistance * loops;
                _rotationDuration = _rotationDist / speed;
                _remainingRotationDuration = _rotationDuration;
                _rotationStartTablePosition = _parent.GetGameObject().transform.localPosition;
                IsRotating = true;
            }
            /// <summary>
            /// The target prize's offset from prize 0 plus how far the table already sits from its
            /// start, so a reel resting on an earlier winner still lands correctly.
            /// </summary>
            private float GetPrizeShiftY(int prizeInd)
            {
                return Prizes[prizeInd].Instance.transform.localPosition.y - Prizes[0].Instance.transform.localPosition.y + _parent.GetGameObject().transform.localPosition.y - _startTablePosition.y;
            }
            /// <summary>
            /// Moves the table linearly by passedTime × distance and then wraps it upward by whole
            /// loops. With loop 1000, start 0 and distance 3400, the final -3400 becomes -2400,
            /// -1400 and then -400. The frame after it reaches zero remaining time, it reports the
            /// stop once: it plays the sound, raises the event and reveals the counts on every
            /// view.
            /// </summary>
            public void Update()
            {
                if (!IsActive)
                {
                    return;
                }
                if (_remainingRotationDuration > 0)
                {
                    _remainingRotationDuration -= Time.deltaTime;
                    if (_remainingRotationDuration <= 0)
                    {
                        _remainingRotationDuration = 0;
                    }
                    float passedTime = (_rotationDuration - _remainingRotationDuration) / _rotationDuration;
                    _parent.GetGameObject().transform.localPosition = _rotationStartTablePosition - passedTime * _rotationDist * Vector3.up;
                    while (_parent.GetGameObject().transform.localPosition.y <= _startTablePosition.y - _loopDistance)
                    {
                        _parent.GetGameObject().transform.localPosition += _loopDistance * Vector3.up;
                    }
                }
                else if (IsRotating)
                {
                    IsRotating = false;
                    SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyFinishRotateOneRes);
                    if (OnStoppedRotating != null)
                    {
                        OnStoppedRotating();
                    }
                    
                    foreach (var prizeView in PrizeViews)
                    {
                        prizeView.ShowCount();
                    }
                }
            }
            public bool IsRotating { get; private set; }
            
            /// <summary>
            /// Puts the table where a two-loop rotation to this prize would end, without animating,
            /// then applies the same wrap, so a rebuilt reel shows its winner at once.
            /// </summary>
            public void ViewPrize(Prize prize)
            {
                int prizInd = Prizes.IndexOf(prize);
                float prizeShiftY = GetPrizeShiftY(prizInd);
                _parent.GetGameObject().transform.localPosition = _rotationStartTablePosition + (-prizeShiftY - _loopDistance * 2) * Vector3.up;
                while (_parent.GetGameObject().transform.localPosition.y <= _startTablePosition.y - _loopDistance)
                {
                    _parent.GetGameObject().transform.localPosition += _loopDistance * Vector3.up;
                }
            }
        }
    }
}
