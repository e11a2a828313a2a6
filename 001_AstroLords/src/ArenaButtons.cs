/*
 * Builds the arena screen's clickable layer: a create-battle button, one icon per arena battle
 * laid out in rings around a world point, an optional boss-summon button, the invitation list, and
 * the portal objects held by ArenaStarbaseView. Start registers with ArenaModel's observable and
 * requests a battle refresh, and each later model notification rebuilds the invitations and battle
 * icons from ArenaModel. Clicking a battle icon runs OnSomeBattleClick, which checks for free
 * generals and enough currency, keeps the battle id in a static field and asks ArenaController to
 * join; a successful response opens the battle lobby. The static Instance is set in Awake and lets
 * the icons hide themselves and their portals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arena;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using Assets.Scripts.Common;
using AstroLords;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.UI;
using UnityEngine;
using Battle;

public class ArenaButtons : MonoBehaviour , IObserver
{
    /// <summary>
    /// Set in Awake; BattleIconInArena reaches HideBattlePreset, DisablePortal and EnablePortal
    /// through it.
    /// </summary>
    public static ArenaButtons Instance;
    [SerializeField] private BasicIconInArena _bossCardButtonPrefab;
    [SerializeField] private BattleIconInArena _BattleButtonPrefab;
    [SerializeField] private GameObject _createBattleButtonPrefab;
    private UIGrid _tableForBattleList;
    private List<BattleIconInArena> _battleIcons;
    [SerializeField]
    private Transform _arenaButtonsParent;
    [SerializeField]
    private Transform _createBattleParent;
    private Stack<Transform> _arenaButtonHelpers;
    /// <summary>
    /// Portal tints applied in EnablePortal, one for battles involving tritium and one for the
    /// rest, both at half alpha.
    /// </summary>
    private Color CommonPortalColor = new Color(9f / 255f, 27f / 255f, 140f / 255f, 0.5f);
    private Color TritiumPortalColor = new Color(38f / 255f, 115f / 255f, 0f / 255f, 0.5f);
    private BasicIconInArena _addBossIcon;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Without a connection nothing below runs: _battleIcons stays null and no observer is
        // registered, so model changes never call UpdateData on this view.
        if (!NetworkClient.Instance.IsConnected) {
            Debug.Log("NO connections");
            return;
        }

        _battleIcons = new List<BattleIconInArena>();
        if (!AppGlobalVariables.MobileUI) {
            AddCreateBattleIcon(_createBattleParent);
        }

        
        _tableForBattleList = gameObject.GetComponent<UIGrid>();

        // From here on, each ArenaModel change calls UpdateData, and OnDestroy removes the
        // registration.
        ArenaModel.ModelObservable.AddObserver(this);

        UpdateInvitationsView();
        // This only asks ArenaController for battles; the icons are drawn in UpdateBattleList,
        // which runs from UpdateData rather than here.
        GameController.Instance.WaitForPopupsInitedAndCall(() => BattleListRefresh(null));
    }

    private void OnDestroy()
    {
        ArenaModel.ModelObservable.RemoveObserver(this);
    }

    /// <summary>
    /// Both views are rebuilt in full on any model notification, whichever data changed.
    /// </summary>
    void IObserver.UpdateData(AstroLords.Observers.IObservable data)
    {
        UpdateInvitationsView();
        UpdateBattleList();
    }

    private void OnFightButtonClick(GameObject go)
    {
        BattleLobbyView.ShowFromCreateBattle();
    }

    #region Invitations

    [SerializeField] private UILabel _invitationsCountLabel;
    [SerializeField] private UIGrid _invitationGrid;
    [SerializeField] private GameObject _invitationsParent;
    [SerializeField] private InvintationItem _inviteItemPrefab;
    private List<InvintationItem> _invitesItems = new List<InvintationItem>();

    private void OnInvitationButton(GameObject go)
    {
        // Invitations can't be opened while no lord is free at base.
        if (CheckForBusyGenerals())
        {
            PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
            return;
        }

        PopUpController.Instance.showPopUpWithData("Battle/InvitationPopup", ArenaModel.Invitations);
    }

    private void UpdateInvitationsView()
    {
        // The template item is hidden so that only the copies made from it show.
        _inviteItemPrefab.gameObject.SetActive(false);
        if (_invitationsParent != null)
            _invitationsParent.SetActive(ArenaModel.InvitationsCount > 0);
        _invitationsCountLabel.text = ArenaModel.InvitationsCount.ToString();
        // The count badge and the invitations block appear only when there is at least one
        // invitation.
        _invitationsCountLabel.transform.parent.gameObject.SetActive(ArenaModel.InvitationsCount > 0);

        AppUtils.AdjustViewsCount(_invitesItems, _invitationGrid.gameObject, _inviteItemPrefab, ArenaModel.InvitationsCount, true);

        int curInviteIndex = 0;

        // Fills items in the order Invitations enumerates, which depends on AdjustViewsCount
        // having left at least InvitationsCount items in _invitesItems.
        foreach (PresetBattleModel data in ArenaModel.Invitations)
        {
            InvintationItem item = _invitesItems[curInviteIndex];
            item.SetInfoInRow(data);
            curInviteIndex++;
        }
        _invitationGrid.Reposition();
    }

    #endregion

    private void UpdateBattleList()
    {
        // A debug switch freezes the battle list as it is.
        if (DebugPanel.GetSwitchEnabled(DebugSwitcherId.ArenaBattleListDisabled))
            return;

        AppUtils.AdjustViewsCount(_battleIcons, _arenaButtonsParent.gameObject, _BattleButtonPrefab, ArenaModel.ArenaBattlesCount);
        // Portals 0 to count-1 are shown and the rest hidden, before SetData tints each shown one.
        SetPortalsCount(ArenaModel.ArenaBattlesCount);

        int i = 0;
        // i is declared outside the loop so the boss button takes the next free slot: with 3
        // battles it goes to index 3.
        for (i = 0; i < ArenaModel.ArenaBattlesCount; i++)
        {
            ShowPresetBattle(ArenaModel.GetArenaBattle(i), _arenaButtonsParent, i);
        }
        // The boss button is added only while the player holds at least one boss card.
        if (AstroLords.Player.PlayerModel.CurrPlayer.Cards.GetBosses().Count() > 0)
        {
            AddBossSummonButtonInArenaScene(_arenaButtonsParent, i);
        }
    }

    private enum BattleObjectType
    {
        Back = 0,
        Frame = 1,
        Tymer = 2,
        Ico = 3,
        Label = 5
    }

    #region Battles Management

    /// <summary>
    /// Returns true when no owned lord is at BASE, which includes a player who owns no lords.
    /// </summary>
    public static bool CheckForBusyGenerals()
    {
        bool allBusy = true;
        foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLords)
        {
            if (lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
            {
                allBusy = false;
            }
        }
        return allBusy;
    }

    private void BattleListRefresh(GameObject go)
    {
        ArenaController.UpdateBattles();
    }

    public void UpdateBattles()
    {
        BattleListRefresh(null);
    }

    private void GetGeneral(GameObject go)
    {
        NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSendGetGeneralListCommand());
    }

    private void ShowPresetBattle(PresetBattleModel data, Transform parent, int index)
    {
        // Robbery and training battles get no update, so their slot keeps whatever data and
        // position it had before.
        if (data.Type == BattleType.Robbery || data.Type == BattleType.Training)
        {
            return;
        }
        BattleIconInArena icon = _battleIcons[index];
        icon.transform.localPosition = GetBattleIconPosition(index);
        icon.SetData(data, index);
    }

    #region With buttons control scene
    private void AddBossSummonButtonInArenaScene(Transform parent, int index)
    {
        // Created on first use and afterwards only moved, so the click handler is attached once.
        if (_addBossIcon == null)
        {
            _addBossIcon = ClassUtils.Instantiate(_bossCardButtonPrefab, false) as BasicIconInArena;
            _addBossIcon.transform.parent = parent;
            _addBossIcon.transform.localScale = Vector3.one;
            _addBossIcon.gameObject.SetActive(true);
            UIEventListener.Get(_addBossIcon.gameObject).onClick += BossCardClick;
        }
        _addBossIcon.transform.localPosition = GetBattleIconPosition(index);
        _addBossIcon.SetBossCardWorldPos(index);        
    }

    public void BossCardClick(GameObject go)
    {
        PopUpController.Instance.showPopUp("Arena/BossCardsPopUp");
    }

    private void AddCreateBattleIcon(Transform parent)
    {
        // Placed at a fixed point above the ring centre by SetCreateBattleWorldPos, not at a ring
        // slot.
        GameObject iconGameObject = ClassUtils.Instantiate(_createBattleButtonPrefab, false) as GameObject;
        iconGameObject.transform.parent = parent;
        iconGameObject.transform.localScale = Vector3.one;
        iconGameObject.SetActive(true);
        UIEventListener.Get(iconGameObject).onClick += OnFightButtonClick;

        BasicIconInArena icon = iconGameObject.GetComponent<BasicIconInArena>();
        icon.SetCreateBattleWorldPos();
    }
    #endregion

    public void EnablePortal(int index, bool isTritiy)
    {
        // Only slots 0 to 7 are handled; other indices are ignored.
        if (index < 0 || index >= 8)
            return;

        ArenaStarbaseView.Instance.Portals[index].SetActive(true);
        // Tints the first Renderer under the portal, inactive children included, through the
        // material's _TintColor property.
        ArenaStarbaseView.Instance.Portals[index].GetComponentsInChildren<Renderer>(true).First().material.SetColor("_TintColor", isTritiy ? TritiumPortalColor : CommonPortalColor);
    }

    public void DisablePortal(int index)
    {
        if (index < 0 || index >= 8)
            return;
        ArenaStarbaseView.Instance.Portals[index].SetActive(false);
    }

    private void SetPortalsCount(int count)
    {
        int i = 0;
        // Example: with 8 portals and count 3, portals 0 to 2 are on and 3 to 7 are off.
        foreach(GameObject p in ArenaStarbaseView.Instance.Portals)
        {
            p.SetActive( i < count);
            i++;
        }
    }

    /// <summary>
    /// Places icons in rings of eight spaced 45 degrees apart (the constant is pi/4), centred on x
    /// = -1000 at height 30. Indices 0-7 use radius 113 and 8-15 use radius 80; from 16 the radius
    /// grows by 33 per group of eight, so index 16 gives 80 + 33 * 2 = 146. For index 2, sin 90° =
    /// 1 and cos 90° = 0, giving x = 113 - 1000 = -887 and z = 0.
    /// </summary>
    public static Vector3 GetBattleIconPosition(int index) 
    {
        int radius = 113;
        if (index < 8)
            radius = 113;
        else 
            radius = 80;

        if (index >= 16)
            radius = 80 + 33 * (index / 8);

        return new Vector3(radius * Mathf.Sin(0.78539816339744830961566084581988f * index) - 1000, 30f, radius * Mathf.Cos(0.78539816339744830961566084581988f * index));
    }

    public void HideBattlePreset(string battleId)
    {
        // Hides only the first icon whose id matches; the list itself is not shrunk.
        foreach(BattleIconInArena arenaBattleIcon in _battleIcons)
        {
            if (arenaBattleIcon.BattleId == battleId)
            {
                arenaBattleIcon.gameObject.SetActive(false);
                break;
            }
        }
    }

    public static void OnSomeBattleClick(PresetBattleModel data)
    {
        WaitingTimerPopup.Show();
        // Kept in a static field so OnJoinBattleResponse can find the battle the player picked.
        _currentPresetBattleId = data.BattleId;
        if (CheckForBusyGenerals())
        {
            // Each early exit closes the waiting popup opened above.
            WaitingTimerPopup.Hide();
            PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
            return;
        }

        // If tritium appears in either the bet or the reward, only the tritium bet is checked
        // against the player's stock; otherwise only the credits bet is checked.
        if (data.Bet.ContainsEntityType(EntityType.Tritium) || data.Reward.ContainsEntityType(EntityType.Tritium))
        {
            if (data.Bet.Tritium > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium))
            {
                WaitingTimerPopup.Hide();
                PopUpController.Instance.showAlertWithMessageKey("{key:ARENA_NOT_ENOUCH_TRITIUM_COUNT} " + data.Bet.Tritium);
                return;
            }
        }
        else
        {
            if (data.Bet.Credits > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits))
            {
                WaitingTimerPopup.Hide();
                PopUpController.Instance.showAlertWithMessageKey("{key:ARENA_NOT_ENOUCH_CREDITS_COUNT} " + data.Bet.Credits);
                return;
            }
        }
        // The waiting popup stays open until OnJoinBattleResponse closes it.
        ArenaController.JoinBattle(data.BattleId, OnJoinBattleResponse);
    }
    #endregion

    #region Arena Characteristics

    public int PeopleFightWaiting { get; private set; }
    public int PeopleOnArena { get; private set; }
    
    #endregion

    #region Arena Preset Mechanic

    #region Widget With Server Avaliable Battles
    private static string _currentPresetBattleId;

    private static void OnJoinBattleResponse(bool success)
    {
        // The popup closes on both outcomes, and a failed join shows nothing further.
        WaitingTimerPopup.Hide();
        if (success)
        {
            PresetBattleModel pBattle = null;
            foreach (PresetBattleModel pb in ArenaModel.ArenaAccessibleBattles)
            {
                if (pb.BattleId == _currentPresetBattleId)
                {
                    pBattle = pb;
                }
            }
            BattleLobbyView.ShowFromPresetBattle();
        }
    }
    #endregion

    public void OnArenaInfoPressed()
    {
        string title = AstroLordsLocalization.getValue("ARENA_SERVER_GENERATED_BATTLE_TIP_TITLE");
        string descr = AstroLordsLocalization.getValue("ARENA_SERVER_GENERATED_BATTLE_TIP");
        GeneralInfoPopup.Show(title, descr, "arena-btn-l");
    }

    #endregion
}
