/*
 * Fills a robbery mission's details: the robbed resources and cards and, for a won defence against
 * an incoming attack, the microchips and experience gained. Each list is first sized by counting
 * its entries, so AppUtils.AdjustViewsCount can adjust the pooled views. It is then filled in the
 * same order, so both passes must skip the same entries. Non-robbery missions, missions without a
 * result and CAPTURE missions hide the whole view.
 */
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using UnityEngine;

public class RobbedResourcesMissionDetails
    : MonoBehaviour
{

    [SerializeField]
    private GameObject _robbedNothingParent;
    [SerializeField]
    private UITable _robbedTable;
    [SerializeField]
    private EntityContainerItemView  _robbedEntityViewPrefab;

    [SerializeField]
    private GameObject _gainedParent;
    [SerializeField]
    private UITable _gainedTable;
    [SerializeField]
    private EntityContainerItemView _gainedEntityViewPrefab;
    
    
    /// <summary>
    /// Pooled item views, reused across calls and resized by AppUtils.AdjustViewsCount.
    /// </summary>
    private List<EntityContainerItemView> _shownEntities = new List<EntityContainerItemView>();
    private List<EntityContainerItemView> _shownGainedEntities = new List<EntityContainerItemView>();
	
	public void Show(MissionInfo genericMission)
	{
        if (_robbedEntityViewPrefab != null) _robbedEntityViewPrefab.gameObject.SetActive(false);
        RobberyMissionInfo mission = genericMission as RobberyMissionInfo;
		if (mission == null || mission.result == null || mission.type == MissionType.CAPTURE)
        {
            gameObject.SetActive(false);
			return;
        }
        
        gameObject.SetActive(true);

		int entityCount = 0;

		EntityContainer robbedContainer = mission.result.robbed.Container;
		// With no container, the robbed table and the nothing-robbed marker keep whatever the
		// previous call left.
		if (robbedContainer != null)
        {
            foreach (KeyValuePair<EntityType, int> pair in robbedContainer.Quantities)
            {
                // Zero or negative quantities are skipped. For example, quantities of 5 and 0 plus
                // one card give two views.
                if (pair.Value <= 0) continue;
                entityCount++;
            }

            foreach (CardModel carModel in robbedContainer.Identifiables)
            {   
                entityCount++;
            }

            // The nothing-robbed marker shows only when no entries were counted.
            _robbedNothingParent.SetActive(entityCount == 0);
            AppUtils.AdjustViewsCount(_shownEntities, _robbedTable.gameObject, _robbedEntityViewPrefab, entityCount);

            int currResourceId = 0;

            foreach (KeyValuePair<EntityType, int> pair in robbedContainer.Quantities)
            {
                // Uses the same skip rule as the counting pass, so the indexes stay aligned with
                // the sized view list.
                if (pair.Value <= 0) continue;

                _shownEntities[currResourceId].Show(pair.Key, pair.Value);
                ++currResourceId;
            }

            foreach (CardModel carModel in robbedContainer.Identifiables)
            {   
                _shownEntities[currResourceId].Show(carModel);
                ++currResourceId;
            }
            
			MonoBehaviourInstance.RepositionAfterSmallDelay(_robbedTable);
        }

		// Gains are shown only when the mission is an incoming attack and the defender won.
		if (mission.accessory == MissionAccessory.INCOMING_ATTACK && 
		    mission.result.defender.isWin)
        {
			_gainedParent.SetActive(true);
			// Counts only positive microchips and experience, which are filled below in that fixed
			// order.
			entityCount = 0;
			if (mission.result.microchips > 0) entityCount++;
			if (mission.result.exp > 0) entityCount++;
    		
			_gainedEntityViewPrefab.gameObject.SetActive(false);
    		AppUtils.AdjustViewsCount(_shownGainedEntities, _gainedTable.gameObject, _gainedEntityViewPrefab, entityCount);
            
			int currResourceId = 0;

            if (mission.result.microchips > 0)
            {
                _shownGainedEntities[currResourceId].Show(EntityType.Microchip, mission.result.microchips);
                ++currResourceId;
            }
            if (mission.result.exp > 0)
            {
                _shownGainedEntities[currResourceId].Show(EntityType.Experiance, mission.result.exp);
                ++currResourceId;
            }
			MonoBehaviourInstance.RepositionAfterSmallDelay(_gainedTable);
		}
		else
		{
			_gainedParent.SetActive(false);
		}
	}
}
