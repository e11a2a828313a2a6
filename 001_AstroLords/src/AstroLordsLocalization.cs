/*
 * Looks up the game's texts by key in the client language (see Localization). A key that has no
 * text is answered with the key itself, so texts that are already localized, or built by the
 * caller, can be passed through unchanged. The format variants build the key from a pattern, as in
 * getFormat("lords_{0}_title", name).
 */
using System.Text.RegularExpressions;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using UnityEngine;

public static class AstroLordsLocalization
{
    private static readonly Regex KeyReference = new Regex(@"\{key:([^}]+)\}");

    public static string getValue(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return key ?? string.Empty;
        }

        string text;
        if (Localization.Current.TryGetText(key, out text))
        {
            return text;
        }

        if (AppGlobalConstants.SHOW_MISSING_LOCALIZATION_KEYS)
        {
            Debug.LogWarning("No localization for key " + key);
        }
        return key;
    }

    public static bool KeyExists(string key)
    {
        string text;
        return !string.IsNullOrEmpty(key) && Localization.Current.TryGetText(key, out text);
    }

    /// <summary>
    /// The text whose key is keyFormat filled with args.
    /// </summary>
    public static string getFormat(string keyFormat, params object[] args)
    {
        return getValue(formatKey(keyFormat, args));
    }

    /// <summary>
    /// The sprite name kept in the localization under the key keyFormat filled with args.
    /// </summary>
    public static string getImageFormat(string keyFormat, params object[] args)
    {
        return getValue(formatKey(keyFormat, args));
    }

    /// <summary>
    /// Replaces each {key:KEY} in text with the text of KEY; the rest is left as it is.
    /// </summary>
    public static string insertFormattedText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text ?? string.Empty;
        }
        return KeyReference.Replace(text, match => getValue(match.Groups[1].Value));
    }

    /// <summary>
    /// Title of a countable entity: a resource, shell or other stored item.
    /// </summary>
    public static string GetCountableTitle(EntityType type)
    {
        return getFormat("weapons_{0}_TITLE", Entity.EntityTypeToName(type));
    }

    public static string GetBuildingTitle(EntityType buildingType)
    {
        return getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(buildingType));
    }

    public static string GetWeaponCategoryName(WeaponCategory category)
    {
        return getFormat("GAME_WEAPON_CATEGORY_{0}", category);
    }

    /// <summary>
    /// A buff is shown unless the description of its predicate is the "not localized" mark.
    /// </summary>
    public static bool BuffIsVisible(string predicate)
    {
        string description = getFormat("predicate_{0}_description", predicate);
        return !string.Equals(description, AppGlobalConstants.NotLocalizedBuff, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Takes the texts again in AppGlobalVariables.ClientLanguage.
    /// </summary>
    public static void updateLanguage()
    {
        Localization.InitLocalizationInstance();
    }

    private static string formatKey(string keyFormat, object[] args)
    {
        if (string.IsNullOrEmpty(keyFormat) || null == args || args.Length == 0)
        {
            return keyFormat;
        }
        return string.Format(keyFormat, args);
    }
}
