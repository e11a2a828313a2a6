/*
 * What a lord's experience was earned for: arena fights, mission fights or training (the
 * server's names are read by ConfigLordExperience.ConvertServerStyleToClient).
 */
namespace AstroLords.Domain
{
    public enum ExperienceType
    {
        ArenaWonSurvived,
        ArenaWonNotSurvived,
        ArenaDefeated,
        ArenaKill,
        ArenaDamage,
        ArenaBossLevel1WonDamaged,
        ArenaBossLevel2WonDamaged,
        ArenaBossLevel3WonDamaged,
        ArenaFirstBattleDefault,
        ArenaFirstBattle1,
        ArenaFirstBattle2,
        ArenaFirstBattle3,
        MissiontAtakedWonAndSurvived,
        MissiontAtakedWonAndNotSurvived,
        MissiontAtakedDefeatedAndSurvived,
        MissiontDefenderWonAndSurvived,
        MissiontDefenderWonAndNotSurvived,
        MissiontDefenderDefeatedAndSurvived,
        MissionEnemyExtermination,
        Training
    }
}
