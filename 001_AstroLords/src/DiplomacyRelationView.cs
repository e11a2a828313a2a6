/*
 * Drives one diplomacy popup panel that shows a single relation. The panel can show an existing
 * relation, an empty or blocked relationship slot, or a pending union offer. One of the three Show
 * entry points stores the state in fields and calls UpdateView, which turns child objects on or
 * off and fills labels from that state. While the object is enabled, a static DiplomacyService
 * change event re-fetches the shown relation and redraws the view, and Update refreshes the two
 * countdown labels every frame. Button handlers open other popups or call services, showing a
 * waiting overlay until the service callback hides it.
 */
using AstroLords.Domain.Diplomacy;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Services;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Domain.Missions;
using AstroLords.Commands;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Premium;
using AstroLords.UI.InternalMail;

/// <summary>
/// Expected views:
/// - own relation (own base info)
/// - union proposal (send or accept) (only player name)
/// - union relation (union stat) (full data from diplomacy service)
/// - pirate raids relation (stat for last raid) (full data from diplomacy service)
/// - spy relation (current spy missions) (full data from diplomacy service)
/// - agress relation (full data from diplomacy service)
/// - peace (no data)
/// - named peace (player name)
/// </summary>
public class DiplomacyRelationView : MonoBehaviour 
{
    #region Back Colors

    /// <summary>
    /// Background objects are not exclusive: for Espionage, the espionage, espionage-or-raid,
    /// espionage-or-raid-or-aggression and espionage-raid-union backgrounds are all turned on
    /// together.
    /// </summary>
    [SerializeField]
    private GameObject _ownBack;

    [SerializeField]
    private GameObject _unionBack;

    [SerializeField]
    private GameObject _pirateRaidBack;

    [SerializeField]
    private GameObject _espionageBack;

    [SerializeField]
    private GameObject _agressionBack;

    [SerializeField]
    private GameObject _espionageOrRaidBack;

    [SerializeField]
    private GameObject _espionageOrRaidOrAgressionBack;

    [SerializeField]
    private GameObject _espionageRaidUnion;

    #endregion

    #region Common

    [SerializeField]
    private UILabel _relationTypeLabel;

    [SerializeField]
    private AvatarView _playerInfo;

    #endregion

    #region Base

    [SerializeField]
    private UILabel _firstAsterName;

    [SerializeField]
    private UISprite _firstAsterIco;

    #endregion

    #region Existing relationships

    [SerializeField]
    private GameObject _existingRelationshipParent;

    [SerializeField]
    private GameObject _totalSpiesParent;

    [SerializeField]
    private UILabel _totalSpies;

    /// <summary>
    /// Null means the panel is showing a relationship type with no concrete relation behind it, and
    /// UpdateView then shows the "not existing" branch.
    /// </summary>
    private DiplomacyRelationInfo _relation;

    #endregion

    #region Other relationships

    [SerializeField]
    private GameObject _notExistingRelationshipParent;

    [SerializeField]
    private GameObject _blockedByScienceParent;

    [SerializeField]
    private GameObject _blockedByPremParent;

    [SerializeField]
    private GameObject _notBlockedAddParent;

    [SerializeField]
    private GameObject _notBlockedInfoParent;

    [SerializeField]
    private GameObject _inProgressParent;

    /// <summary>
    /// Drives the background choice, the type label and the OnClick switch; ShowUnionOffer sets it
    /// to None.
    /// </summary>
    private DiplomacyRelationshipType _type;
    private bool _blockedByScience;
    private bool _blockedByPremService;
    private bool _inProgress;

    #endregion

    #region Union Offer

    [SerializeField]
    private GameObject _incomingOfferParent;

    [SerializeField]
    private GameObject _outcomingOfferParent;

    [SerializeField]
    private WaitingArrowWithBlackout _unionOfferResponseWaiting;

    private string _unionOfferPlayerName;
    private bool _unionOfferIsIncoming;

    #endregion

    #region Counter espionage

    [SerializeField]
    private GameObject _counterEspionageButtonParent;

    [SerializeField]
    private GameObject _unionCounterEspionageButtonParent;

    #endregion

    #region Common attribs

    /// <summary>
    /// Id of the asteroid whose details are shown; set from the relation's maximum-access base and
    /// changed by the combobox, and UpdateAsteroidView falls back to the maximum-access base when
    /// the relation no longer has a base with this id.
    /// </summary>
    private long _selectedAsteroidId;

    [SerializeField]
    private PopupListWithIcons _asteroidSelectionCombobox;

    [SerializeField]
    private UILabel _starbaseLvl;

    [SerializeField]
    private UILabel _cannonsCount;

    #endregion

    #region War attribs

    [SerializeField]
    private UILabel _accessLevel;

    [SerializeField]
    private UILabel _counterEspionagesOnAster;

    [SerializeField]
    private UILabel _killedMySpiesOnAster;

    [SerializeField]
    private UILabel _killedEnemySpiesOnAster;

    [SerializeField]
    private UILabel _spiesCountOnAster;

    [SerializeField]
    private UILabel _myAttackCount;

    [SerializeField]
    private UILabel _enemyAttackCount;

    [SerializeField]
    private UILabel _wins;

    [SerializeField]
    private UILabel _defeats;

    [SerializeField]
    private UILabel _loot;

    [SerializeField]
    private UILabel _lostLoot;

    [SerializeField]
    private UILabel _enemySpies;

    [SerializeField]
    private UILabel _enemySpiesLost;

    [SerializeField]
    private UILabel _mySpiesLost;

    [SerializeField]
    private UILabel _mySpiesOnEnemyBase;

    #endregion

    #region Union attribs

    [SerializeField]
    private UILabel _enemySpiesOnAlly;

    [SerializeField]
    private UILabel _allyAttacks;

    [SerializeField]
    private UILabel _supportsForMe;

    [SerializeField]
    private UILabel _supportsForAlly;

    [SerializeField]
    private UILabel _counterEspionagesForMe;

    [SerializeField]
    private UILabel _counterEspionagesForAlly;

    [SerializeField]
    private GameObject _unionNotBreakingParent;

    [SerializeField]
    private GameObject _unionBreakingParent;

    [SerializeField]
    private UILabel _unionBreakingRemainingTime;

    #endregion

    [SerializeField]
    private UIButton _evacuationButton;

    [SerializeField]
    private WaitingArrowWithBlackout _inspectWaiting;

    [SerializeField]
    private WaitingArrowWithBlackout _breakUnionWaiting;

    [SerializeField]
    private WaitingArrowWithBlackout _evacuationWaiting;

    [SerializeField]
    private GameObject _currSabotageParent;

    [SerializeField]
    private UILabel _currSabotageDescription;

    #region Union base attribs

    [SerializeField]
    private UILabel _unionAsterLaunchedConveyors;

    [SerializeField]
    private UILabel _unionAsterBuildingUpgrades;

    [SerializeField]
    private UILabel _unionAsterCapsCount;

    [SerializeField]
    private UILabel _unionIncomingAttacksCount;

    [SerializeField]
    private WaitingArrowWithBlackout _unionBasesWaiting;

    /// <summary>
    /// Cached inspection result for union bases; null means "not loaded yet", and Show(relation)
    /// resets it so a newly shown relation triggers a fresh request.
    /// </summary>
    private List<ProfileUnionBaseInfo> _unionBases;

    #endregion

    [SerializeField]
    private GameObject _expirationParent;

    [SerializeField]
    private UILabel _expirationLabel;

    /// <summary>
    /// Absolute server tick at which the relation expires; long.MaxValue is the sentinel for "no
    /// expiration", which hides the expiration row.
    /// </summary>
    private long _expireAt;

    public void Show(DiplomacyRelationInfo relation)
    {
        // Only the relation-bearing overload asserts non-null; passing null would leave the view
        // in the "not existing" mode with no type information.
        AppUtils.Assert(relation != null, "This overload is for existing relationships only");

        _relation = relation;
        _type = _relation.RelationshipType;
		// The flags and union offer name are cleared so that state left over from a previous Show
		// call cannot switch the view into the blocked or offer branch.
		_blockedByScience = false;
        _blockedByPremService = false;
        _inProgress = false;
        _unionOfferPlayerName = string.Empty;
        // Starts on the base with the highest access level, so the first details shown are the
        // most complete ones available.
        _selectedAsteroidId = relation.GetAsteroidIdWithMaxAccessLevel();
        _unionBases = null;
        UpdateView();
    }

    public void Show(DiplomacyRelationshipType type, bool blockedByScience, bool blockedByPremService, bool inProgress)
    {
        // Clearing _relation selects the "other relationships" branch of UpdateView, where the
        // three flags decide which hint objects appear.
        _relation = null;
        _type = type;
        _blockedByScience = blockedByScience;
        _blockedByPremService = blockedByPremService;
        _inProgress = inProgress;
        _unionOfferPlayerName = string.Empty;
        UpdateView();
    }

    public void ShowUnionOffer(string playerName, bool isIncoming)
    {
        // A non-empty name is what UpdateView and OnClick test to treat the panel as a union
        // offer; an empty or null name leaves the panel in the ordinary modes.
        _unionOfferPlayerName = playerName;
        _unionOfferIsIncoming = isIncoming;

        _type = DiplomacyRelationshipType.None;
        _blockedByScience = false;
        _blockedByPremService = false;
        _inProgress = false;
        
        UpdateView();
    }

    void OnEnable()
    {
        // The subscription lives only while the object is enabled, and OnDisable removes it so the
        // static event does not keep calling a hidden or destroyed view.
        DiplomacyService.OnDiplomacyChange += this.UpdateRelation;
    }

    void OnDisable()
    {
        DiplomacyService.OnDiplomacyChange -= this.UpdateRelation;
    }

    void UpdateRelation()
    {
        // A relation is looked up again by user name and player type so that the view draws the
        // service's current data instead of the stale object it was given; panels without a
        // relation just redraw.
        if (_relation != null)
        {
            _relation = DiplomacyService.instance.getRelation(_relation.userName, _relation.playerType);
        }

        UpdateView();
    }

    void Update()
    {
        // Both calls run every frame because their labels count down against the server tick;
        // UpdateExpiration only reads the cached _expireAt and does not recompute it.
        UpdateUnionBreaking();
        UpdateExpiration();
    }

    /// <summary>
    /// Every object reference is null-checked because one view class serves several prefab layouts,
    /// and each layout only assigns the objects it contains.
    /// </summary>
    private void UpdateView()
    {
        //back
        if (_ownBack != null)
        {
            _ownBack.SetActive(_type == DiplomacyRelationshipType.Own);
        }

        if (_unionBack != null)
        {
            _unionBack.SetActive(_type == DiplomacyRelationshipType.Union);
        }

        if (_pirateRaidBack != null)
        {
            _pirateRaidBack.SetActive(_type == DiplomacyRelationshipType.PirateRaid);
        }

        if (_espionageBack != null)
        {
            _espionageBack.SetActive(_type == DiplomacyRelationshipType.Espionage);
        }

        if (_agressionBack != null)
        {
            _agressionBack.SetActive(_type == DiplomacyRelationshipType.Agression);
        }

        if (_espionageOrRaidBack != null)
        {
            _espionageOrRaidBack.SetActive(_type == DiplomacyRelationshipType.PirateRaid || _type == DiplomacyRelationshipType.Espionage);
        }

        if (_espionageOrRaidOrAgressionBack != null)
        {
            _espionageOrRaidOrAgressionBack.SetActive(_type == DiplomacyRelationshipType.Espionage
                                                      || _type == DiplomacyRelationshipType.PirateRaid
                                                      || _type == DiplomacyRelationshipType.Agression);
        }

        if (_espionageRaidUnion != null)
        {
            _espionageRaidUnion.SetActive(_type == DiplomacyRelationshipType.Espionage
                                                      || _type == DiplomacyRelationshipType.PirateRaid
                                                      || _type == DiplomacyRelationshipType.Union);
        }

        // common
        if (_relationTypeLabel != null)
        {
            // The enum name is passed as the format argument of the localization key, so each
            // relationship type needs a matching key.
            _relationTypeLabel.text = AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", _type.ToString());
        }

        if (_counterEspionageButtonParent != null)
        {
            // The targeted counter-espionage button needs a concrete relation and the service's
            // approval for that user name; the union variant below depends only on the type.
            _counterEspionageButtonParent.SetActive(_relation != null && DiplomacyService.instance.TargetedCounterEspionageAvailable(_relation.userName));
        }

        if (_unionCounterEspionageButtonParent != null)
        {
            _unionCounterEspionageButtonParent.SetActive(_type == DiplomacyRelationshipType.Union);
        }

        // The union offer mode takes priority over both the relation and the no-relation modes and
        // returns early from UpdateView.
        bool isUnionOffer = !string.IsNullOrEmpty(_unionOfferPlayerName);

        if (isUnionOffer)
        {
            if (_incomingOfferParent != null)
            {
                _incomingOfferParent.SetActive(_unionOfferIsIncoming);
            }

            if (_outcomingOfferParent != null)
            {
                _outcomingOfferParent.SetActive(!_unionOfferIsIncoming);
            }

            if(_notExistingRelationshipParent != null)
            {
                _notExistingRelationshipParent.SetActive(false);
            }

            if (_existingRelationshipParent != null)
            {
                _existingRelationshipParent.SetActive(false);
            }

            if (_playerInfo != null)
            {
                _playerInfo.gameObject.SetActive(true);
                _playerInfo.SetUser(_unionOfferPlayerName);
            }

            // Offers never expire in this view, so the sentinel hides the expiration row; the
            // early return skips UpdateExpirationTime, which would otherwise recompute it from
            // _relation.
            _expireAt = long.MaxValue;
            UpdateExpiration();
            return;
        }
        else
        {
            if (_incomingOfferParent != null)
            {
                _incomingOfferParent.SetActive(false);
            }

            if (_outcomingOfferParent != null)
            {
                _outcomingOfferParent.SetActive(false);
            }

            if (_notExistingRelationshipParent != null)
            {
                _notExistingRelationshipParent.SetActive(_relation == null);
            }

            if (_existingRelationshipParent != null)
            {
                _existingRelationshipParent.SetActive(_relation != null);
            }

            if (_relation != null)
            {
                if (_playerInfo != null)
                {
                    _playerInfo.gameObject.SetActive(true);
                    _playerInfo.SetUser(_relation.userName);
                }

                // Total spies are listed per war base and joined with "+", for example bases
                // holding 3, 0 and 2 spies show "3+0+2".
                WarInfo warInfo = _relation as WarInfo;
                if (warInfo == null)
                {
                    if (_totalSpiesParent != null)
                    {
                        _totalSpiesParent.SetActive(false);
                    }
                }
                else
                {
                    if (_totalSpiesParent != null)
                    {
                        _totalSpiesParent.SetActive(true);

                        // The array is sized by basesCount while warBases is indexed, so the loop
                        // relies on warBases holding at least basesCount entries.
                        string[] totalSpies = new string[warInfo.basesCount];
                        for (int i = 0; i < warInfo.basesCount; i++)
                        {
                            totalSpies[i] = warInfo.warBases[i].spies.ToString();
                        }

                        _totalSpies.text = string.Join("+", totalSpies);
                    }
                }

                // Asteroid details are drawn before the statistics because UpdateAsteroidView can
                // replace _selectedAsteroidId, and UpdateRelationInfoView and UpdateSabotageView
                // read that id.
                UpdateAsteroidView();

                UpdateRelationInfoView();
            }
            else
            {
                if (_playerInfo != null)
                {
                    _playerInfo.gameObject.SetActive(false);
                }

                if (_blockedByScienceParent != null)
                {
                    _blockedByScienceParent.SetActive(_blockedByScience);
                }

                if (_blockedByPremParent != null)
                {
                    _blockedByPremParent.SetActive(_blockedByPremService);
                }

                if (_notBlockedAddParent != null)
                {
                    // The "add" hint appears only for types the player can start from here,
                    // PirateRaid and Union, and only when neither block applies; the info hint
                    // covers the other unblocked types, so at most one of the two is active.
                    _notBlockedAddParent.SetActive(!_blockedByScience && !_blockedByPremService && (_type == DiplomacyRelationshipType.PirateRaid || _type == DiplomacyRelationshipType.Union));
                }

                if (_notBlockedInfoParent != null)
                {
                    _notBlockedInfoParent.SetActive(!_blockedByScience && !_blockedByPremService && !(_type == DiplomacyRelationshipType.PirateRaid || _type == DiplomacyRelationshipType.Union));
                }

                if (_inProgressParent != null)
                {
                    _inProgressParent.SetActive(_inProgress);
                }
            }
        }

        // The expiration deadline is recomputed from the current relation and the label is drawn
        // right away, without waiting for the next Update.
        UpdateExpirationTime();
        UpdateExpiration();
    }

    /// <summary>
    /// Called only when _relation is set; it fills the first-base header, the selected base's
    /// details, the asteroid combobox and, for unions, the ally base figures.
    /// </summary>
    private void UpdateAsteroidView()
    {
        // A relation with no bases leaves nothing to show, so the popup is closed; the return only
        // leaves this method, and UpdateView still goes on to draw the statistics afterwards.
        if (_relation.bases.Count == 0)
        {
            PopUpController.Instance.closePopup();
            return;
        }

        if (_firstAsterName != null)
        {
            // The header always shows bases[0], whichever asteroid is selected in the combobox.
            _firstAsterName.text = _relation.bases[0].name;
        }

        if (_firstAsterIco != null)
        {
            _firstAsterIco.spriteName = AtlasManager.GetBaseIconPicName(_relation.bases[0].Type);
        }

        DiplomacyBaseInfo selectedBaseRelationInfo = _relation.baseById(_selectedAsteroidId);
        // The stored id may refer to a base that disappeared after a refresh, so the selection is
        // reset to the maximum-access base before the details are drawn.
        if (selectedBaseRelationInfo == null)
        {
            _selectedAsteroidId = _relation.GetAsteroidIdWithMaxAccessLevel();
            selectedBaseRelationInfo = _relation.baseById(_selectedAsteroidId);
        }

        // Access level and per-asteroid spy counters exist only on war bases; for other base types
        // these labels keep their previous text.
        WarBaseInfo warBaseInfo = selectedBaseRelationInfo as WarBaseInfo;
        if (warBaseInfo != null)
        {
            if (_accessLevel != null)
            {
                _accessLevel.text = warBaseInfo.accessLevel.ToString();
            }

            if (_counterEspionagesOnAster != null)
            {
                _counterEspionagesOnAster.text = warBaseInfo.attemptsCath.ToString();
            }

            if (_killedMySpiesOnAster != null)
            {
                _killedMySpiesOnAster.text = warBaseInfo.spiesLost.ToString();
            }

            if (_killedEnemySpiesOnAster != null)
            {
                _killedEnemySpiesOnAster.text = warBaseInfo.enemySpiesKilled.ToString();
            }

            if (_spiesCountOnAster != null)
            {
                _spiesCountOnAster.text = warBaseInfo.spies.ToString();
            }
        }

        if (_asteroidSelectionCombobox != null)
        {
            List<string> icons = new List<string>();
            List<string> names = new List<string>();
            // The ids are stored as boxed values so that OnBaseSelectionChanged can unbox the
            // selected item as long, and IndexOf gives -1 when no entry equals the current
            // selection.
            ArrayList data = new ArrayList();
            foreach (var baseInfo in _relation.diplomacyBases)
            {
                icons.Add(AtlasManager.GetBaseIconPicName(baseInfo.Type));
                names.Add(baseInfo.BaseName);
                data.Add(baseInfo.id);
            }

            int selectedIndex = data.IndexOf(_selectedAsteroidId);
            _asteroidSelectionCombobox.SetItems(icons, names, selectedIndex, data);
        }

        if (_starbaseLvl != null)
        {
            // At access level 0 or below the star base values are unknown, so "?" is shown instead
            // of reading starBase.
            _starbaseLvl.text = selectedBaseRelationInfo.AccessLevel > 0
                ? selectedBaseRelationInfo.starBase.Level.ToString()
                : "?";
        }

        if (_cannonsCount != null)
        {
            _cannonsCount.text = selectedBaseRelationInfo.AccessLevel > 0
                ? selectedBaseRelationInfo.starBase.RepairedCannonsCount.ToString()
                : "?";
        }

        // Ally base figures are only loaded for unions and only when the layout has the union
        // labels, which avoids an inspection request for layouts that cannot display them.
        UnionInfo unionInfo = _relation as UnionInfo;
        if (unionInfo != null && _unionAsterLaunchedConveyors != null)
        {
            UpdateUnionBaseInfo();
        }
    }

    public void OnBaseSelectionChanged()
    {
        // The cast requires the combobox data to hold boxed long values, as UpdateAsteroidView
        // stores them.
        long newSelectedId = (long)_asteroidSelectionCombobox.SelectedItem;

        // Choosing the already shown asteroid does nothing, so the full redraw happens only on a
        // real change.
        if (newSelectedId == _selectedAsteroidId)
        {
            return;
        }

        _selectedAsteroidId = newSelectedId;
        UpdateView();
    }

    /// <summary>
    /// Fills the war or aggression statistics, evacuation availability and union statistics for the
    /// current relation, then refreshes the union breaking state.
    /// </summary>
    private void UpdateRelationInfoView()
    {
        DiplomacyStatistics stats = null;

        WarInfo warInfo = _relation as WarInfo;
        if (warInfo != null)
        {
            // Sabotage is only drawn for war relations, since only war bases carry a sabotage
            // type.
            stats = warInfo.statistics;

            UpdateSabotageView();
        }

        AgressionInfo agresInfo = _relation as AgressionInfo;
        if (agresInfo != null)
        {
            // If a relation were both a WarInfo and an AgressionInfo, this later assignment
            // decides which statistics are shown.
            stats = agresInfo.statistics;
        }

        // Only _myAttackCount is checked; the other statistic labels are assumed to be assigned in
        // any layout that has it.
        if (stats != null && _myAttackCount != null)
        {
            _myAttackCount.text = stats.myAttackCount.ToString();
            _enemyAttackCount.text = stats.enemyAttackCount.ToString();
            _wins.text = stats.wins.ToString();
            _defeats.text = stats.defeats.ToString();
            _loot.text = stats.loot.ToString();
            _lostLoot.text = stats.lostedLoot.ToString();
            _enemySpies.text = stats.enemySpies.ToString();
            _enemySpiesLost.text = stats.enemySpiesLost.ToString();
            _mySpiesLost.text = stats.mySpiesLost.ToString();

            // Sums spies over all war bases, for example bases with 2 and 5 spies give 7, which is
            // the combined number of the per-base list shown in _totalSpies.
            int mySpies = 0;
            if (warInfo != null)
            {
                foreach (var baseInfo in warInfo.warBases)
                {
                    mySpies += baseInfo.spies;
                }
            }

            _mySpiesOnEnemyBase.text = mySpies.ToString();
        }

        if (_evacuationButton != null && !(_relation is UnionInfo))
        {
            // Evacuation is offered only when the player has at least one spy on the selected
            // asteroid; union relations leave the button state unchanged.
            _evacuationButton.isEnabled = DiplomacyService.instance.mySpiesOnEnemyBase(_selectedAsteroidId, _relation.userName) > 0;
        }

        UnionInfo unionInfo = _relation as UnionInfo;
        if (unionInfo != null && _enemySpiesOnAlly != null)
        {
            _enemySpiesOnAlly.text = unionInfo.unionStatInfo.spies.ToString();
            _allyAttacks.text = unionInfo.unionStatInfo.jointAttacks.ToString();
            _supportsForMe.text = unionInfo.unionStatInfo.incomingAssists.ToString();
            _supportsForAlly.text = unionInfo.unionStatInfo.outcomingAssists.ToString();
            _counterEspionagesForMe.text = unionInfo.unionStatInfo.incomingCounterespionage.ToString();
            _counterEspionagesForAlly.text = unionInfo.unionStatInfo.outcomingCounterespionage.ToString();
        }

        UpdateUnionBreaking();
    }

    /// <summary>
    /// A union with expireAt 0 is stable; a positive expireAt marks a breaking union, shown as a
    /// countdown that closes the popup once it passes.
    /// </summary>
    private void UpdateUnionBreaking()
    {
        UnionInfo unionInfo = _relation as UnionInfo;
        if (unionInfo != null)
        {
            if (_unionNotBreakingParent != null)
            {
                _unionNotBreakingParent.SetActive(unionInfo.expireAt == 0);
            }

            if (_unionBreakingParent != null)
            {
                _unionBreakingParent.SetActive(unionInfo.expireAt > 0);
            }

            if (unionInfo.expireAt > 0)
            {
                // With expireAt 1000 and server tick 900 the label shows 100 ticks remaining; when
                // the value becomes negative, the popup is closed on that frame.
                long remainingTime = unionInfo.expireAt - AppGlobalVariables.ServerTick;

                if (_unionBreakingRemainingTime != null)
                {
                    _unionBreakingRemainingTime.text = remainingTime.ToDayHourMinutesSecondsString();
                }

                if (remainingTime < 0)
                {
                    PopUpController.Instance.closePopup();
                }
            }
        }
    }

    /// <summary>
    /// Click routing: the default enum value opens the player's own profile, an existing relation
    /// opens its full popup, and otherwise the type and block flags choose an explanation, a
    /// purchase offer or an action.
    /// </summary>
    public void OnClick()
    {
        if (_type == default(DiplomacyRelationshipType))
        {
            OpenProfileButton.TryOpenProfile(PlayerModel.CurrPlayerName);
            return;
        }

        // A concrete relation is checked before the switch, so the blocked and in-progress flags
        // only matter for panels without a relation.
        if (_relation != null) // first check relation to act actions
        {
            ShowRelation(_relation);
            return;
        }

        switch (_type)
        {
            case DiplomacyRelationshipType.Own:
                OpenProfileButton.TryOpenProfile(PlayerModel.CurrPlayerName);
                break;

            case DiplomacyRelationshipType.Agression:
                PopUpController.Instance.showAlertWithMessageKey("AGRESSION_DESCRIPTION");
                break;

            case DiplomacyRelationshipType.Espionage:
                // The checks run in priority order: missing science, then a missing premium
                // service, then a mission in progress, and only then the free-slot message.
                if (_blockedByScience)
                {
                    PopUpController.Instance.showAlertWithMessageKey("ESPIONAGE_LEARN_SCIENCE_DESCRIPTION");
                }
                else if (_blockedByPremService)
                {
                    PremiumServicesView.ShowBuyServiceProposition(
                        AstroLordsLocalization.getValue("ESPIONAGE_BUY_SERVICE_DESCRIPTION"), 
                        PremiumServicesConfig.IncreaseEspionageSlotsLimit);
                }
                else if (_inProgress)
                {
                    PopUpController.Instance.showAlertWithMessageKey("ESPIONAGE_PROGRESS_DESCRIPTION");
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("ESPIONAGE_FREE_SLOT_DESCRIPTION");
                }
                break;

            case DiplomacyRelationshipType.PirateRaid:
                if (_blockedByScience)
                {
                    PopUpController.Instance.showAlertWithMessageKey("PIRATE_RAID_LEARN_SCIENCE_DESCRIPTION");
                }
                else if (_blockedByPremService)
                {
                    PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PIRATE_RAID_BUY_PREM_ACCOUNT_DESCRIPTION"));
                }
                else if (_inProgress)
                {
                    PopUpController.Instance.showAlertWithMessageKey("PIRATE_RAID_PROGRESS_DESCRIPTION");
                }
                else
                {
                    // A free, unblocked raid slot starts a pirate raid from the base that is
                    // currently shown.
                    SendMissionWithCyborgsPopup.ShowSendPirateRaid(BaseView2.ShownBaseId);
                }
                break;

            case DiplomacyRelationshipType.None:
                // check union offer
                if (!string.IsNullOrEmpty(_unionOfferPlayerName))
                {
                    if (_unionOfferIsIncoming)
                    {
                        // An incoming offer opens a confirmation whose boolean answer becomes
                        // accept or decline; an outgoing offer can only be withdrawn.
                        ConfirmationPopup.Show(this.OnAcceptDeclineUnionOffer, null, AstroLordsLocalization.getValue("ACCEPT_UNION_CONFIRMATION"), true);
                    }
                    else
                    {
                        ConfirmationPopup.Show(this.OnWithdrawUnionOffer, AstroLordsLocalization.getValue("WITHDRAW_UNION_CONFIRMATION"));
                    }
                }
                break;

            case DiplomacyRelationshipType.Union:
                if (_blockedByScience)
                {
                    PopUpController.Instance.showAlertWithMessageKey("UNION_LEARN_SCIENCE_DESCRIPTION");
                }
                else if (_blockedByPremService)
                {
                    PremiumServicesView.ShowBuyServiceProposition(AstroLordsLocalization.getValue("UNION_BUY_SERVICE_DESCRIPTION"), PremiumServicesConfig.IncreasingUnionLimit);
                }
                else
                {
                    // The search view returns the chosen player name to
                    // OnPlayerNameSelectedForUnionProposing, which sends the offer.
                    SearchView.ShowSearch(AstroLordsLocalization.getValue("UNION_OFFER_BTN"), this.OnPlayerNameSelectedForUnionProposing);
                }
                break;
        }
    }

    private void OnPlayerNameSelectedForUnionProposing(string playerName)
    {
        // An empty name from the search means there is nobody to propose to, so no request and no
        // waiting overlay are started.
        if (string.IsNullOrEmpty(playerName))
        {
            return;
        }
        
        _unionOfferResponseWaiting.ShowWaiting();
        // The overlay is hidden whatever the result; any change to the shown data arrives through
        // the diplomacy change event.
        DiplomacyService.instance.UnionCreateOffer(playerName, success => _unionOfferResponseWaiting.Hide());
    }

    /// <summary>
    /// The confirmation's answer is forwarded as the response, so a negative answer sends a decline
    /// instead of being ignored, unlike the withdraw handler below.
    /// </summary>
    private void OnAcceptDeclineUnionOffer(bool acceptOrDecline)
    {
        _unionOfferResponseWaiting.ShowWaiting();
        DiplomacyService.instance.UnionRespondToOffer(_unionOfferPlayerName, acceptOrDecline, _unionOfferResponseWaiting.Hide);
    }

    private void OnWithdrawUnionOffer(bool confirmed)
    {
        if(!confirmed)
        {
            return;
        }

        _unionOfferResponseWaiting.ShowWaiting();
        DiplomacyService.instance.UnionCancelOffer(_unionOfferPlayerName, _unionOfferResponseWaiting.Hide);
    }  
    
    public static void ShowRelation(DiplomacyRelationInfo relation)
    {
        // Opens the shared relation popup prefab and hands it the relation; the popup's component
        // does all further drawing.
        var view = PopUpController.Instance.showPopUp("Diplomacy/DiplomacyRelationPopup").GetComponent<DiplomacyRelationView>();
        view.Show(relation);
    }

	public void OnClosePressed()
	{
        PopUpController.Instance.closePopup();
	}

    /// <summary>
    /// Attack and support target the asteroid selected in the combobox and leave the last argument
    /// empty.
    /// </summary>
    public void OnAttackPressed()
    {
        SendMissionWithCaptainsPopup.Show(
            MissionType.ROBBERY, 
            BaseView2.ShownBaseId, 
            _relation.baseById(_selectedAsteroidId), 
            string.Empty);
    }

    public void OnSendSpiesPressed()
    {
        // Spies are always sent to the maximum-access base, not to the asteroid selected in the
        // combobox.
        SendMissionWithCyborgsPopup.ShowSendEspionage(BaseView2.ShownBaseId, _relation.baseById(_relation.GetAsteroidIdWithMaxAccessLevel()));
    }

    public void InspectBasePressed()
    {
        _inspectWaiting.ShowWaiting();
        // Inspection uses the selected asteroid, and the overlay is hidden by the callback when
        // the watch request finishes.
        EspionagePopUpBehaviour.WatchPlayerBase(_relation.userName, _selectedAsteroidId, _inspectWaiting.Hide);
    }

    public void OnCounterEspionagePressed()
    {
        // An ally gets counter-espionage on its maximum-access base; any other relation opens the
        // per-user counter-espionage view.
        if (_relation is UnionInfo)
        {
            SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(BaseView2.ShownBaseId, _relation.baseById(_relation.GetAsteroidIdWithMaxAccessLevel()));
            return;
        }

        DiplomacyController.showCounterEspionageByUserName(_relation.userName);
    }

    public void OnSupportPressed()
    {
        SendMissionWithCaptainsPopup.Show(
            MissionType.SUPPORT, 
            BaseView2.ShownBaseId, 
            _relation.baseById(_selectedAsteroidId), 
            string.Empty);
    }

    public void OnBreakUnionPressed()
    {
        UnionInfo unionInfo = _relation as UnionInfo;
        if (unionInfo == null)
        {
            return;
        }

        // if already breaking -> exit
        if (unionInfo.expireAt > 0)
        {
            return;
        }

        ConfirmationPopup.Show(confirmed =>
        {
            if (!confirmed)
            {
                return;
            }

            _breakUnionWaiting.ShowWaiting();
            // The request uses _relation.userName as it is when the player confirms, which may
            // differ from the relation seen when the dialog opened if the view was refreshed in
            // between.
            DiplomacyService.instance.UnionBreak(_relation.userName, success => _breakUnionWaiting.Hide());
        }, AstroLordsLocalization.getValue("UNION_DISOLVE_POPUP_TEXT"));
    }

    public void OnEvacuationPressed()
    {
        ConfirmationPopup.Show(confirmed =>
        {
            if (!confirmed)
            {
                return;
            }

            // The spy count is read again after confirmation because it can change while the
            // dialog is open; a count of zero gives an alert instead of a mission.
            int spies = DiplomacyService.instance.mySpiesOnEnemyBase(_selectedAsteroidId, _relation.userName);

            if (spies > 0)
            {
                _evacuationWaiting.ShowWaiting();
                PlayerModel.CurrPlayer.Missions.MissionCreateSpiesEvacuation(_relation.userName, _relation.playerType,
                    _selectedAsteroidId, false,
                    success => _evacuationWaiting.Hide());
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("CANT_EVACUATE_NO_SPIES_ON_BASE");
            }
        }, AstroLordsLocalization.getValue("DIPLOMACY_EVACUATION_CONFIRMATION"));
    }

	/// <summary>
	/// Shows the sabotage on the selected asteroid, hiding the row when the base is not a war base
	/// or its sabotage type is NONE.
	/// </summary>
	private void UpdateSabotageView()
	{
        if (_currSabotageParent == null)
        {
            return;
        }

		var currentBaseRelationInfo = _relation.baseById(_selectedAsteroidId);
		var warBaseInfo = currentBaseRelationInfo as WarBaseInfo;
		bool haveSabotage = warBaseInfo != null && warBaseInfo.sabotageType != SabotageType.NONE;

        _currSabotageParent.SetActive(haveSabotage);
		if (!haveSabotage) {
			return;
		}

		// The percentage comes from the war base itself and is formatted by the shared static
		// description helper.
		_currSabotageDescription.text = GetLocalizedSabotageDescription(warBaseInfo.sabotageType, warBaseInfo.CalcSabotagePercentage());
    }

	public void OnSabotagePressed()
	{
		// Alien players cannot be sabotaged, so they get an explanation instead of the sabotage
		// popup.
		if (_relation.playerType.Equals(PlayerType.ALIEN)) {
            PopUpController.Instance.showAlertWithMessageKey("SABOTAGE_ON_ALIEN_NOT_POSSIBLE");
			return;
		}
		var currentBaseRelationInfo = _relation.baseById(_selectedAsteroidId);
		var warBaseInfo = currentBaseRelationInfo as WarBaseInfo;
		if (warBaseInfo == null) {
			return;
		}
		int accessLevel = (int)warBaseInfo.AccessLevel;
		// Sabotage needs at least access level 1 on the selected war base; lower levels return
		// silently.
		if (accessLevel < 1) {
			return;
		}
		SabotagePopUpObserver.Show(warBaseInfo);
    }

	/// <summary>
	/// Static so it can be called without a view instance; for example HABITAT with 20 gives the
	/// localized habitat name followed by ": -20%", and any type not listed returns an empty
	/// string.
	/// </summary>
	public static string GetLocalizedSabotageDescription(SabotageType sabotageType, int percent)
	{
        string strDescription = string.Empty;

		switch (sabotageType) {
			case SabotageType.HABITAT:
				strDescription = AstroLordsLocalization.getValue("HABITAT") + ": -" + percent.ToString() + "%";
				break;
			case SabotageType.MINERALS_PRODUCTION:
				strDescription = AstroLordsLocalization.getValue("MINERALS_PRODACTION") + ": -" + percent.ToString() + "%";
				break;
			case SabotageType.SHELL_PRODUCTION:
				strDescription = AstroLordsLocalization.getValue("WEAPON_PRODACTION") + ": -" + percent.ToString() + "%";
				break;
			case SabotageType.STARBASE_REPAIR:
				strDescription = AstroLordsLocalization.getValue("RADA_CANNON_REPAIR") + ": -" + percent.ToString() + "%";
				break;
		}
		
		return strDescription;
	}

    /// <summary>
    /// Loads union base data on demand: the first call sends an inspection request and returns, and
    /// OnUnionBasesLoaded stores the result and calls this method again to draw it.
    /// </summary>
    private void UpdateUnionBaseInfo()
    {
        if (_unionBases == null)
        {
            _unionBasesWaiting.ShowWaiting();
            AppService.ProfileService.ProfileOtherUserInspect(_relation.userName)
                      .AddResponderWithCommand<ProfileOtherUserInspectCommand>(this.OnUnionBasesLoaded);
            return;
        }

        ProfileUnionBaseInfo baseInfo = null;
        // A linear search by id; when the selected asteroid is not among the ally bases, the
        // labels keep their previous text.
        foreach (var ub in _unionBases)
        {
            if (ub.id == _selectedAsteroidId)
            {
                baseInfo = ub;
                break;
            }
        }
        
        if (baseInfo == null)
        {
            return;
        }

        _unionAsterLaunchedConveyors.text = baseInfo.GetProductionCurrentAndLimit;
        _unionAsterBuildingUpgrades.text = baseInfo.processedBuildingsNumber.ToString();
        _unionAsterCapsCount.text = baseInfo.lordsNumber.ToString();
        _unionIncomingAttacksCount.text = baseInfo.inputAttacksNumber.ToString();
    }

    private void OnUnionBasesLoaded(ProfileOtherUserInspectCommand command)
    {
        _unionBasesWaiting.Hide();
        // Once this is non-null, later redraws, such as a change of asteroid, read the cached list
        // instead of sending another request.
        _unionBases = command.unionBases;

        this.UpdateUnionBaseInfo();
    }

    /// <summary>
    /// Picks the earliest deadline: the aggression expiry if there is one, then any earlier
    /// non-zero war base expiry. For example, bases with 500, 0 and 300 give 300, and if every base
    /// has 0 and there is no aggression, the sentinel is kept.
    /// </summary>
    private void UpdateExpirationTime()
    {
        _expireAt = long.MaxValue;

        AgressionInfo agrInfo = _relation as AgressionInfo;
        if (agrInfo != null)
        {
            _expireAt = agrInfo.expireAt;
        }

        WarInfo warInfo = _relation as WarInfo;
        if (warInfo != null)
        {
            foreach (var baseInfo in warInfo.warBases)
            {
                // Zero marks a base with no expiry, so it is skipped; otherwise it would win the
                // minimum and show a deadline already passed.
                if (baseInfo.expireAt < _expireAt && baseInfo.expireAt != 0)
                {
                    _expireAt = baseInfo.expireAt;
                }
            }
        }
    }

    private void UpdateExpiration()
    {
        if (_expirationParent == null)
        {
            return;
        }

        bool haveExpiration = _expireAt != long.MaxValue;
        _expirationParent.SetActive(haveExpiration);

        if (haveExpiration)
        {
            // Remaining time is the deadline minus the current server tick, so the label counts
            // down each frame and can go negative once the deadline passes.
            _expirationLabel.text = (_expireAt - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString();
        }
    }

    public void OnExpirationInfoPressed()
    {
        // Aggression expiries get their own explanation; any other relation shows the text about
        // spy expiry, which matches the per-base deadlines used for war relations.
        if (_relation is AgressionInfo)
        {
            PopUpController.Instance.showAlertWithMessageKey("AGRESSION_EXPIRATION_DESCRIPTION");
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey("NO_SPIES_EXPIRATION_DESCRIPTION");
        }
    }
}
