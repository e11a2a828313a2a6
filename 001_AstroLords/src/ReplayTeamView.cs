/*
 * Lays out one team of a battle replay. A starbase, or a boss when there is no starbase, gets its
 * own view, and the remaining ships fill a fixed list of slots in priority order, with a marker
 * when they do not all fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReplayTeamView : MonoBehaviour
{
    [SerializeField]
    private ReplayShipView _starbaseView;
    [SerializeField]
    private ReplayShipView _bossView;
    [SerializeField]
    private List<ReplayShipView> _shipViews;
    [SerializeField]
    private GameObject _tooManyShipsView;

    /// <summary>
    /// The given list is modified: the starbase or boss is removed and the rest is sorted.
    /// </summary>
    public void Show(List<RepeatInfo.Ship> ships, bool spoilersOn)
    {
        RepeatInfo.Ship starbase = null;
        RepeatInfo.Ship boss = null;
        // Only the first starbase and the first boss are found, and a starbase takes precedence
        // over a boss.
        foreach (var ship in ships)
        {
            if (ShipBase.IsStarbase(ship.ShipType))
            {
                starbase = ship;
                break;
            }
        }
        foreach (var ship in ships)
        {
            if (ShipBase.IsBoss(ship.ShipType))
            {
                boss = ship;
                break;
            }
        }

        if (starbase != null)
        {
            ships.Remove(starbase);
            _starbaseView.gameObject.SetActive(true);
            _starbaseView.Show(starbase, spoilersOn);
            _bossView.gameObject.SetActive(false);
        }
        else if (boss != null)
        {
            ships.Remove(boss);
            _bossView.gameObject.SetActive(true);
            _bossView.Show(boss, spoilersOn);
            _starbaseView.gameObject.SetActive(false);
        }
        else
        {
            _bossView.gameObject.SetActive(false);
            _starbaseView.gameObject.SetActive(false);
        }

        ships.Sort(SortingShips);
        int index = 0;
        // A starbase or boss occupies the space of the first two slots, so those slots are hidden
        // and ships start at slot 2.
        int offsetForBossOrBase = 2;
        for (int i = 0; i < _shipViews.Count; i++)
        {
            if (i < offsetForBossOrBase)
            {
                if (starbase != null || boss != null)
                {
                    _shipViews[i].gameObject.SetActive(false);
                    continue;
                }
            }
            // index only advances on slots that can hold a ship, so skipped slots consume no
            // ships.
            if (ships.Count <= index)
            {
                _shipViews[i].gameObject.SetActive(false);
            }
            else
            {
                _shipViews[i].gameObject.SetActive(true);
                _shipViews[i].Show(ships[index], spoilersOn);
            }
            index++;
        }


        // For example, with 6 slots, a boss and 5 other ships, slots 2 to 5 receive ships 0 to 3.
        // The total is 5 + 2 = 7, which exceeds 6, so the last slot is hidden in favour of the
        // marker and only 3 ships stay visible.
        int allShipsCount = ships.Count + (starbase != null || boss != null ? offsetForBossOrBase : 0);

        if (allShipsCount > _shipViews.Count)
        {
            _shipViews[_shipViews.Count - 1].gameObject.SetActive(false);
            _tooManyShipsView.SetActive(true);
        }
        else
        {
            _tooManyShipsView.SetActive(false);
        }


    }

    /// <summary>
    /// Negating the comparison sorts by descending priority.
    /// </summary>
    private int SortingShips(RepeatInfo.Ship ship1, RepeatInfo.Ship ship2)
    {
        var p1 = GetPriority(ship1);
        var p2 = GetPriority(ship2);

        return -p1.CompareTo(p2);
    }

    /// <summary>
    /// Non-alien ships get 100 added, so they come before alien ships while levels stay under 100;
    /// for example, a non-alien at level 3 scores 103 and an alien at level 10 scores 10.
    /// </summary>
    private int GetPriority(RepeatInfo.Ship ship)
    {
        var result = ship.Level;
        if (!ShipBase.IsAlien(ship.ShipType))
        {
            result += 100;
        }
        return result;
    }
}
