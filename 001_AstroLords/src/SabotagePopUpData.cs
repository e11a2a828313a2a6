/*
 * Precomputes the figures for the sabotage popup of one enemy base from the spies there and
 * MissionConfig. spiesAfter is the configured loss factor times the spy count, truncated. Each
 * sabotage percentage is its multiplier times spiesAfter times 100, rounded, made positive and
 * capped at maxSabotage expressed in percent. Every value is readonly once the constructor
 * finishes.
 */
using System;
using AstroLords.Configs;
using AstroLords.Domain.Diplomacy;

public class SabotagePopUpData
{
    public readonly WarBaseInfo destinationBaseInfo;
    public readonly string userName;
    public readonly int mySpies;
    public readonly int spiesAfter;
    public readonly int accessLevel;
    
    public readonly int habitatPercanteg;
    public readonly int productionPercanteg;
    public readonly int repairPercanteg;
    public readonly int mineralsPercanteg;

    public SabotagePopUpData(string userName,
                             WarBaseInfo destinationBaseInfo,
                             int spiesOnEnemyBase,
                             int accessLevel)
    {
        this.userName = userName;
        this.destinationBaseInfo = destinationBaseInfo;

        mySpies = spiesOnEnemyBase;
        // The cast truncates: 7 spies times 0.5 is 3.5, which gives 3.
        spiesAfter = (int)(ConfigController.Instance.getConfig<MissionConfig>().spiesLossInPercentage * mySpies);
        // The stored level is one below the one passed in, but never below zero, so 0 and 1 both
        // become 0.
        this.accessLevel = Math.Max(0, accessLevel - 1);

        // The cap is in whole percent: a maxSabotage of 0.3 gives 30.
        var maxSabotage = (int)Math.Round(ConfigController.Instance.getConfig<MissionConfig>().maxSabotage * 100f);

        // Example: a multiplier of 0.02 with spiesAfter 5 gives round(10) = 10, under a cap of 30.
        // A multiplier of 0.1 gives 50, which is capped to 30. A sabotage type missing from the
        // map throws.
        habitatPercanteg = (int)Math.Round(ConfigController.Instance
                                       .getConfig<MissionConfig>()
                                       .sabotageMultiplierMap[SabotageType.HABITAT] * spiesAfter * 100f);
        // Abs runs before the cap, so a negative multiplier yields the same percentage as a
        // positive one.
        habitatPercanteg = Math.Min(Math.Abs(habitatPercanteg), maxSabotage);

        productionPercanteg = (int)Math.Round(ConfigController.Instance
                                          .getConfig<MissionConfig>()
                                          .sabotageMultiplierMap[SabotageType.SHELL_PRODUCTION] * spiesAfter * 100f);
        productionPercanteg = Math.Min(Math.Abs(productionPercanteg), maxSabotage);

        repairPercanteg = (int)Math.Round(ConfigController.Instance
                                      .getConfig<MissionConfig>()
                                      .sabotageMultiplierMap[SabotageType.STARBASE_REPAIR] * spiesAfter * 100f);
        repairPercanteg = Math.Min(Math.Abs(repairPercanteg), maxSabotage);

        mineralsPercanteg = (int)Math.Round(ConfigController.Instance
                                        .getConfig<MissionConfig>()
                                        .sabotageMultiplierMap[SabotageType.MINERALS_PRODUCTION] * spiesAfter * 100f);
        mineralsPercanteg = Math.Min(Math.Abs(mineralsPercanteg), maxSabotage);
    }
}
