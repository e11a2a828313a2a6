/*
 * Shows a boss card's level and forwards clicks on the slot to the owning bosses window.
 */
using Arena;
using AstroLords;
using AstroLords.Cards;
using UnityEngine;

public class InventoryBossSlot : MonoBehaviour {

    [SerializeField]
    UILabel _bossLevelLabel;

    private BossCardModel _bossInfo;
    private BossesInventoryWindow _bossesInventoryWindow;

    /// <summary>
    /// Each call adds another click handler, so a slot set up twice passes each click to SlotClick
    /// twice.
    /// </summary>
    public void SetDataForBossSlot(BossCardModel info, BossesInventoryWindow parentWindow)
    {
        gameObject.SetActive(true);
        gameObject.GetComponent<UIEventListener>().onClick += OnCardClick;
        _bossInfo = info;
        _bossesInventoryWindow = parentWindow;
        _bossLevelLabel.text = info.level.ToString();
    }

    /// <summary>
    /// Passes the boss stored by the latest SetDataForBossSlot to the window given in that same
    /// call.
    /// </summary>
    void OnCardClick(GameObject go)
    {
        _bossesInventoryWindow.SlotClick(_bossInfo);
    }
    void OnDisable()
    {
        Debug.Log("HHHHHHHHHHHHHHi");
    }
}
