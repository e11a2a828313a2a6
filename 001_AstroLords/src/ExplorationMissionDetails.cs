/*
 * Fills the exploration panel for a mission, showing the pilots sent and, once the mission is past
 * MOVING_TO_DESTINATION, the pilots lost and what was found. The kind of find chooses which model
 * is rendered. It also decides whether the find appears as a countable resource with an icon and
 * amount, or as a card slot. The card slot view is made from a prefab the first time it is needed
 * and reused after that. Other missions hide the panel, and disabling the object hides the
 * rendered model.
 */
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Shop;
using AstroLords.UI.Oort;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

public class ExplorationMissionDetails : MonoBehaviour
{
    [SerializeField]
    GameObject _explorationParent;

    [SerializeField]
    UILabel _sentCount;
    [SerializeField]
    GameObject _resultsParent;
    [SerializeField]
    UILabel _lostCount;
    [SerializeField]
    UILabel _foundObjectType;
    [SerializeField]
    GameObject _foundParent;
    [SerializeField]
    GameObject _foundCountableParent;
    [SerializeField]
    UISprite _foundCountableIco;
    [SerializeField]
    UILabel _foundCountableDesc;
    [SerializeField]
    GameObject _foundCardParent;
    [SerializeField]
    StorageSlotView _foundCardPrefab;
    StorageSlotView _foundCardView;
    [SerializeField]
    RenderedObjectTexture _resultModel;

    public void Show(MissionInfo missionInfo)
    {
        var exploration = missionInfo as ExplorationMissionInfo;
        // Without a panel reference nothing is changed, not even for a non-exploration mission.
        if(_explorationParent == null)
        {
            return;
        }
        if(exploration == null)
        {
            _explorationParent.SetActive(false);
            return;
        }
        _explorationParent.SetActive(true);
        _sentCount.text = exploration.pilots.ToString();
        if (exploration.status == ExplorationMissionStatus.MOVING_TO_DESTINATION)
        {
            _resultsParent.SetActive(false);
            return;
        }
        _resultsParent.SetActive(true);
        // With no result, zero pilots are counted as lost; otherwise it is sent minus remaining,
        // e.g. 5 pilots with 2 remaining shows 3.
        _lostCount.text = (exploration.result == null) ? "0" : (exploration.pilots - exploration.result.remainingPilots).ToString();
        if (exploration.result == null)
        {
            _foundParent.gameObject.SetActive(false);
            _resultModel.gameObject.SetActive(false);
            return;
        }
        _foundObjectType.text = exploration.result.GetFormatedResultType;
        // This affects only a card view made on an earlier call; it is hidden when the result has
        // neither identifiables nor surprises.
        if (_foundCardView != null)
        {
            if ((exploration.result.Identifiables == null || exploration.result.Identifiables.Count == 0) && exploration.result.GetSurprisesCount == 0)
            {
                _foundCardView.gameObject.SetActive(false);
            }
            else
            {
                _foundCardView.gameObject.SetActive(true);
            }
        }
        // Both the model and the found block are visible for every type except NOTHING; the two
        // asteroid cases below hide the found block again.
        _resultModel.gameObject.SetActive(exploration.result.type != OortEntityType.NOTHING);
        _foundParent.gameObject.SetActive(exploration.result.type != OortEntityType.NOTHING);
        switch (exploration.result.type)
        {
            // Asteroid finds show only the model, with no card and no countable amount.
            case OortEntityType.EMPTY_ASTEROID:
                _foundCardParent.SetActive(false);
                _foundCountableParent.SetActive(false);
                _resultModel.Show(CommonResourceContainer.GetAsteroidPrefab(BasesConfig.BaseType.EMPTY, false).transform, 0.2960647f);
                _foundParent.gameObject.SetActive(false);
                break;
            case OortEntityType.ALIEN_ASTEROID:
                _foundCardParent.SetActive(false);
                _foundCountableParent.SetActive(false);
                _foundParent.gameObject.SetActive(false);
                _resultModel.Show(CommonResourceContainer.GetAsteroidPrefab(BasesConfig.BaseType.ALIEN, false).transform, 0.246f);
                break;
            case OortEntityType.ASTEROID_FRAGMENTS:
                _foundCardParent.SetActive(false);
                _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.ASTEROID_FRAGMENTS, false), 0.6f);
                _foundCountableParent.SetActive(true);
                _foundCountableIco.spriteName = AtlasManager.GetEntityPicName(EntityType.Minerals);
                _foundCountableDesc.text = exploration.result.GetMineralCount.ToString();
                break;
            case OortEntityType.SHIP_FRAGMENTS:
                _foundCardParent.SetActive(false);
                _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.SHIP_FRAGMENTS, false), 1.0f);
                _foundCountableParent.SetActive(true);
                _foundCountableIco.spriteName = AtlasManager.GetEntityPicName(EntityType.Microchip);
                _foundCountableDesc.text = exploration.result.GetMicrochipCount.ToString();
                break;
            case OortEntityType.SPECIAL_FRAGMENTS:
                _foundCardParent.SetActive(false);
                _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.OBELISK, false), 0.8f);
                // A card is shown when there are identifiables or surprises, and a surprise lot
                // takes precedence over the first identifiable. Otherwise the find is shown as a
                // countable resource.
                if (exploration.result.Identifiables.Count > 0 || exploration.result.GetSurprisesCount > 0)
                {
                    _foundCardParent.SetActive(true);
                    _foundCountableParent.SetActive(false);
                    if(_foundCardView == null)
                    {
                        _foundCardView = NGUITools.AddChild(_foundCardParent, _foundCardPrefab.gameObject).GetComponent<StorageSlotView>();
                    }
                    ShopLot lot;
                    if (exploration.result.GetSurprisesCount > 0)
                    { lot = new ShopSurprizeLot(false); }
                    else 
                    { lot = new ShopCardLot(exploration.result.Identifiables[0], false); }
                    // The callback ignores its argument and shows the lot captured above.
                    _foundCardView.Init(lot, false, null, (pressedlot) => InfoPopups.Show(lot as ShopIdentifiableLot));
                }
                else
                {
                    _foundCardParent.SetActive(false);
                    _foundCountableParent.SetActive(true);
                    // The icon and amount come from the resources collection's single key.
                    _foundCountableIco.spriteName = AtlasManager.GetEntityPicName(exploration.result.resources.ReturnQuantityTypeIfOneKey());
                    _foundCountableDesc.text = exploration.result.resources.ReturnQuantityIfOneKey().ToString();
                }
                break;
            case OortEntityType.NOTHING:
                _foundCardParent.SetActive(false);
                _foundCountableParent.SetActive(false);
                break;
			// The boss find always shows the first identifiable as a card and never shows a
			// countable amount.
			case OortEntityType.TRITIUM_BOSS:
			    _resultModel.Show(CommonResourceContainer.GetOortZoomedResourcePrefab(StarMapEntity.TRITIUM_BOSS, false), 0.24f);
                _foundCardParent.SetActive(true);
                _foundCountableParent.SetActive(false);
                if (_foundCardView == null)
                {
                    _foundCardView = NGUITools.AddChild(_foundCardParent, _foundCardPrefab.gameObject).GetComponent<StorageSlotView>();
                }
                // Unlike the SPECIAL_FRAGMENTS case, this callback uses the lot it is passed.
                _foundCardView.Init( new ShopCardLot(exploration.result.Identifiables[0], false), false, null, (lot) => InfoPopups.Show(lot as ShopIdentifiableLot));
				break;
            // For an unlisted type only an error is logged; the card and countable blocks keep
            // whatever state an earlier call left them in.
            default:
                UnityEngine.Debug.LogError("Error");
                break;
        }
    }


    /// <summary>
    /// Stops rendering the result model whenever the panel goes inactive.
    /// </summary>
    void OnDisable()
    {
        Hide();
    }

    public void Hide()
    {
        _resultModel.Hide();
    }
}
