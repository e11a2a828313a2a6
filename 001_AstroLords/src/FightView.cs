/*
 * Decides whether the fight scene shows the arena or a battle, and keeps the roots held here in
 * step with the GUI roots held by FightGUIView. Awake picks the side from
 * BattleClient.BattleEntered, so FightGUIView.Instance must already be set when this object
 * awakes. ShowArena and ShowBattle switch sides later through Show, which first clears popups.
 */
using UnityEngine;
using AstroLords.Player;

public class FightView : MonoBehaviour
{
    [SerializeField]
    private GameObject _arenaParent;

    [SerializeField]
    private BattleView _battleView;


    #region singletone

    public static FightView Instance { get; private set; }

    #endregion

    

    #region unity events

    private void Awake()
    {
        Instance = this;

        OnGUICreated();
    }

    /// <summary>
    /// Both GUI roots are hidden first and then exactly one is enabled, so a root left active in
    /// the scene never shows alongside the other.
    /// </summary>
    private void OnGUICreated()
    {
        FightGUIView.Instance._arenaGUIParent.SetActive(false);
        FightGUIView.Instance._battleGUIParent.gameObject.SetActive(false);

        if (BattleClient.BattleEntered)
        {
            FightGUIView.Instance._battleGUIParent.gameObject.SetActive(true);
        }
        else
        {
            FightGUIView.Instance._arenaGUIParent.SetActive(true);
        }

        _arenaParent.SetActive(!BattleClient.BattleEntered);
        _battleView.gameObject.SetActive(BattleClient.BattleEntered);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    #endregion


    #region public

    public void ShowArena()
    {
        Show(true);

        ChatController.OnArenaShow();


        ArenaButtons.Instance.UpdateBattles();
    }

    public void ShowBattle()
    {
        Show(false);
    }

    #endregion


    #region private


    /// <summary>
    /// True shows the arena, false the battle. If another player's base was being viewed, the view
    /// first returns to the current player's first base.
    /// </summary>
    private void Show(bool arenaOrBattle)
    {
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.ResetScene();

        if (BaseView2.ShownPlayer != PlayerModel.CurrPlayer)
        {
            BaseView2.SetShownPlayer(PlayerModel.CurrPlayerName, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
        }

        if (arenaOrBattle)
        {
            _battleView.Hide();
            FightGUIView.Instance._battleGUIParent.gameObject.SetActive(false);
            _arenaParent.SetActive(true);
            FightGUIView.Instance._arenaGUIParent.SetActive(true);
        }
        else
        {
            _arenaParent.SetActive(false);
            FightGUIView.Instance._arenaGUIParent.SetActive(false);
            // The battle GUI root is activated before BattleView.Show and the weapon slot setup
            // run. BattleGUI setup is skipped when no BattleGUI instance exists.
            FightGUIView.Instance._battleGUIParent.gameObject.SetActive(true);

            _battleView.Show();
            DragWeaponSlotButton.Init();
            if (BattleGUI.Instance != null)
            {
                BattleGUI.Instance.InitBeforeBattleLoaded();
            }
        }
    }

    #endregion
}
