/*
 * Shows the friend list as a virtualised grid of rows, four friend ids per row, creating and
 * destroying rows as the DynamicContentUIPanel scrolls. It observes FacebookModel and QuestsModel.
 * Each friend update rebuilds the id list with app users first, toggles the no-friends tip and
 * refreshes the shared Quests list of unclaimed invite rewards. _minVisibleItemInd and
 * _maxVisibleItemInd are the inclusive bounds of the rows currently built, and _friendRows holds
 * those rows top to bottom. On Start it resets the window, subscribes, reads the current model and
 * asks FacebookController for a fresh friend list.
 */
using System.Collections.Generic;
using LinqTools;
using AstroLords.Observers;
using AstroLords.Quests;
using AstroLords.UI;
using UnityEngine;

public class FacebookView : MonoBehaviour, IObserver, IDynamicContentView
{
    [SerializeField] private FriendRow _friendsRowPrefab;
    [SerializeField] private UIGrid _itemsGrid;
    [SerializeField] private UIDraggablePanel _itemsPanel;
    [SerializeField] private GameObject _noFriendsTip;
    
    /// <summary>
    /// Static, so other code can read the reward quests without this view. It is replaced on every
    /// friend or quest update, and is empty when no matching quest exists.
    /// </summary>
    public static List<QuestModel> Quests = new List<QuestModel>();

    private List<FriendRow> _friendRows = new List<FriendRow>();
    /// <summary>
    /// Null until the first UpdateData; Start calls UpdateData before the panel can spawn rows.
    /// </summary>
    private List<string> _friendIds;
    
    //Number of rows
    private int _minVisibleItemInd = 0;
    private int _maxVisibleItemInd = 0;

    IEnumerable<DynamicContentItem> IDynamicContentView.SpawnItemsDown(int itemsCount, DynamicContentUIPanel parent)
    {
        if (!CanSpawnDown)
            return null;

        var items = new List<DynamicContentItem>();
        int i;
        // Row i covers ids 4i to 4i+3. With 10 ids there are CeilToInt(10/4) = 3 rows, and the
        // last one holds ids 8 and 9. The loop stops after itemsCount rows or at the last row.
        for (i = _maxVisibleItemInd + 1; i <= _maxVisibleItemInd + itemsCount && i < Mathf.CeilToInt(_friendIds.Count / (float)FriendRow.ItemsInRow); i++)
        {
            var partOfIds = new List<string>();
            for (int j = 0; j < FriendRow.ItemsInRow; j++)
            {
                int id = j + i*FriendRow.ItemsInRow;
                if (id >= _friendIds.Count)
                    break;
                partOfIds.Add(_friendIds[id]);
            }
            
            var row = CreateRow(partOfIds, parent);
            _friendRows.Add(row);
            items.Add(row);
        }
        // i ends one past the last row built, so the upper bound moves to that row; if no row was
        // built, it stays the same.
        _maxVisibleItemInd = i - 1;
        LogFriendRows();
        return items;
    }

    IEnumerable<DynamicContentItem> IDynamicContentView.SpawnItemsUp(int itemsCount, DynamicContentUIPanel parent)
    {
        if (!CanSpawnUp)
            return null;
        
        var items = new List<DynamicContentItem>();
        int i;
        // Walks upward from the row just above the window. Each row is inserted at the front so
        // _friendRows stays top to bottom, while items is returned nearest row first.
        for (i = _minVisibleItemInd - 1; i >= _minVisibleItemInd - itemsCount && i >= 0; i--)
        {
            var partOfIds = new List<string>();
            for (int j = 0; j < FriendRow.ItemsInRow; j++)
            {
                int id = j + i*FriendRow.ItemsInRow;
                if (id >= _friendIds.Count)
                    break;
                partOfIds.Add(_friendIds[id]);
            }
            
            var row = CreateRow(partOfIds, parent);
            _friendRows.Insert(0, row);
            items.Add(row);
        }
        _minVisibleItemInd = i + 1;
        LogFriendRows();
        return items;
    }

    int IDynamicContentView.RemoveItemsDown(int itemsCount)
    {
        // A window of one row is never emptied.
        if (_maxVisibleItemInd == _minVisibleItemInd)
            return 0;

        var itemsRemoved = 0;
        int i;
        // Removes from the tail of _friendRows, which is the bottom of the window. For example,
        // window 3..7 with itemsCount 2 destroys rows 7 and 6 and leaves the maximum at 5.
        for (i = _maxVisibleItemInd; i > _maxVisibleItemInd - itemsCount && i >= 0; i--)
        {
            var row = _friendRows[_friendRows.Count - 1];
            _friendRows.RemoveAt(_friendRows.Count - 1);
            Destroy(row.gameObject);
            itemsRemoved ++;
        }
        _maxVisibleItemInd = i;
        LogFriendRows();
        return itemsRemoved;
    }

    int IDynamicContentView.RemoveItemsUp(int itemsCount)
    {
        if (_maxVisibleItemInd == _minVisibleItemInd)
            return 0;

        var itemsRemoved = 0;
        int i;
        // Removes from the head of _friendRows. For example, window 3..7 with itemsCount 2
        // destroys rows 3 and 4 and moves the minimum to 5.
        for (i = _minVisibleItemInd; i < _minVisibleItemInd + itemsCount && i < _friendIds.Count; i++)
        {
            var row = _friendRows[0];
            _friendRows.RemoveAt(0);
            Destroy(row.gameObject);
            itemsRemoved ++;
        }
        _minVisibleItemInd = i;
        LogFriendRows();
        return itemsRemoved;
    }

    private void Start()
    {
        InitItems();
        InitSpawningItems();
        // Observers are added before the first UpdateData, and the GetFriends reply reaches this
        // view through the FacebookModel notification.
        FacebookModel.Instance.AddObserver(this);
        QuestsModel.Instance.AddObserver (this);
        UpdateData(FacebookModel.Instance);
        FacebookController.Instance.GetFriends();
    }

    private void OnDestroy()
    {
        FacebookModel.Instance.RemoveObserver(this);
        QuestsModel.Instance.RemoveObserver (this);
    }

    public void UpdateData(IObservable data) {
        Debug.Log("FacebookView::UpdateData");
        FacebookModel friends = data as FacebookModel;
        // Quest notifications also arrive here but fail this cast; they refresh the quests and
        // return.
        if (friends == null)
        {
            if (data is QuestsModel)
                UpdateQuests();
            return;
        }
        _friendIds = new List<string>();

        // A sorted copy puts app users ahead of non-users; the model's own list is left as it is.
        foreach (var friend in friends.FriendsList.OrderByDescending(f => f.IsAppUser).ToList()) {
            _friendIds.Add(friend.Id);
        }

        GameObjectUtils.setActive(_noFriendsTip, friends.Count == 0);

        UpdateQuests();
    }

    void InitItems()
    {
        // The prefab is kept hidden and serves only as the template that CreateRow clones.
        if (_friendsRowPrefab != null)
        {
            _friendsRowPrefab.gameObject.SetActive(false);
            _friendsRowPrefab.InitItems();
        }
    }

    void UpdateQuests ()
    {
        var allQuests = QuestsModel.Instance.GetQuestsByName("EXTERNAL_INVITE_AWARD", true);
        if (allQuests.Count == 0) {
            Debug.Log("No rewards");
            Quests = new List<QuestModel>();
            return;
        }
        // Keeps rewards that are not yet claimed and whose type cell equals 1.
        var quests = allQuests.Where(q => q.Status != QuestStatus.Claimed && q.GetIntCellData("type") == 1).ToList();
        Quests = quests;
        if (quests.Count == 0) {
            Debug.Log("No facebook rewards");
            return;
        }

    }

    void ClearItems()
    {
        foreach (var item in _friendRows)
        {
            NGUITools.DestroyImmediate(item.gameObject);
        }
        _friendRows.Clear();
    }

    void InitSpawningItems()
    {
        _minVisibleItemInd = 0;
        // A maximum below the minimum marks an empty window, so the first SpawnItemsDown starts at
        // row 0.
        _maxVisibleItemInd = -1;
    }

    FriendRow CreateRow(List<string> items, DynamicContentUIPanel parent)
    {
        var row = ClassUtils.Instantiate(_friendsRowPrefab, false) as FriendRow;
        row.transform.parent = _itemsGrid.transform;
        row.transform.localScale = Vector3.one;
        row.transform.localPosition = Vector3.zero;
        row.Init(parent);
        row.gameObject.SetActive(true);
        row.SetItems(items);
        
        return row;
    }

    void LogFriendRows()
    {
    }
    
    public bool CanSpawnDown
    {
        get
        {
            // The last row index comes from the model's count. With 0 friends it is -1, which
            // equals the initial maximum, so nothing spawns.
            if (_maxVisibleItemInd == Mathf.CeilToInt(FacebookModel.Instance.Count / (float)FriendRow.ItemsInRow) - 1)
                return false;
            return true;
        }
    }

    public bool CanSpawnUp
    {
        get
        {
            if (_minVisibleItemInd <= 0)
                return false;
            return true;
        }
    }

    public bool CanRemoveDown
    {
        get
        {
            // Removal in either direction needs at least two rows in the window.
            return _minVisibleItemInd < _maxVisibleItemInd;
        }
    }

    public bool CanRemoveUp
    {
        get
        {
            return _minVisibleItemInd < _maxVisibleItemInd;
        }
    }
}
