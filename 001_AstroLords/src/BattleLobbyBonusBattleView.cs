/*
 * The lobby's offer of the battle mode that currently gives a bonus: Show names the mode.
 */
using Assets.Scripts.Common;
using UnityEngine;

public class BattleLobbyBonusBattleView : MonoBehaviour
{
    [SerializeField]
    private UILabel _battleTypeLabel;

    public BattleType ShownType { get; private set; }

    public void Show(BattleType type)
    {
        ShownType = type;
        if (_battleTypeLabel != null)
        {
            _battleTypeLabel.text = AstroLordsLocalization.getValue(BattleLobbyView.GetBattleModeTitleKey(type, false));
        }
    }
}
