/*
 * Drives a popup where the player picks how many spies or pilots to send from one of their bases
 * on an exploration, espionage, pirate raid, own-base counter-espionage or ally counter-espionage
 * mission. The static entry points either send desktop UI to other popups or open this prefab and
 * call Init. Init stores the mission type, source, destination and hex, runs InitView once to
 * build the selectors and icons, and then runs UpdateView to fill the labels. Slider, plus/minus
 * and selector callbacks change the shared amount, source or destination fields and run UpdateView
 * again. The send buttons check the cooldown, ask for deuterium confirmation when accelerated, and
 * then dispatch a request for that type; its callback hides the spinner and closes the popup on
 * success.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Missions;
using UnityEngine;

public class SendMissionWithCyborgsPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private GameObject _nextAttemptParent;
    [SerializeField]
    private UILabel _nextAttemptRemainingTime;
    [SerializeField]
    private AvatarView _sender;
    [SerializeField]
    private AvatarView _victim;
    [SerializeField]
    private PopupListWithIcons _sourceAsterSelection;
    [SerializeField]
    private PopupListWithIcons _destAsterSelection;
    [SerializeField]
    private GameObject _destObjParent;
    [SerializeField]
    private GameObject _destPirateRaidParent;
    [SerializeField]
    private List<UISprite> _cyborgIcons;
    [SerializeField]
    private UILabel _amountOnSourceBase;
    [SerializeField]
    private UILabel _amountToSendLabel;
    [SerializeField]
    private UILabel _amountOnDestBase;
    [SerializeField]
    private GameObject _amountOnDestParent;
    [SerializeField]
    private WaitingArrowWithBlackout _spiesOnAllyWaiting;
    [SerializeField]
    private UILabel _flightDuration;
    [SerializeField]
    private UILabel _acceleratedFlightDuration;
    [SerializeField]
    private GameObject _flightDurationsParent;
    [SerializeField]
    private GameObject _flightDurationsParent2;
    [SerializeField]
    private WaitingArrowWithBlackout _sendWaiting;
    [SerializeField]
    private List<GameObject> _accelParents;
    [SerializeField]
    private WaitingArrowWithBlackout _sendAcceleratedWaiting;
    [SerializeField]
    private UILabel _accelPrice;
    [SerializeField]
    private UISlider _slider;
    [SerializeField]
    private PlusMinusBehaviourWithAcceleration _plusMinus;

    /// <summary>
    /// Mission kind set by the entry point. NONE stands for counter-espionage on the player's own
    /// base, and the branches in InitView, UpdateView and Send all key off this value.
    /// </summary>
    private MissionType _type;

    /// <summary>
    /// Base the cyborgs leave from. OnSourceChanged replaces it, and it is the key for the
    /// available count and the activity storage lookup.
    /// </summary>
    private long _sourceBaseId;

    /// <summary>
    /// Target base of another player. It is null for exploration, pirate raid and own-base
    /// counter-espionage, so code that reads its members runs only in the ESPIONAGE and
    /// COUNTER_ESPIONAGE_ON_ALLY paths, or behind a null check.
    /// </summary>
    private DiplomacyBaseInfo _destination;

    /// <summary>
    /// Oort hex passed to exploration requests; every other entry point passes -1.
    /// </summary>
    private long _hexId;

    /// <summary>
    /// Number of cyborgs chosen. ChangeAmount keeps it between 0 and the count on the source base,
    /// and OnMaxAmountChanged resets it.
    /// </summary>
    private int _amountToSend;

    /// <summary>
    /// Server tick before which another send is refused; 0 means no cooldown.
    /// </summary>
    private long _nextAttemptTime;

    public SendMissionWithCyborgsPopup()
    {
    }

    /// <summary>
    /// On desktop UI, exploration opens a separate explorers popup for the selected Oort sector and
    /// hexId is not passed on; only mobile UI uses this popup.
    /// </summary>
    public static void ShowSendExplorers(long baseId, long hexId)
    {
        if (!AppGlobalVariables.MobileUI)
        {
            PopUpController.Instance.showPopUpWithData("Missions/Explorers/send_explorers_popup", new object[] { new SendExplorersPopUpData(OortModel.Instance.selectedSector, baseId, null) });
        }
        else
        {
            SendMissionWithCyborgsPopup.Show(MissionType.EXPLORATION, baseId, null, hexId);
        }
    }

    public static void ShowSendEspionage(long sourceBaseId, DiplomacyBaseInfo destination)
    {
        SendMissionWithCyborgsPopup.Show(MissionType.ESPIONAGE, sourceBaseId, destination, -1L);
    }

    public static void ShowSendPirateRaid(long sourceBaseId)
    {
        SendMissionWithCyborgsPopup.Show(MissionType.PIRATE_RAID, sourceBaseId, null, -1L);
    }

    /// <summary>
    /// On desktop UI, the union counter-espionage popup for the ally's user name opens instead of
    /// this one.
    /// </summary>
    public static void ShowSendCounterEspionageToAlly(long sourceBaseId, DiplomacyBaseInfo destination)
    {
        if (!AppGlobalVariables.MobileUI)
        {
            DiplomacyController.ShowUnionCounterEspionagePopup(destination.relationship.userName);
        }
        else
        {
            SendMissionWithCyborgsPopup.Show(MissionType.COUNTER_ESPIONAGE_ON_ALLY, sourceBaseId, destination, -1L);
        }
    }

    /// <summary>
    /// An empty owner name falls back to the first user with espionage activity. On mobile the name
    /// is not passed on, because UpdateView and Send look that same user up again for the NONE
    /// type.
    /// </summary>
    public static void ShowCounterEspionage(long sourceBaseId, string spiesOwnerName)
    {
        if (String.IsNullOrEmpty(spiesOwnerName))
        {
            spiesOwnerName = DiplomacyService.instance.getFirstUserNameWithActivity;
        }
        if (!AppGlobalVariables.MobileUI)
        {
            DiplomacyController.showCounterEspionageByUserName(spiesOwnerName);
        }
        else
        {
            SendMissionWithCyborgsPopup.Show(MissionType.NONE, sourceBaseId, null, -1L);
            return;
        }
    }

    /// <summary>
    /// Opens the prefab and initialises its component straight away; all of the popup's state comes
    /// from these arguments.
    /// </summary>
    private static void Show(MissionType type, long sourceBaseId, DiplomacyBaseInfo destination, long hexId)
    {
        PopUpController.Instance.showPopUp("Missions/SendCyborgsPopup").GetComponent<SendMissionWithCyborgsPopup>().Init(type, sourceBaseId, destination, hexId);
    }

    private void Init(MissionType type, long sourceBaseId, DiplomacyBaseInfo destination, long hexId)
    {
        this._type = type;
        this._sourceBaseId = sourceBaseId;
        this._destination = destination;
        this._hexId = hexId;
        this.InitView();
        this.UpdateView();
    }

    /// <summary>
    /// Resets the amount to half of what the source base holds and gives the slider one step per
    /// possible amount, counting zero. For example, 7 spies give a default of 3 (integer division)
    /// and 8 slider steps, while 0 spies give 0 and a single step.
    /// </summary>
    private void OnMaxAmountChanged()
    {
        int maxAmountToSend = this.GetMaxAmountToSend();
        this._amountToSend = maxAmountToSend / 2;
        this._slider.numberOfSteps = maxAmountToSend + 1;
    }

    private void InitView()
    {
        // Has to run before UpdateView so the slider step count and the default amount are in
        // place.
        this.OnMaxAmountChanged();
        // With no destination, the victim shown is the first user with espionage activity.
        string victimName = (this._destination == null) ? DiplomacyService.instance.getFirstUserNameWithActivity : this._destination.relationship.userName;
        this._sender.SetUser(PlayerModel.CurrPlayerName);
        if (this._type == MissionType.EXPLORATION || this._type == MissionType.NONE)
        {
            this._victim.gameObject.SetActive(false);
        }
        else
        {
            this._victim.gameObject.SetActive(true);
            this._victim.SetUser(victimName);
        }
        // Exploration sends pilots and every other type sends spies, which matches the entity
        // counted in GetMaxAmountToSend.
        foreach (UISprite cyborgIcon in this._cyborgIcons)
        {
            cyborgIcon.spriteName = ((this._type != MissionType.EXPLORATION) ? AtlasManager.GetEntityPicName(EntityType.Spy, false) : AtlasManager.GetEntityPicName(EntityType.Pilot, false));
        }
        List<string> icons = new List<string>();
        List<string> names = new List<string>();
        // Stays -1 if the source id is not among the player's bases. When it matches, it takes the
        // base's own Index rather than its position in this loop.
        int ind = -1;
        foreach (IReadonlyBaseModel ownBase in PlayerModel.CurrPlayer.Bases)
        {
            icons.Add(AtlasManager.GetBaseIconPicName(ownBase.Type));
            names.Add(ownBase.Name);
            if (ownBase.Id == this._sourceBaseId)
            {
                ind = ownBase.Index;
            }
        }
        this._sourceAsterSelection.SetItems(icons, names, ind);
        // The source can't be changed for exploration or own-base counter-espionage, or when the
        // player has fewer than two bases.
        this._sourceAsterSelection.Locked = (this._type == MissionType.EXPLORATION || this._type == MissionType.NONE || PlayerModel.CurrPlayer.BasesCount < 2);
        switch (this._type)
        {
            case MissionType.PIRATE_RAID:
                this._destObjParent.SetActive(false);
                this._destPirateRaidParent.SetActive(true);
                break;
            // The only destination entry for exploration is an undefined Oort object, and its
            // selector stays locked.
            case MissionType.EXPLORATION:
                this._destObjParent.SetActive(true);
                this._destPirateRaidParent.SetActive(false);
                icons.Clear();
                names.Clear();
                icons.Add(AsteroidIconView.GetOortObjectIco(OortEntityType.UNDEFINED_OBJECT));
                names.Add(AsteroidIconView.GetOortObjectTitle(OortEntityType.UNDEFINED_OBJECT));
                this._destAsterSelection.SetItems(icons, names, ind);
                this._destAsterSelection.Locked = true;
                break;
            // Own-base counter-espionage targets the source base itself, shown as the only entry
            // in a locked selector.
            case MissionType.NONE:
                this._destObjParent.SetActive(true);
                this._destPirateRaidParent.SetActive(false);
                icons.Clear();
                names.Clear();
                IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(this._sourceBaseId);
                icons.Add(AtlasManager.GetBaseIconPicName(baseModel.Type));
                names.Add(baseModel.Name);
                this._destAsterSelection.SetItems(icons, names, ind);
                this._destAsterSelection.Locked = true;
                break;
            // Espionage and ally counter-espionage list every base of the target's owner and
            // preselect the target's position in that list.
            default:
                this._destObjParent.SetActive(true);
                this._destPirateRaidParent.SetActive(false);
                icons.Clear();
                names.Clear();
                int index = 0;
                bool destinationListed = false;
                foreach (DiplomacyBaseInfo destinationBase in this._destination.relationship.diplomacyBases)
                {
                    if (destinationBase.id == this._destination.id)
                    {
                        destinationListed = true;
                    }
                    icons.Add(AtlasManager.GetBaseIconPicName(destinationBase.Type));
                    names.Add(destinationBase.BaseName);
                    if (destinationBase.id == this._destination.id)
                    {
                        ind = index;
                    }
                    index++;
                }
                // If the target is missing from its owner's list, it is appended so it still shows
                // as selected. For example, with three listed bases it becomes entry 3.
                if (!destinationListed)
                {
                    icons.Add(AtlasManager.GetBaseIconPicName(this._destination.Type));
                    names.Add(this._destination.BaseName);
                    ind = index;
                }
                this._destAsterSelection.SetItems(icons, names, ind);
                // The destination can only be changed when the owner has at least two bases.
                this._destAsterSelection.Locked = (this._destination.relationship.basesCount < 2);
                break;
        }
        // A price of -1 marks a type that has no accelerated send, so every accelerate button is
        // hidden and the price label is left alone.
        int acceleratePrice = MissionConfig.GetAcceleratePrice(this._type);
        using (List<GameObject>.Enumerator enumerator2 = this._accelParents.GetEnumerator())
        {
            while (enumerator2.MoveNext())
            {
                GameObject accelParent = enumerator2.Current;
                accelParent.SetActive(acceleratePrice != -1);
            }
        }
        if (acceleratePrice != -1)
        {
            this._accelPrice.text = acceleratePrice.ToString();
        }
    }

    private void UpdateView()
    {
        if (this._type == MissionType.NONE)
        {
            this._title.text = AstroLordsLocalization.getValue("COUNTERESPIONAGE_BUTTON_TITLE");
        }
        else
        {
            // The localization key is formatted with the enum value, so each mission type needs
            // its own title entry.
            this._title.text = AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", new object[]
            {
                this._type
            });
        }
        string victimName = (this._destination == null) ? DiplomacyService.instance.getFirstUserNameWithActivity : this._destination.relationship.userName;
        // The activity storage is looked up by source base id for every type. It supplies the
        // banish date and the enemy spy count used by the NONE branch.
        EspionageActivityStorage espionageActivityStorage = DiplomacyService.instance.getAllStoragesWithActivity[this._sourceBaseId];
        if (this._type == MissionType.NONE)
        {
            // Own-base cooldown: the last banish attempt plus the configured interval.
            this._nextAttemptTime = espionageActivityStorage.banishAttemptDate + DiplomacyConfig.Instance.espionageBanishCooldownInterval;
        }
        else
        {
            if (this._type == MissionType.COUNTER_ESPIONAGE_ON_ALLY)
            {
                // For ally counter-espionage the cooldown runs until the latest time among earlier
                // such missions on the same ally base.
                this._nextAttemptTime = this.GetPrevCounterEspionageTimeOnPlayer(victimName, this._destination.id);
            }
            else
            {
                // Other types have no cooldown; 0 is always behind the server tick.
                this._nextAttemptTime = 0L;
            }
        }
        this.UpdateNextAttemptDateView();
        this._flightDurationsParent.SetActive(this._type != MissionType.NONE);
        this._flightDurationsParent2.SetActive(this._type != MissionType.NONE);
        // Flight durations apply only to real missions; own-base counter-espionage hides them.
        if (this._type != MissionType.NONE)
        {
            IReadonlyOortLocationModel readonlyOortLocationModel;
            if (this._destination != null)
            {
                readonlyOortLocationModel = this._destination.Location;
            }
            else
            {
                // Without a destination, the duration is priced against a location at 0,0.
                readonlyOortLocationModel = new OortLocationModel(0f, 0f);
            }
            long duration;
            long acceleratedDuration;
            long microchipsMultiplier;
            // Called once for a normal send and once for an accelerated send, to get both flight
            // durations for the labels.
            MissionPriceCalculator.GetMissionPrice(this._sourceBaseId, readonlyOortLocationModel, this._type, null, false, out duration, out microchipsMultiplier);
            MissionPriceCalculator.GetMissionPrice(this._sourceBaseId, readonlyOortLocationModel, this._type, null, true, out acceleratedDuration, out microchipsMultiplier);
            this._flightDuration.text = duration.ToDayHourMinutesSecondsString(3);
            this._acceleratedFlightDuration.text = acceleratedDuration.ToDayHourMinutesSecondsString(3);
        }
        // With no cyborgs available the slider has a single step, and its value is not set.
        if (this._slider.numberOfSteps > 1)
        {
            this._slider.SetIntValue(this._amountToSend);
        }
        this._amountToSendLabel.text = this._amountToSend.ToString();
        // The source label shows what stays behind. For example, 7 available and 3 chosen shows 4.
        this._amountOnSourceBase.text = (this.GetMaxAmountToSend() - this._amountToSend).ToString();
        if (this._type == MissionType.NONE)
        {
            this._amountOnDestParent.SetActive(true);
            // For own-base counter-espionage the destination count is the total of enemy spies
            // from the activity storage.
            this._amountOnDestBase.text = espionageActivityStorage.totalEnemySpies.ToString();
            return;
        }
        if (this._type == MissionType.COUNTER_ESPIONAGE_ON_ALLY)
        {
            this._amountOnDestParent.SetActive(true);
            // -1 means the ally's spy count hasn't been fetched yet. It is then requested, and the
            // result is cached on the destination for later refreshes.
            if (this._destination.EnemySpies != -1)
            {
                this._amountOnDestBase.text = this._destination.EnemySpies.ToString();
                return;
            }
            this._spiesOnAllyWaiting.ShowWaiting();
            // The base id is captured so that a reply arriving after the player picked another
            // destination is ignored.
            long baseId = this._destination.id;
            DiplomacyService.instance.SendGetSpiesOnAllyBase(victimName, baseId, delegate(int spiesCount, string enemyUsername)
            {
                if (baseId != this._destination.id)
                {
                    return;
                }
                this._spiesOnAllyWaiting.Hide();
                // A reply of -1 leaves the cache and the label unchanged, so the next UpdateView
                // asks again.
                if (spiesCount != -1)
                {
                    this._destination.EnemySpies = spiesCount;
                    this._destination.EnemySpiesOwner = enemyUsername;
                    this._amountOnDestBase.text = spiesCount.ToString();
                }
            });
            return;
        }
        // Exploration, espionage and pirate raid show no count at the destination.
        this._amountOnDestParent.SetActive(false);
    }

    /// <summary>
    /// Refreshes the countdown every frame, because the remaining time depends on the current
    /// server tick.
    /// </summary>
    private void Update()
    {
        this.UpdateNextAttemptDateView();
    }

    private void UpdateNextAttemptDateView()
    {
        // The countdown hides once the cooldown tick is reached. A cooldown of 0 gives a negative
        // value and stays hidden.
        long remaining = this._nextAttemptTime - AppGlobalVariables.ServerTick;
        this._nextAttemptParent.SetActive(remaining > 0L);
        if (remaining > 0L)
        {
            this._nextAttemptRemainingTime.text = remaining.ToDayHourMinutesSecondsString(3);
        }
    }

    private void Awake()
    {
        // The plus/minus buttons report a step size, and ChangeAmount clamps the result.
        this._plusMinus.Subscribe(new Action<int>(this.OnSliderIncreased), new Action<int>(this.OnSliderDecreased));
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnSendPressed()
    {
        this.CheckDelayAndSend(false);
    }

    public void OnSendAcceleratedPressed()
    {
        this.CheckDelayAndSend(true);
    }

    private void CheckDelayAndSend(bool accelerated)
    {
        // The cooldown check applies to both normal and accelerated sends, before any confirmation
        // is shown.
        if (this._nextAttemptTime > AppGlobalVariables.ServerTick)
        {
            PopUpController.Instance.showAlertWithMessageKey("COUNTERESPIONAGE_DELAY_DESCRIPTION", new object[0]);
            return;
        }
        if (!accelerated)
        {
            this.Send(false);
            return;
        }
        string message = "ACCELERATE_MISSION";
        // An accelerated send goes ahead only after the player confirms the deuterium cost for
        // this mission type.
        SpendingConfirmationPopup.Show(new Action<bool>(this.OnSendAccelConfirmed), AstroLordsLocalization.getValue(message), MissionConfig.GetAcceleratePrice(this._type), CurrencyType.DEUTERIUM);
    }

    private void OnSendAccelConfirmed(bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }
        this.Send(true);
    }

    private void Send(bool accelerated)
    {
        // Shows the spinner on the button that was pressed; OnSendResponse hides that same
        // spinner.
        this.GetWaiting(accelerated).ShowWaiting();
        switch (this._type)
        {
            case MissionType.NONE:
            {
                // Own-base counter-espionage is always aimed at the first user with activity, the
                // same user shown as the victim.
                string firstUserNameWithActivity = DiplomacyService.instance.getFirstUserNameWithActivity;
                DiplomacyService.instance.CreateCounterEspionage(this._sourceBaseId, this._amountToSend, firstUserNameWithActivity, delegate(bool success)
                {
                    this.OnSendResponse(accelerated, success);
                });
                return;
            }
            case MissionType.EXPLORATION:
                // Calls that create a mission report success by returning a non-null mission.
                PlayerModel.CurrPlayer.Missions.createExploration(this._sourceBaseId, this._amountToSend, accelerated, this._hexId, delegate(MissionInfo mission)
                {
                    this.OnSendResponse(accelerated, mission != null);
                });
                return;
            case MissionType.PIRATE_RAID:
                PlayerModel.CurrPlayer.Missions.createPirateRaid(this._sourceBaseId, this._amountToSend, accelerated, delegate(MissionInfo mission)
                {
                    this.OnSendResponse(accelerated, mission != null);
                });
                return;
            case MissionType.ESPIONAGE:
                SendSpiesPopUpObserver.SendSpies(this._sourceBaseId, this._amountToSend, this._destination, accelerated, delegate(bool success)
                {
                    this.OnSendResponse(accelerated, success);
                });
                return;
            case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
            {
                // Passes the spy owner that was cached by the spies-on-ally lookup in UpdateView.
                PlayerModel.CurrPlayer.Missions.createUnionCounterEspionage(this._sourceBaseId, this._amountToSend, accelerated, this._destination.EnemySpiesOwner, this._destination.relationship.userName, this._destination.id, delegate(MissionInfo mission)
                {
                    this.OnSendResponse(accelerated, mission != null);
                });
                return;
            }
            default:
                return;
        }
    }

    /// <summary>
    /// On failure the popup stays open with its current choices, so the player can try again.
    /// </summary>
    private void OnSendResponse(bool accelerated, bool success)
    {
        this.GetWaiting(accelerated).Hide();
        if (success)
        {
            PopUpController.Instance.closePopup();
        }
    }

    private WaitingArrowWithBlackout GetWaiting(bool accelerated)
    {
        return accelerated ? this._sendAcceleratedWaiting : this._sendWaiting;
    }

    public void OnSliderChanged()
    {
        int newAmount = this._slider.IntValue();
        // Ignores slider events that report the amount already held, so no extra UpdateView runs.
        if (this._amountToSend == newAmount)
        {
            return;
        }
        this.ChangeAmount(newAmount);
    }

    public void OnSliderIncreased(int delta)
    {
        this.ChangeAmount(this._amountToSend + delta);
    }

    public void OnSliderDecreased(int delta)
    {
        this.ChangeAmount(this._amountToSend - delta);
    }

    private void ChangeAmount(int newAmount)
    {
        // Clamp example: with 5 spies, 3 plus a delta of 4 gives 7, which is stored as 5, and
        // anything below zero becomes 0.
        newAmount = Mathf.Clamp(newAmount, 0, this.GetMaxAmountToSend());
        this._amountToSend = newAmount;
        this.UpdateView();
    }

    public void OnSourceChanged()
    {
        // Maps the selector index back to a base id, then resets the amount to half of the new
        // base's count before redrawing.
        this._sourceBaseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(this._sourceAsterSelection.SelectedInd);
        this.OnMaxAmountChanged();
        this.UpdateView();
    }

    public void OnDestChanged()
    {
        // Looks up the new target by the selected index in the current target's relationship
        // bases, then redraws for it.
        this._destination = (this._destination.relationship.bases[this._destAsterSelection.SelectedInd] as DiplomacyBaseInfo);
        this.UpdateView();
    }

    private int GetMaxAmountToSend()
    {
        // Counts pilots for exploration and spies for every other type, on the current source
        // base.
        EntityType entityType = (this._type != MissionType.EXPLORATION) ? EntityType.Spy : EntityType.Pilot;
        return PlayerModel.CurrPlayer.GetBaseModel(this._sourceBaseId).EntitiesCountOnBase(entityType);
    }

    /// <summary>
    /// Scans all of the player's missions for ally counter-espionage aimed at this player and base,
    /// and returns the largest of their relevant times, or 0 if there are none.
    /// </summary>
    private long GetPrevCounterEspionageTimeOnPlayer(string victimName, long baseId)
    {
        var missions = PlayerModel.CurrPlayer.Missions;
        long latestTime = 0L;
        foreach (MissionInfo mission in missions.getMissions)
        {
            if (mission as CounterEspionageOnAllyMissionInfo != null)
            {
                if (mission.FlightDestinationUsername == victimName && mission.destination.destinationBase.id == baseId)
                {
                    long missionTime;
                    // A mission that is not finished and is still returning counts its previous
                    // update date; otherwise its next update date counts.
                    if (!mission.IsFinished && mission.isReturning)
                    {
                        missionTime = mission.previousUpdateDate;
                    }
                    else
                    {
                        missionTime = mission.nextUpdateDate;
                    }
                    if (latestTime < missionTime)
                    {
                        latestTime = missionTime;
                    }
                }
            }
        }
        return latestTime;
    }
}
