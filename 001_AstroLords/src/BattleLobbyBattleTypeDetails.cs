/*
 * The details of the joined battle in the lobby: its mode and the mode's description.
 */
using Arena;
using UnityEngine;

public class BattleLobbyBattleTypeDetails : MonoBehaviour
{
    [SerializeField]
    private UILabel _battleTypeLabel;
    [SerializeField]
    private UILabel _descriptionLabel;

    public void UpdateView()
    {
        // With no joined battle nothing is changed, so the labels keep their previous text.
        PresetBattleModel battle = ArenaModel.JoinedBattle;
        if (battle == null)
        {
            return;
        }
        if (_battleTypeLabel != null)
        {
            // Both texts come from the battle-results localization, keyed by the battle's type and
            // preset type.
            _battleTypeLabel.text = BattleResultView.GetLocalizedBattleTypeTitleInResults(battle.Type, battle.BattlePresetType);
        }
        if (_descriptionLabel != null)
        {
            _descriptionLabel.text = BattleResultView.GetLocalizedBattleTypeDescriptionInResults(battle.Type, battle.BattlePresetType);
        }
    }
}
