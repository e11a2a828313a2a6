/*
 * Renders the player's diplomacy map: a marker for the player, then slots for unions, pirate
 * raids, espionage and aggressions, each placed at an Inspector-assigned position scaled for the
 * chosen zoom size. UpdateView rebuilds the whole map from DiplomacyService, science levels,
 * premium service limits and running missions. It reruns on zoom buttons, filter changes,
 * diplomacy events and changes in raid or espionage mission counts. Category filters zero whole
 * groups of slots, while fraction filters hide single relations using player info fetched by
 * InitFilterWaiting, which reruns UpdateView once missing info arrives. Subscriptions are held
 * only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using static Assets.Scripts.Base.Logic.BaseModel;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Premium;
using AstroLords.Fractions;

public class DiplomacyRelationsView : MonoBehaviour
{
    /// <summary>
    /// Item prefabs, one per zoom size, indexed by _scale; their count sets the zoom range.
    /// _shownItems keeps a parallel pool of created views for each size in the same order.
    /// </summary>
    [SerializeField] private List<DiplomacyRelationView> _itemPrefabsBySizes;
    [SerializeField] private GameObject _itemsParent;
    private List<List<DiplomacyRelationView>> _shownItems;

    [SerializeField] private Transform _itemsOwnPos;
    [SerializeField] private List<Transform> _unionPositions;
    [SerializeField] private List<Transform> _pirateRaidPositions;
    [SerializeField] private List<Transform> _espionagePositions;
    [SerializeField] private List<Transform> _agressionPositions;

    [SerializeField] private PopupListWithIcons _filterCombobox;
    [SerializeField] private WaitingArrowWithBlackout _filterWaiting;
    /// <summary>
    /// Order must match the combobox items built in Awake, because OnFilterChanged casts the
    /// selected index straight to this enum.
    /// </summary>
    enum FilterValues { All = 0, Unions = 1, PirateRaids = 2, Espionages = 3, Agressions = 4, EnemyFractions = 5, AllyFractions = 6, OwnFraction = 7 };
    FilterValues _filter;
    private MissionsModel _observerMissions;

    [SerializeField] private UIButton _minusButton;    
	[SerializeField] private UIButton _plusButton;
    /// <summary>
    /// Position multiplier per zoom size, indexed by _scale like the prefab list, so it needs at
    /// least as many entries as there are prefabs.
    /// </summary>
    [SerializeField] private List<float> _scaleValues;
    private int _scale;

    /// <summary>
    /// Mission counts cached by the last UpdateView; OnMissionsChange compares fresh counts against
    /// these to decide whether to redraw.
    /// </summary>
    private int _currRaidsCount, _currEspionagesCount;
    /// <summary>
    /// Number of player-info callbacks still pending in the current round, plus a round counter
    /// that InitFilterWaiting bumps on every call.
    /// </summary>
    private int _relationsToDownloadFraction;
    private int _filterWaitingGeneration;

    private string GetFilterTitle(FilterValues val)
    {
        // The localization key is built from the enum member name, e.g. PirateRaids gives
        // DIPLOMACY_FILTER_PirateRaids_TITLE.
        return AstroLordsLocalization.getFormat("DIPLOMACY_FILTER_{0}_TITLE", val.ToString());
    }

	void Awake()
	{
        // Accumulate items and remove it from hierarchy
        _shownItems = new List<List<DiplomacyRelationView>>();
        // Prefabs stay in the scene only as inactive templates; one empty view pool is created per
        // size, matching prefab order.
        foreach (var item in _itemPrefabsBySizes)
        {
            _shownItems.Add(new List<DiplomacyRelationView>());
            item.gameObject.SetActive(false);
        }

        // Filter init
        List<string> items = new List<string>();
        List<Color> colors = new List<Color>();
        items.Add(GetFilterTitle(FilterValues.All));                    colors.Add(Color.white);
        items.Add(GetFilterTitle(FilterValues.Unions));                 colors.Add(Color.yellow);
        items.Add(GetFilterTitle(FilterValues.PirateRaids));            colors.Add(new Color(0x58 / 255.0f, 0x24 / 255.0f, 0xA4 / 255.0f));
        items.Add(GetFilterTitle(FilterValues.Espionages));             colors.Add(Color.gray); 
        items.Add(GetFilterTitle(FilterValues.Agressions));             colors.Add(Color.red);        
        items.Add(GetFilterTitle(FilterValues.EnemyFractions));         colors.Add(Color.red);
        items.Add(GetFilterTitle(FilterValues.AllyFractions));          colors.Add(Color.yellow);
        items.Add(GetFilterTitle(FilterValues.OwnFraction));            colors.Add(Color.white);

        _filterCombobox.SetItems(null, items, 0);
        _filterCombobox.SetItemColors(colors);

        _filter = FilterValues.All;

        _scale = 0;

        _filterWaiting.Hide();
	}

    void OnEnable()
    {
        // Draws once before subscribing. The missions model is cached so that OnDisable
        // unsubscribes from the same instance even if the current player's missions object has
        // changed in the meantime.
        UpdateView();

        DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;

        _observerMissions = PlayerModel.CurrPlayer.Missions;
        _observerMissions.OnMissionsChange += OnMissionsChange;
    }

    void OnDisable()
    {
        DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;

        _observerMissions.OnMissionsChange -= OnMissionsChange;
    }

    void OnMinusClicked()
    {
        SetScale(_scale - 1);
    }

    void OnPlusClicked()
    {
        SetScale(_scale + 1);
    }

    void SetScale(int newScale)
    {
        // Example: with three sizes, _scale at 2 and plus clicked, 3 clamps to 2, which equals the
        // current value, so nothing is redrawn.
        newScale = Mathf.Clamp(newScale, 0, _itemPrefabsBySizes.Count - 1);
        if (newScale == _scale)
            return;

        _scale = newScale;
        UpdateView();
    }

    void OnDiplomacyChange()
    {
        UpdateView();
    }

    void OnFilterChanged()
    {
        FilterValues filter = (FilterValues)_filterCombobox.SelectedInd;

        if (_filter == filter)
            return;

        _filter = filter;
        UpdateView();
    }

    void UpdateView()
    {
        // Started first so player-info downloads begin before this pass decides which relations to
        // hide; relations whose info is not loaded yet are drawn for now.
        InitFilterWaiting();

        // Size buttons
        _minusButton.isEnabled = _scale > 0;
        _plusButton.isEnabled = _scale < _itemPrefabsBySizes.Count - 1;

        DiplomacyRelationView itemPrefab = _itemPrefabsBySizes[_scale];
        List<DiplomacyRelationView> shownItems = _shownItems[_scale];
        float scaleContentMult = _scaleValues[_scale];

        // Clear items wat shown in another size
        for (int i = 0; i < _shownItems.Count; ++i)
        {
            if (i == _scale)
                continue;

            AppUtils.AdjustViewsCount(_shownItems[i], _itemsParent, _itemPrefabsBySizes[i], 0, true);
        }

        // Calc add buf limit counts
        ScienceInfo unionSci = ScienceService.GetScience("unions");
        bool canBuyUnionsLimit = CalcCanBuyUnionsLimit();
        int needToBurnUnions = DiplomacyService.instance.unions.Count;
        int needToBurnOffers = DiplomacyService.instance.unionOffers.Count;
        // Free union slots are capacity minus existing unions and pending offers, floored at 0;
        // e.g. capacity 5, 2 unions and 1 offer give 2 free slots. canToBurnUnions adds one slot
        // per science level still unresearched, and one purchasable slot appears only when no free
        // slot is left and the premium limit allows buying.
        int needToAddUnions     = Mathf.Max(0, DiplomacyService.CalcUnionsCapacity() - needToBurnUnions - needToBurnOffers);
        int canToBurnUnions     = unionSci.maxLevel - unionSci.level;                     
        int needToAddBufUnions  = needToAddUnions == 0 && canBuyUnionsLimit ? 1 : 0;

        int needToBurnUnionsFin = needToBurnUnions;
        int needToBurnOffersFin = needToBurnOffers;
        int needToAddUnionsFin = needToAddUnions;
        int canToBurnUnionsFin = canToBurnUnions;
        int needToAddBufUnionsFin = needToAddBufUnions;

        // The Fin copies are the counts actually drawn; a filter for another category zeroes the
        // whole union group while the raw values stay unchanged.
        if(_filter == FilterValues.Agressions || _filter == FilterValues.Espionages || _filter == FilterValues.PirateRaids)
        {
            needToBurnUnionsFin = 0;
            needToBurnOffersFin = 0;
            needToAddUnionsFin = 0;
            canToBurnUnionsFin = 0;
            needToAddBufUnionsFin = 0;
        }

        // Example: 2 unions, 1 offer, 2 free, science level 7 of 10, no buy slot gives 2+1+2+3+0 =
        // 8 union slots, so _unionPositions must hold at least 8 transforms.
        int unionBurnedBufTotalCount = needToBurnUnionsFin + needToBurnOffersFin + needToAddUnionsFin + canToBurnUnionsFin + needToAddBufUnionsFin;
        
        _currRaidsCount = GetCurrentMissionsCount(MissionType.PIRATE_RAID);
        // A raid buy slot is offered only when no premium account or subscription service is
        // returned.
        bool canBuyRaidsLimit = PremiumServices.GetPremiumAccountOrSubscriptionService() == null;
        ScienceInfo raidsSci = ScienceService.GetScience("pirateraid");
        int needToBurnRaids = DiplomacyService.instance.conflicts.Count;
        int needToAddCurrRaids = _currRaidsCount;
        // Unfinished raid missions occupy capacity alongside active conflicts; e.g. capacity 4, 1
        // conflict and 2 running raids leave 1 free slot.
        int needToAddRaids = Mathf.Max(0, DiplomacyService.CalcPirateRaidsCapacity() - needToBurnRaids - needToAddCurrRaids);
        int canToBurnRaids = raidsSci.maxLevel - raidsSci.level;
        int needToAddBufRaids = needToAddRaids == 0 && canBuyRaidsLimit ? 1 : 0;

        int needToBurnRaidsFin = needToBurnRaids;
        int needToAddCurrRaidsFin = needToAddCurrRaids;
        int needToAddRaidsFin = needToAddRaids;
        int canToBurnRaidsFin = canToBurnRaids;
        int needToAddBufRaidsFin = needToAddBufRaids;

        if(_filter == FilterValues.Agressions || _filter == FilterValues.Espionages || _filter == FilterValues.Unions)
        {
            needToBurnRaidsFin = 0;
            needToAddCurrRaidsFin = 0;
            needToAddRaidsFin = 0;
            canToBurnRaidsFin = 0;
            needToAddBufRaidsFin = 0;
        }

        int raidBurnedBufTotalCount = needToBurnRaidsFin + needToAddCurrRaidsFin + needToAddRaidsFin + canToBurnRaidsFin + needToAddBufRaidsFin;

        _currEspionagesCount = GetCurrentMissionsCount(MissionType.ESPIONAGE);
        bool canBuyEspionagesLimit = CalcCanBuyEspionagesLimit();
        ScienceInfo espionageSci = ScienceService.GetScience("espionage");
        int needToBurnEspionages = DiplomacyService.instance.wars.Count;
        int needToAddCurrEspionages = _currEspionagesCount;
        // Espionage mirrors raids: existing wars plus unfinished espionage missions use up
        // capacity, and the buy slot depends on the espionage slot premium limit.
        int needToAddEspionages = Mathf.Max(0, DiplomacyService.CalcEspionagesCapacity() - needToBurnEspionages - needToAddCurrEspionages);
        int canToBurnEspionages = espionageSci.maxLevel - espionageSci.level;
        int needToAddBufEspionages = needToAddEspionages == 0 && canBuyEspionagesLimit ? 1 : 0;

        int needToBurnEspionagesFin = needToBurnEspionages;
        int needToAddCurrEspionagesFin = needToAddCurrEspionages;
        int needToAddEspionagesFin = needToAddEspionages;
        int canToBurnEspionagesFin = canToBurnEspionages;
        int needToAddBufEspionagesFin = needToAddBufEspionages;

        if(_filter == FilterValues.Agressions || _filter == FilterValues.PirateRaids || _filter == FilterValues.Unions)
        {
            needToBurnEspionagesFin = 0;
            needToAddCurrEspionagesFin = 0;
            needToAddEspionagesFin = 0;
            canToBurnEspionagesFin = 0;
            needToAddBufEspionagesFin = 0;
        }

        int espionageBurnedBufTotalCount = needToBurnEspionagesFin + needToAddCurrEspionagesFin + needToAddEspionagesFin + canToBurnEspionagesFin + needToAddBufEspionagesFin;


        int needToBurnAgressions    = DiplomacyService.instance.agressions.Count;
        // A single peace offer slot appears only when there are no aggressions at all.
        int needToAddPeaceOffers    = needToBurnAgressions == 0 ? 1 : 0;

        int needToBurnAgressionsFin = needToBurnAgressions;
        int needToAddPeaceOffersFin = needToAddPeaceOffers;

        if(_filter == FilterValues.Espionages || _filter == FilterValues.PirateRaids || _filter == FilterValues.Unions)
        {
            needToBurnAgressionsFin = 0;
            needToAddPeaceOffersFin = 0;
        }

        int agresionsBufTotalCount = needToBurnAgressionsFin + needToAddPeaceOffersFin;
        
        // Source count
        int sourceCount = 1 + unionBurnedBufTotalCount + raidBurnedBufTotalCount + espionageBurnedBufTotalCount + agresionsBufTotalCount;

        // Adjust cur views count
        AppUtils.AdjustViewsCount(shownItems, _itemsParent, itemPrefab, sourceCount, true);

        // curr walks the pool in the same order the group totals were summed into sourceCount, so
        // each loop below uses exactly its own share of views. The leading 1 in that sum is the
        // player's own marker, filled next.
        int curr = 0;

        // Fill first pos
        shownItems[curr].Show(DiplomacyService.instance.getRelation(PlayerModel.CurrPlayerName, PlayerType.USER));
        shownItems[curr].transform.localPosition = _itemsOwnPos.localPosition * scaleContentMult;
        curr++;

        // Fill unions
        int currUnion = 0;
        // A relation hidden by a fraction filter still uses up a pool view, which is deactivated.
        // currUnion does not advance, so the next union moves into the freed position.
        for (int i = 0; i < needToBurnUnionsFin; ++i)
        {
            if(ItemFilteredByFraction(DiplomacyService.instance.unions[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                curr++;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.unions[i]);
            shownItems[curr].transform.localPosition = _unionPositions[currUnion].localPosition * scaleContentMult;
            curr++;
            currUnion++;
        }

        // Fill union offers
        for (int i = 0; i < needToBurnOffersFin; ++i)
        {
            // Offers carry only a user name and direction flag and continue in the union positions
            // right after the accepted unions.
            shownItems[curr].ShowUnionOffer(DiplomacyService.instance.unionOffers[i].Username, DiplomacyService.instance.unionOffers[i].OfferToMe);
            shownItems[curr].transform.localPosition = _unionPositions[currUnion].localPosition * scaleContentMult;
            curr++;
            currUnion++;
        }

        // Fill buf
        for (int i = 0; i < needToAddUnionsFin; ++i)
        {
            // The three bool arguments separate slot kinds by the count that produced them: all
            // false for free capacity, the first for remaining science levels, the second for the
            // purchasable slot. The same pattern repeats for raids and espionage.
            shownItems[curr].Show(DiplomacyRelationshipType.Union, false, false, false);
            shownItems[curr].transform.localPosition = _unionPositions[currUnion].localPosition * scaleContentMult;
            curr++;
            currUnion++;
        }
        for (int i = 0; i < canToBurnUnionsFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Union, true, false, false);
            shownItems[curr].transform.localPosition = _unionPositions[currUnion].localPosition * scaleContentMult;
            curr++;
            currUnion++;
        }
        for (int i = 0; i < needToAddBufUnionsFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Union, false, true, false);
            shownItems[curr].transform.localPosition = _unionPositions[currUnion].localPosition * scaleContentMult;
            curr++;
            currUnion++;
        }

        
        // Fill Raids
        int currRaid = 0;
        // Raid positions restart at index 0 on their own, while curr keeps counting across all
        // groups.
        for (int i = 0; i < needToBurnRaidsFin; ++i)
        {
            if(ItemFilteredByFraction(DiplomacyService.instance.conflicts[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                curr++;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.conflicts[i]);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[currRaid].localPosition * scaleContentMult;
            curr++;
            currRaid++;
        }

        // Fill missons
        for (int i = 0; i < needToAddCurrRaidsFin; ++i)
        {
            // Only the fourth flag is set here, for slots taken by raid missions still running.
            shownItems[curr].Show(DiplomacyRelationshipType.PirateRaid, false, false, true);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[currRaid].localPosition * scaleContentMult;
            curr++;
            currRaid++;
        }
        for (int i = 0; i < needToAddRaidsFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.PirateRaid, false, false, false);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[currRaid].localPosition * scaleContentMult;
            curr++;
            currRaid++;
        }
        for (int i = 0; i < canToBurnRaidsFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.PirateRaid, true, false, false);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[currRaid].localPosition * scaleContentMult;
            curr++;
            currRaid++;
        }
        for (int i = 0; i < needToAddBufRaidsFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.PirateRaid, false, true, false);
            shownItems[curr].transform.localPosition = _pirateRaidPositions[currRaid].localPosition * scaleContentMult;
            curr++;
            currRaid++;
        }


        // Fill Espionages
        int currEspionage = 0;
        // Wars are drawn in the espionage positions and follow the same hide-and-shift rule as
        // unions and raids.
        for (int i = 0; i < needToBurnEspionagesFin; ++i)
        {
            if(ItemFilteredByFraction(DiplomacyService.instance.wars[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                curr++;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.wars[i]);
            shownItems[curr].transform.localPosition = _espionagePositions[currEspionage].localPosition * scaleContentMult;
            curr++;
            currEspionage++;
        }

        // Fill missons
        for (int i = 0; i < needToAddCurrEspionagesFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Espionage, false, false, true);
            shownItems[curr].transform.localPosition = _espionagePositions[currEspionage].localPosition * scaleContentMult;
            curr++;
            currEspionage++;
        }
        for (int i = 0; i < needToAddEspionagesFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Espionage, false, false, false);
            shownItems[curr].transform.localPosition = _espionagePositions[currEspionage].localPosition * scaleContentMult;
            curr++;
            currEspionage++;
        }
        for (int i = 0; i < canToBurnEspionagesFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Espionage, true, false, false);
            shownItems[curr].transform.localPosition = _espionagePositions[currEspionage].localPosition * scaleContentMult;
            curr++;
            currEspionage++;
        }
        for (int i = 0; i < needToAddBufEspionagesFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Espionage, false, true, false);
            shownItems[curr].transform.localPosition = _espionagePositions[currEspionage].localPosition * scaleContentMult;
            curr++;
            currEspionage++;
        }

        // Fill Agressions
        int currAgression = 0;
        // Aggression relations and the optional peace offer share _agressionPositions, with the
        // offer taking the next index.
        for (int i = 0; i < needToBurnAgressionsFin; ++i)
        {
            if(ItemFilteredByFraction(DiplomacyService.instance.agressions[i].userName))
            {
                shownItems[curr].gameObject.SetActive(false);
                curr++;
                continue;
            }

            shownItems[curr].Show(DiplomacyService.instance.agressions[i]);
            shownItems[curr].transform.localPosition = _agressionPositions[currAgression].localPosition * scaleContentMult;
            curr++;
            currAgression++;
        }
        for (int i = 0; i < needToAddPeaceOffersFin; ++i)
        {
            shownItems[curr].Show(DiplomacyRelationshipType.Agression, false, false, false);
            shownItems[curr].transform.localPosition = _agressionPositions[currAgression].localPosition * scaleContentMult;
            curr++;
            currAgression++;
        }
    }

    bool CalcCanBuyUnionsLimit()
    {
        return CanBuyIncreasingUnionsLimit();
    }

    /// <summary>
    /// Public and static so other code can test the union limit without a view instance. It returns
    /// false when the config has no entry for the service; otherwise true while purchased services
    /// stay below MaxQuantity, e.g. 1 bought of max 2 gives true.
    /// </summary>
    public static bool CanBuyIncreasingUnionsLimit()
    {
        PremiumServicesConfig.PremiumServiceConfig premSrvCfg;
        if (PremiumServicesConfig.Instance.Configs.TryGetValue(PremiumServicesConfig.IncreasingUnionLimit, out premSrvCfg))
        {
            int currServices = PremiumServices.GetServices(PremiumServicesConfig.IncreasingUnionLimit).Count;

            return currServices < premSrvCfg.MaxQuantity;
        }
        return false;
    }

    /// <summary>
    /// Same rule applied to espionage slots; a missing config entry also gives false.
    /// </summary>
    bool CalcCanBuyEspionagesLimit()
    {
        bool ret = false;
        PremiumServicesConfig.PremiumServiceConfig premSrvCfg;
        if (PremiumServicesConfig.Instance.Configs.TryGetValue(PremiumServicesConfig.IncreaseEspionageSlotsLimit, out premSrvCfg))
        {
            int currServices = PremiumServices.GetServices(PremiumServicesConfig.IncreaseEspionageSlotsLimit).Count;

            ret = currServices < premSrvCfg.MaxQuantity;
        }
        return ret;
    }

    /// <summary>
    /// Only unfinished missions of the given type are counted, matching how UpdateView subtracts
    /// them from capacity.
    /// </summary>
    int GetCurrentMissionsCount(MissionType type)
    {
        int result = 0;
        foreach (var mission in PlayerModel.CurrPlayer.Missions.getMissions)
        {
            if (mission.type != type)
                continue;

            if (mission.IsFinished)
                continue;

            result++;
        }
        return result;
    }
    /// <summary>
    /// The changed mission itself is ignored. Both counts are recomputed, and the view is redrawn
    /// only if either differs from the values cached by the last UpdateView, so other mission
    /// updates cause no redraw.
    /// </summary>
    void OnMissionsChange(MissionInfo changedMission)
    {
        int missionsCount = GetCurrentMissionsCount(MissionType.PIRATE_RAID);
        int espionageCount = GetCurrentMissionsCount(MissionType.ESPIONAGE);
        if (missionsCount != _currRaidsCount || espionageCount != _currEspionagesCount)
            UpdateView();
    }

    bool ItemFilteredByFraction(string userName)
    {
        // Players whose info is not cached yet are never hidden, and the All and category filters
        // hide nothing here. Ally and Enemy filters hide relations whose fraction is not allied or
        // hostile to the player's, and OwnFraction hides every other fraction.
        PlayerShortInfoManager.PlayerShortModel relPlayerInfo = PlayerShortInfoManager.GetIfAlreadyDownloaded(userName);
        if(relPlayerInfo == null)
            return false;

        return _filter == FilterValues.AllyFractions && !FractionsConfig.Instance.FractionsAreAllied(PlayerModel.CurrPlayer.Fraction.Name, relPlayerInfo.Fraction) ||
                        _filter == FilterValues.EnemyFractions && !FractionsConfig.Instance.FractionsAreEnemies(PlayerModel.CurrPlayer.Fraction.Name, relPlayerInfo.Fraction) ||
                        _filter == FilterValues.OwnFraction && PlayerModel.CurrPlayer.Fraction.Name != relPlayerInfo.Fraction;
    }

    void InitFilterWaiting()
    {
        // Each call starts a new round: the pending count is reset and the generation bumped, so
        // callbacks still pending from an earlier round return without touching the new count.
        _filterWaiting.ShowWaiting();
        _relationsToDownloadFraction = 0;
        int generation = ++_filterWaitingGeneration;
        bool anyArrived = false;

        foreach (var relationInfo in DiplomacyService.instance.getAllRelations)
        {
            _relationsToDownloadFraction++;
            // Recorded before the request so the callback can tell a newly downloaded player from
            // one that was already cached.
            bool missing = PlayerShortInfoManager.GetIfAlreadyDownloaded(relationInfo.userName) == null;
            PlayerShortInfoManager.Get(relationInfo.userName, (PlayerShortInfoManager.PlayerShortModel info) => 
            { 
                if (generation != _filterWaitingGeneration)
                    return;
                if (missing && info != null)
                    anyArrived = true;
                _relationsToDownloadFraction--;
                // When the last callback of this round arrives, the spinner is hidden, and a
                // redraw follows only if a fraction filter is active and some info was newly
                // downloaded. That redraw starts another round in which every player is already
                // cached, so missing stays false and no further redraw follows.
                if(_relationsToDownloadFraction == 0)
                {
                    _filterWaiting.Hide();
                    if (anyArrived && (_filter == FilterValues.EnemyFractions || _filter == FilterValues.AllyFractions || _filter == FilterValues.OwnFraction))
                        UpdateView();
                }
            });
        }

        // With no relations there is no callback to hide the spinner, so it is hidden here.
        if(_relationsToDownloadFraction == 0)
            _filterWaiting.Hide();
    }
}
