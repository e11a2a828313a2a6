/*
 * Texts of a player's row in the battle results: GetStarbaseName gives the localization key of a
 * starbase kind's title.
 */
public static class BattleResultPlayerView
{
    public static string GetStarbaseName(EntityType starbaseType)
    {
        return string.Format("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(starbaseType));
    }
}
