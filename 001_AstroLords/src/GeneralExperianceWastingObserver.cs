/*
 * Warns that a lord is wasting experience: he has earned what his next level needs, but the
 * sciences that level requires are not studied yet, so what he earns now is lost. The hangar asks
 * when another lord is shown; each lord is warned once per login.
 */
using System.Collections.Generic;
using AstroLords.Domain;

public static class GeneralExperianceWastingObserver
{
    private const string AlertKey = "GENERAL_EXPERIENCE_WASTING";

    private static readonly HashSet<long> _warnedLords = new HashSet<long>();

    public static void Init()
    {
        _warnedLords.Clear();
    }

    public static void ShowAlertIfNeeded()
    {
        LordInfo lord = BindingHangarModel.Instance.currentLord;
        if (lord == null || _warnedLords.Contains(lord.Id) || !IsWastingExperience(lord))
        {
            return;
        }
        _warnedLords.Add(lord.Id);
        PopUpController.Instance.showAlertWithMessageKey(AlertKey, lord.name);
    }

    private static bool IsWastingExperience(LordInfo lord)
    {
        LevelConfig nextLevel;
        if (!ConfigLord.LevelDictionary.TryGetValue(lord.level + 1, out nextLevel))
        {
            return false;
        }
        return lord.exp >= nextLevel.Requirements.TotalExperience && lord.LevelupBlockedByScience;
    }
}
