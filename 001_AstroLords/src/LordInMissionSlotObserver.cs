/*
 * Fills a lord slot in a mission view. For a known lord it passes the data to child listeners and
 * shows the minibot count as a label and a bar. For an unknown lord only the unknown-captain
 * marker is shown.
 */
using UnityEngine;

/// <summary>
/// Behaviour to show and hide progress sprite.
/// Set data in child gameObjects.
/// </summary>
/// 
using AstroLords.Domain.Missions;
using AstroLords.UI.Missions;
using AstroLords.Domain.Missions.Result;

using AstroLords.Services;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain;

public class LordInMissionSlotObserver : BaseRecursiveDataTypeObserverBehaviour<ExtendedLordInfo>
{

    [SerializeField]
    private UITiledSprite _progressSprite;

    [SerializeField]
    private UILabel _minibotsLabel;

    [SerializeField]
    private GameObject _unknownCaptainParent;
    // Called when data has changed.

    protected override void DataHasChanged(string key, ExtendedLordInfo data)
    {
        // Unknown lords skip the base update, the listener pass and the minibot display entirely.
        if (!data.IsUnknown)
        {
            base.DataHasChanged(key, data);
            SetValueToListener(data, gameObject);
            int currMinibots = data.ship.getMinibotCurrent;
            int maxMinibots = data.ship.minibotLimit;

            // Mission result entries carry their own stored minibot values, which replace the live
            // ship values.
            if (data is MissionResutLordInfo)
            {
                currMinibots = (data as MissionResutLordInfo).shipMinibotCurrent;
                maxMinibots = (data as MissionResutLordInfo).shipMinibotLinit;
            }

            var change = (float)currMinibots / (float)maxMinibots;

            // Bar width is the ratio times 97 at a height of 12; e.g. 30 of 60 minibots gives
            // 48.5.
            _progressSprite.gameObject.transform.localScale = new Vector3(change * 97, 12, 1);
            if (_minibotsLabel != null)
            {
                _minibotsLabel.text = currMinibots + "/" + maxMinibots;
            }
        }

        if (_unknownCaptainParent != null)
        {
            _unknownCaptainParent.SetActive(data.IsUnknown);
        } 
    }
}
