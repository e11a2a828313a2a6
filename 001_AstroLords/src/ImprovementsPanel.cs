/*
 * Builds a table of everything that buffs the shown base, rebuilt each time the panel is enabled.
 * The views from the last build are destroyed first. Then come officers, improvements and
 * artifacts from the starbase's cards. Next come the same kinds of cards, plus leadership skills,
 * from each lord located at the shown base. Last come the studied sciences. A card or skill gets
 * one slot when any of its buffs' names contains the base pattern. A science gets one when any
 * current-level buff matches a PRODUCTION predicate. Finally the table is repositioned and the
 * count label shows how many views were created.
 */
using System;
using System.Collections.Generic;
using Arena;
using AstroLords.Buildings;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using AstroLords;
using AstroLords.Base;

public class ImprovementsPanel : MonoBehaviour {

    [SerializeField]
    UILabel _countLabel;

    [SerializeField]
    UITable _identifiablesTable;

    [SerializeField]
    StarBaseStatItem _itemPrefab;

    [SerializeField]
    InventorySlot _iventorySlotPrefab;

    [SerializeField]
    SkillSlot _skillSlotPrefab;

    /// <summary>
    /// Set at the start of each rebuild. baseBuff is matched as a literal substring of buff names
    /// by IsOnThisBase.
    /// </summary>
    private string baseBuff;
    private string scienceBuff;

    /// <summary>
    /// Views made by the last rebuild, kept so the next rebuild can destroy them; its Count is what
    /// the label shows.
    /// </summary>
    readonly List<GameObject> _identifiableItemViews = new List<GameObject>();

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Rebuilding on every enable means the panel reflects the base's data as it is when shown.
    /// </summary>
    private void OnEnable()
    {
        UpdateIdentifiables();
    }

    private void OnDisable()
    {
    }

    private void UpdateIdentifiables()
    {
        baseBuff = "/BASE_ID/${BASE_ID}/";
        scienceBuff = "/BASE_ID/*/BUILDING_ID/";

        // Old views are destroyed and the list cleared before building, so views never pile up
        // across enables.
        foreach (GameObject itemView in _identifiableItemViews)
        {
            Destroy(itemView);
        }
        _identifiableItemViews.Clear();

        foreach (var item in BaseView2.ShownBase.Starbase.CardsHolder.GetOfficers())
        {
            // The break after the first matching buff gives each card exactly one slot. An officer
            // with three base buffs still shows once.
            foreach (var item2 in AppFacade.ConfigController.enhancementConfigByKey(item.name).buffs)
            {
                if (IsOnThisBase(item2))
                {
                    InventorySlot inventorySlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                        _iventorySlotPrefab.gameObject).GetComponent<InventorySlot>();
                    inventorySlot.Build(item);

                    _identifiableItemViews.Add(inventorySlot.gameObject);
                    break;
                }
            }
        }

        foreach (var item in BaseView2.ShownBase.Starbase.CardsHolder.GetImproves())
        {
            foreach (var item2 in AppFacade.ConfigController.enhancementConfigByKey(item.name).buffs)
            {
                if (IsOnThisBase(item2))
                {
                    InventorySlot inventorySlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                        _iventorySlotPrefab.gameObject).GetComponent<InventorySlot>();
                    inventorySlot.Build(item);

                    _identifiableItemViews.Add(inventorySlot.gameObject);
                    break;
                }
            }
        }

        foreach (var item in BaseView2.ShownBase.Starbase.CardsHolder.GetArtifacts())
        {
            foreach (var item2 in AppFacade.ConfigController.enhancementConfigByKey(item.name).buffs)
            {
                if (IsOnThisBase(item2))
                {
                    InventorySlot inventorySlot = NGUITools.AddChild(_identifiablesTable.gameObject, 
                        _iventorySlotPrefab.gameObject).GetComponent<InventorySlot>();
                    inventorySlot.Build(item);

                    _identifiableItemViews.Add(inventorySlot.gameObject);
                    break;
                }
            }
        }

        // Only lords whose position is a base with the same id as the shown base contribute their
        // cards and skills.
        foreach (var capInfo in BaseView2.ShownPlayer.OwnLordsArray)
        {
            if (capInfo.position.Type == BaseLordLocation.LordsPositionType.BASE && capInfo.position.BaseId == BaseView2.ShownBaseId)
            {
                foreach (var item in capInfo.officers)
                {
                    foreach (var item2 in AppFacade.ConfigController.enhancementConfigByKey(item.name).buffs)
                    {
                        if (IsOnThisBase(item2))
                        {
                            InventorySlot inventorySlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                                _iventorySlotPrefab.gameObject).GetComponent<InventorySlot>();
                            inventorySlot.Build(item);

                            _identifiableItemViews.Add(inventorySlot.gameObject);
                            break;
                        }
                    }
                }

                foreach (var item in capInfo.improves)
                {
                    foreach (var item2 in AppFacade.ConfigController.enhancementConfigByKey(item.name).buffs)
                    {
                        if (IsOnThisBase(item2))
                        {
                            InventorySlot inventorySlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                                _iventorySlotPrefab.gameObject).GetComponent<InventorySlot>();
                            inventorySlot.Build(item);

                            _identifiableItemViews.Add(inventorySlot.gameObject);
                            break;
                        }
                    }
                }

                foreach (var item in capInfo.artefacts)
                {
                    foreach (var item2 in AppFacade.ConfigController.enhancementConfigByKey(item.name).buffs)
                    {
                        if (IsOnThisBase(item2))
                        {
                            InventorySlot inventorySlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                                _iventorySlotPrefab.gameObject).GetComponent<InventorySlot>();
                            inventorySlot.Build(item);

                            _identifiableItemViews.Add(inventorySlot.gameObject);
                            break;
                        }
                    }
                }

                // Leadership skills use SkillSlot and their own Buffs list instead of an
                // enhancement config lookup.
                foreach (var item in capInfo.leadershipSkills.skills)
                {
                    foreach (var item2 in item.Buffs)
                    {
                        if (IsOnThisBase(item2))
                        {
                            SkillSlot skillSlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                                _skillSlotPrefab.gameObject).GetComponent<SkillSlot>();
                            skillSlot.Init(item);
                            _identifiableItemViews.Add(skillSlot.gameObject);
                            break;
                        }
                    }
                }
            }
        }

        // Sciences are not filtered by base. Any science with a level above 0 and a matching
        // current-level buff is listed.
        List<ScienceInfo> sciences = new List<ScienceInfo>();
        sciences.AddRange(ScienceService.instance.Storage.allSciences);
        foreach (var item in sciences)
        {
            if (item.level > 0)
            {
                foreach (var item2 in item.currentLevelConfig.buffs)
                {
                    if (IsScienceBuff(item2))
                    {
                        SkillSlot skillSlot = NGUITools.AddChild(_identifiablesTable.gameObject,
                               _skillSlotPrefab.gameObject).GetComponent<SkillSlot>();
                        skillSlot.Init(item);
                        _identifiableItemViews.Add(skillSlot.gameObject);
                        break;
                    }
                }
            }
        }

        // Reposition lays the new children out now, and repositionNow asks the table to lay them
        // out again.
        _identifiablesTable.Reposition();
        _identifiablesTable.repositionNow = true;
        _countLabel.text = _identifiableItemViews.Count.ToString();

    }
    private bool IsOnThisBase(BuffInfo info)
    {
        if (info.name.Contains(baseBuff))
            return true;
        return false;
    }
    /// <summary>
    /// Returns true on the first predicate of the PRODUCTION buff type that the buff name contains,
    /// and false otherwise.
    /// </summary>
    private bool IsScienceBuff(BuffInfo info)
    {
        foreach (string predicate in StatisticsConfigInfo.BuffTypeNameToType["PRODUCTION"].predicates)
        {
            if (info.name.Contains(predicate))
                return true;
        }
        return false;
    }
}
