/*
 * Asks the player to confirm spending: the question, the price (a container of entities, or an
 * amount of one currency) and, for an action that takes time, its duration. The answer goes to
 * the callback after the popup is closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AstroLords.Domain;
using UnityEngine;

/// <summary>
/// Each Show overload turns its price into text and hands it to show. show opens the popup through
/// PopUpController, stores the callback on the popup instance and fills whichever labels are
/// assigned. Both buttons lead to respond, which closes the popup before calling back. If the popup
/// cannot be opened, the callback gets false at once, so the caller still receives an answer.
/// </summary>
public class SpendingConfirmationPopup : MonoBehaviour
{
    private const string PopUpName = "General/SpendingConfirmationPopup";

    [SerializeField]
    private UILabel _questionLabel;

    [SerializeField]
    private UILabel _priceLabel;

    [SerializeField]
    private UILabel _durationLabel;

    private Action<bool> _onResponse;

    public static void Show(Action<bool> onResponse, string question, EntityContainer price)
    {
        show(onResponse, question, priceText(price), null);
    }

    /// <summary>
    /// duration is in milliseconds.
    /// </summary>
    public static void Show(Action<bool> onResponse, string question, EntityContainer price, long duration)
    {
        // The milliseconds are formatted by the ToDayHourMinutesSecondsString extension; this
        // duration text is what makes the duration label visible.
        show(onResponse, question, priceText(price), duration.ToDayHourMinutesSecondsString());
    }

    public static void Show(Action<bool> onResponse, string question, long amount, CurrencyType currency)
    {
        // With NONE only the number is shown. Otherwise the localized countable title follows it,
        // e.g. 250 and CREDITS give "250 " plus the title of EntityType.Credits.
        string price = currency == CurrencyType.NONE
            ? amount.ToString()
            : amount + " " + AstroLordsLocalization.GetCountableTitle(currencyEntity(currency));
        show(onResponse, question, price, null);
    }

    private static void show(Action<bool> onResponse, string question, string price, string duration)
    {
        GameObject popUpObject = PopUpController.Instance.showPopUp(PopUpName);
        if (null == popUpObject)
        {
            // The answer counts as a refusal, so whatever waits on the callback is not left
            // hanging.
            if (null != onResponse) onResponse(false);
            return;
        }

        SpendingConfirmationPopup popUp = popUpObject.GetComponent<SpendingConfirmationPopup>();
        popUp._onResponse = onResponse;
        if (null != popUp._questionLabel)
        {
            popUp._questionLabel.text = question;
        }
        if (null != popUp._priceLabel)
        {
            popUp._priceLabel.text = price;
        }
        if (null != popUp._durationLabel)
        {
            popUp._durationLabel.text = duration ?? string.Empty;
            // The duration label is hidden for the overloads that pass no duration, and also
            // emptied so no old text remains.
            popUp._durationLabel.gameObject.SetActive(null != duration);
        }
    }

    private static EntityType currencyEntity(CurrencyType currency)
    {
        switch (currency)
        {
            case CurrencyType.CREDITS:
                return EntityType.Credits;
            case CurrencyType.TRITIUM:
                return EntityType.Tritium;
            // Any currency other than CREDITS and TRITIUM, NONE included, is named as Deuterium.
            default:
                return EntityType.Deuterium;
        }
    }

    private static string priceText(EntityContainer price)
    {
        StringBuilder text = new StringBuilder();
        // A null price shows an empty price label, not an error.
        if (null == price)
        {
            return string.Empty;
        }
        // Entries are joined with ", " in the container's enumeration order, e.g. Credits 100 and
        // Tritium 5 give "100 <title>, 5 <title>".
        foreach (KeyValuePair<EntityType, int> quantity in price.Quantities)
        {
            if (text.Length > 0)
            {
                text.Append(", ");
            }
            text.Append(quantity.Value).Append(' ').Append(AstroLordsLocalization.GetCountableTitle(quantity.Key));
        }
        return text.ToString();
    }

    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnYesPressed()
    {
        respond(true);
    }

    /// <summary>
    /// Triggered from Unity UI
    /// </summary>
    public void OnNoPressed()
    {
        respond(false);
    }

    private void respond(bool confirmed)
    {
        // The callback is taken and cleared before closing, so a second press on either button
        // finds nothing to call; it then runs after the popup is closed.
        Action<bool> onResponse = _onResponse;
        _onResponse = null;
        PopUpController.Instance.closePopup();
        if (null != onResponse)
        {
            onResponse(confirmed);
        }
    }
}
