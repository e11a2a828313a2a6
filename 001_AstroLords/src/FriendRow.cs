/*
 * A row of the friends list that creates one entry per friend id under its grid. Friends who use
 * the app get a DiplomacyInGameFriendItem with a matching reward quest; everyone else gets a
 * DiplomacySocialFriendItem with an invite button. InitItems deactivates the two template prefabs
 * so they are not shown as entries themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using LinqTools;
using AstroLords.Quests;
using AstroLords.UI;

public class FriendRow : DynamicContentItem
{
    public const int ItemsInRow = 4;
    [SerializeField] private DiplomacyInGameFriendItem _inGameFriendItemPrefab = null;
    [SerializeField] private DiplomacySocialFriendItem _socialFriendItemPrefab = null;
    [SerializeField] private UIGrid _itemsGrid = null;

    private List<DiplomacyFriendItem> _items = new List<DiplomacyFriendItem>();

    #region methods
    public void InitItems()
    {
        if (_inGameFriendItemPrefab != null)
            _inGameFriendItemPrefab.gameObject.SetActive(false);

        if (_socialFriendItemPrefab != null)
            _socialFriendItemPrefab.gameObject.SetActive(false);
    }

    public void SetItems(List<string> items)
    {
        foreach (var item in items)
        {
            // The looked-up friend is used without a null check, so every id must resolve to a
            // friend.
            var friend = FacebookModel.Instance.GetFriend(item);

            if (friend.IsAppUser)
            {
                var itemInstance = ClassUtils.Instantiate(_inGameFriendItemPrefab, false) as DiplomacyInGameFriendItem;
                // The item is parented to the grid and its scale and position are reset, so the
                // grid's layout places it rather than the prefab's transform.
                itemInstance.transform.parent = _itemsGrid.transform;
                itemInstance.transform.localScale = Vector3.one;
                itemInstance.transform.localPosition = Vector3.zero;
                itemInstance.gameObject.SetActive(true);

                itemInstance.SetFriend(friend);
                // Uses the first FacebookView quest whose DataCells "id" equals the friend id
                // under object.Equals, so both value and type must match. With no match, null is
                // passed and the reward button stays hidden.
                itemInstance.SetRewardQuest(FacebookView.Quests.FirstOrDefault(q => object.Equals(q.DataCells["id"], friend.Id)));
            }
            else
            {
                var itemInstance = ClassUtils.Instantiate(_socialFriendItemPrefab, false) as DiplomacySocialFriendItem;
                itemInstance.transform.parent = _itemsGrid.transform;
                itemInstance.transform.localScale = Vector3.one;
                itemInstance.transform.localPosition = Vector3.zero;
                itemInstance.gameObject.SetActive(true);
                itemInstance.SetFriend(friend);
            }
        }
        // The grid is repositioned once, after all items are added.
        _itemsGrid.repositionNow = true;
    }
    #endregion
}
