/*
 * Texts of the battle result windows: the title and description of a battle type (a quest preset
 * name takes the place of the type when given) and the name of a team.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;

public static class BattleResultView
{
    public static string GetLocalizedBattleTypeTitleInResults(BattleType type, string presetName)
    {
        if (!string.IsNullOrEmpty(presetName))
        {
            return AstroLordsLocalization.getValue(presetName);
        }
        return AstroLordsLocalization.getValue(BattleLobbyView.GetBattleModeTitleKey(type, false));
    }

    public static string GetLocalizedBattleTypeDescriptionInResults(BattleType type, string presetName)
    {
        if (!string.IsNullOrEmpty(presetName))
        {
            return AstroLordsLocalization.getValue(presetName + "_DESCRIPTION");
        }
        return AstroLordsLocalization.getValue("ARENA_BATTLE_RESULT_" + Entity.BattleTypeToString(type) + "_DESCRIPTION");
    }

    public static string GetLocalizedTeamTitle(AppGlobalConstants.UserTeam team)
    {
        return AstroLordsLocalization.getValue(team == AppGlobalConstants.UserTeam.Alpha ? "BATTLE_TEAM_BLUE" : "BATTLE_TEAM_RED");
    }
}
