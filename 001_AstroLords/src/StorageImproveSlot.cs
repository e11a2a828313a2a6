/*
 * Renders one stored card (artifact, officer or upgrade) or one contract in the storage grid, and
 * opens the sell popup when clicked. Each card Build stores the model, draws a cover chosen by the
 * card's cover type in the enhancement config, puts the card picture on top and fills the buff
 * icon row. findIcons must run before createIcons, which writes into the list that findIcons
 * builds. The contract Build hides the icon row and shows a clock with the delay time instead.
 */
using AstroLords.Cards;
using Assets.Scripts.AstroLords.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


using AstroLords.Domain;

public class StorageImproveSlot : UIBuilder
{
    private CardModel _enhancementInfo;
    private ContractModel _contractInfo;

    /// <summary>
    /// Size and local position shared by every main picture, whether card or contract.
    /// </summary>
    private readonly Vector3 WeaponIconScale = new Vector3(83f, 77f, 1f);
    private readonly Vector3 WeaponIconPosition = new Vector3(0f, 52f, 0f);

    /// <summary>
    /// Parent of the buff icon sprites; its children whose names contain "item" become the icon
    /// slots.
    /// </summary>
    public GameObject _iconsParent;

    public UILabel timeLabel;

    private List<UISprite> _icons;

    public void Build(ArtefactModel item)
    {
        _enhancementInfo = item;

        var bgc = AppFacade.ConfigController.enhancementConfigByKey(item.name).cardCoverType;



        // Depth 5 keeps the cover beneath the card picture, which is drawn at depth 6.
        NGUIToolsHelper.AddUISlicedSprite(AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", bgc), new Vector3(77f, 117f, 1f), new Vector3(0f, 35f, 0), gameObject, 5);

        var weaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", WeaponIconScale, WeaponIconPosition, gameObject, 6);
        weaponIcon.spriteName = AstroLordsLocalization.getImageFormat("artifacts_{0}_PICTURE", item.name);
        findIcons();
        createIcons(AppFacade.ConfigController.enhancementConfigByKey(item.name).BuffsConfig);
    }

    public void Build(OfficerModel item)
    {
        _enhancementInfo = item;

        var bgc = AppFacade.ConfigController.enhancementConfigByKey(item.name).cardCoverType;

        NGUIToolsHelper.AddUISlicedSprite(AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", bgc), new Vector3(77f, 117f, 1f), new Vector3(0f, 35f, 0), gameObject, 5);

        var weaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", WeaponIconScale, WeaponIconPosition, gameObject, 6);
        weaponIcon.spriteName = AstroLordsLocalization.getImageFormat("officers_{0}_PICTURE", item.name);
        findIcons();
        createIcons(AppFacade.ConfigController.enhancementConfigByKey(item.name).BuffsConfig);
    }

    public void Build(ImproveModel item)
    {
        _enhancementInfo = item;

        var bgc = AppFacade.ConfigController.enhancementConfigByKey(item.name).cardCoverType;

        // Same as the other card builds, except that the cover sits at y 30 instead of 35.
        NGUIToolsHelper.AddUISlicedSprite(AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", bgc), new Vector3(77f, 117f, 1f), new Vector3(0f, 30f, 0), gameObject, 5);

        var weaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", WeaponIconScale, WeaponIconPosition, gameObject, 6);
        weaponIcon.spriteName = AstroLordsLocalization.getImageFormat("improves_{0}_PICTURE", item.name);
        findIcons();
        createIcons(AppFacade.ConfigController.enhancementConfigByKey(item.name).BuffsConfig);
    }

    public void Build(ContractModel item)
    {
        // Contracts have no buffs, so the icon row is hidden instead of filled.
        _iconsParent.SetActive(false);
        _contractInfo = item;

        var weaponIcon = NGUIToolsHelper.AddUISprite("contract_icon", WeaponIconScale, WeaponIconPosition, gameObject, 6);
        weaponIcon.spriteName = "contract_icon";

        var clockIcon = NGUIToolsHelper.AddUISprite("clock_icon", WeaponIconScale, new Vector3(-15f, 13f, 0f), gameObject, 6);
        timeLabel.text = item.getFormatedDelayTime;
    }

    /// <summary>
    /// Fills the slots in order with the icons of the stats derived from the buffs, skipping stats
    /// that have no icon, then hides every slot from pos onward. For example, with four slots and
    /// two stats that have icons, slots 0 and 1 show, pos ends at 2, and slots 2 and 3 are hidden.
    /// Filling stops at the last slot.
    /// </summary>
    private void createIcons(List<AstroLords.Buffs.BuffConfig> data)
    {
        // A null buff list leaves the icons as they were.
        if (data == null)
            return;

        var stat = StatisticsConfigInfo.generateStatConfigsByBuffs(data);
        int pos = 0;
        foreach (var cfg in stat)
        {
            if(string.IsNullOrEmpty(cfg.icon))
                continue;
            if(pos >= _icons.Count)
                break;
            _icons[pos].spriteName = cfg.icon;
            _icons[pos].enabled = true;
            pos++;
        }
        for (int i = pos; i < _icons.Count; ++i)
            _icons[i].enabled = false;

    }
    private void findIcons()
    {
        var skillsobjects = GameObjectUtils.recursiveChildsContainsName(_iconsParent, "item");
        // Sorting by object name fixes the fill order, whatever the order in the hierarchy.
        skillsobjects = ArrayUtils.sortByString(skillsobjects, (x) => x.name);
        _icons = new List<UISprite>();

        foreach (var obj in skillsobjects)
        {
            _icons.Add(obj.GetComponent<UISprite>());
        }
    }

    public void OnClick()
    {
        // A contract slot never sets _enhancementInfo, so this check must come first. Contracts
        // only get an alert and never reach the sell popup.
        if (_contractInfo != null)
        {
            PopUpController.Instance.showAlertWithMessageKey("contracts cant be sold");
            return;
        }
        
        SellSlotInfo slotInfo = null;
        if (_enhancementInfo is ArtefactModel)
            slotInfo = new ArtifactSellSlotInfo(_enhancementInfo);
        else if (_enhancementInfo is OfficerModel)
            slotInfo = new OfficerSellSlotInfo(_enhancementInfo);
        else if (_enhancementInfo is ImproveModel)
            slotInfo = new ImproveSellSlotInfo(_enhancementInfo);
        AppFacade.PopUpController.showPopUpWithData("PopupSell", slotInfo);
    }
}
