/*
 * The texts of the client language, taken from the downloaded localization configs. One instance
 * holds them; InitLocalizationInstance makes it for AppGlobalVariables.ClientLanguage, and it is
 * made again when the language changes or when the set of loaded localization configs does (they
 * are downloaded after login and cleared on logout). Keys are matched in any letter case.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using UnityEngine;

public sealed class Localization
{
    private static Localization _current;

    private readonly string _language;
    private readonly int _loadedTablesCount;
    private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    private Localization(string language)
    {
        _language = language;
        _loadedTablesCount = ConfigController.Instance.LocalizationConfigs.Count;
        foreach (KeyValuePair<string, string> text in ConfigController.Instance.GetLocalizationTexts(language))
        {
            _texts[text.Key] = text.Value;
        }

        if (AppGlobalConstants.SHOW_ADDED_LOCALIZATION_KEYS)
        {
            Debug.Log(string.Format("Localization {0}: {1} texts from {2} tables", language, _texts.Count, _loadedTablesCount));
        }
    }

    public static void InitLocalizationInstance()
    {
        _current = new Localization(AppGlobalVariables.ClientLanguage);
    }

    internal static Localization Current
    {
        get
        {
            if (null == _current || _current._language != AppGlobalVariables.ClientLanguage
                || _current._loadedTablesCount != ConfigController.Instance.LocalizationConfigs.Count)
            {
                InitLocalizationInstance();
            }
            return _current;
        }
    }

    internal bool TryGetText(string key, out string text)
    {
        return _texts.TryGetValue(key, out text);
    }
}
