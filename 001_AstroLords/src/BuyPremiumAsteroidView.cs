/*
 * The popup that changes a base's asteroid into one of the premium asteroids of its kind (main or
 * secondary): it previews each variant and sends the change (ChangeAsteroidType, {"baseId",
 * "type"}), after which the bases are synced.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Player;
using Astrolords.Datatypes;
using UnityEngine;

public class BuyPremiumAsteroidView : MonoBehaviour
{
    private const string PopupName = "Base/BuyPremiumAsteroid";
    private const string PreviewPopupName = "Base/PremiumAsteroidPreview";

    /// <summary>
    /// The order of each family sets the order in which the popup steps through the variants.
    /// </summary>
    private static readonly BasesConfig.BaseType[] MainPremiumTypes =
    {
        BasesConfig.BaseType.MAIN_PREMIUM_1, BasesConfig.BaseType.MAIN_PREMIUM_2, BasesConfig.BaseType.MAIN_PREMIUM_3
    };

    private static readonly BasesConfig.BaseType[] SecondaryPremiumTypes =
    {
        BasesConfig.BaseType.SECONDARY_PREMIUM_1, BasesConfig.BaseType.SECONDARY_PREMIUM_2, BasesConfig.BaseType.SECONDARY_PREMIUM_3
    };

    [SerializeField] private Transform _asteroidParent;
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private GameObject _buyButton;

    private readonly List<BasesConfig.BaseType> _variants = new List<BasesConfig.BaseType>();
    private int _shownVariant;
    private BaseAsteroid _shownAsteroid;

    /// <summary>
    /// The premium asteroids of the type's kind that the base could change to.
    /// </summary>
    public static List<BasesConfig.BaseType> GetPremiumAsteroidVariants(BasesConfig.BaseType type)
    {
        var variants = new List<BasesConfig.BaseType>();
        BasesConfig.BaseType[] family;
        switch (type)
        {
            // The default main asteroid belongs to the main family, and secondary types 1 to 3 to
            // the secondary family.
            case BasesConfig.BaseType.MAIN_DEFAULT:
            case BasesConfig.BaseType.MAIN_PREMIUM_1:
            case BasesConfig.BaseType.MAIN_PREMIUM_2:
            case BasesConfig.BaseType.MAIN_PREMIUM_3:
                family = MainPremiumTypes;
                break;
            case BasesConfig.BaseType.SECONDARY_1:
            case BasesConfig.BaseType.SECONDARY_2:
            case BasesConfig.BaseType.SECONDARY_3:
            case BasesConfig.BaseType.SECONDARY_PREMIUM_1:
            case BasesConfig.BaseType.SECONDARY_PREMIUM_2:
            case BasesConfig.BaseType.SECONDARY_PREMIUM_3:
                family = SecondaryPremiumTypes;
                break;
            default:
                // Types outside both families give an empty list, which hides the buy button.
                return variants;
        }
        foreach (BasesConfig.BaseType variant in family)
        {
            // The base's current type is left out. MAIN_PREMIUM_2 gives MAIN_PREMIUM_1 and
            // MAIN_PREMIUM_3, while MAIN_DEFAULT gives all three main variants.
            if (variant != type)
            {
                variants.Add(variant);
            }
        }
        return variants;
    }

    public static int GetPremiumAsteroidVariantsCount(BasesConfig.BaseType type)
    {
        // Builds the full list on each call just to count it.
        return GetPremiumAsteroidVariants(type).Count;
    }

    public static void Show()
    {
        GameObject popup = PopUpController.Instance.showPopUp(PopupName);
        // The popup prefab must carry this component, and the variants come from the base shown
        // when the popup opens.
        popup.GetComponent<BuyPremiumAsteroidView>().Init(GetPremiumAsteroidVariants(BaseView2.ShownBase.Type), true);
    }

    public static void ShowPreviewAsteroidPopup(BasesConfig.BaseType type)
    {
        GameObject popup = PopUpController.Instance.showPopUp(PreviewPopupName);
        // A preview shows only the given type, with the buy button hidden.
        popup.GetComponent<BuyPremiumAsteroidView>().Init(new List<BasesConfig.BaseType> { type }, false);
    }

    private void Init(List<BasesConfig.BaseType> variants, bool canBuy)
    {
        _variants.Clear();
        _variants.AddRange(variants);
        // Each Init starts again at the first variant.
        _shownVariant = 0;
        if (_buyButton != null)
        {
            _buyButton.SetActive(canBuy && _variants.Count > 0);
        }
        ShowVariant();
    }

    private void ShowVariant()
    {
        // The previous model is destroyed before the next one is built, so only one asteroid lives
        // under the parent.
        if (_shownAsteroid != null)
        {
            Destroy(_shownAsteroid.gameObject);
            _shownAsteroid = null;
        }
        // With no variants the popup shows no model, and the title keeps its prefab text.
        if (_variants.Count == 0)
        {
            return;
        }
        BasesConfig.BaseType type = _variants[_shownVariant];
        _titleLabel.text = AstroLordsLocalization.getFormat("Asteroids_{0}_title", type);
        _shownAsteroid = CommonResourceContainer.CreateAsteroidInstance(type, true);
        // Placed at the parent's origin with unit scale; without a parent it stays where it was
        // created.
        if (_shownAsteroid != null && _asteroidParent != null)
        {
            _shownAsteroid.transform.parent = _asteroidParent;
            _shownAsteroid.transform.localPosition = Vector3.zero;
            _shownAsteroid.transform.localScale = Vector3.one;
        }
    }

    public void OnNextPressed()
    {
        if (_variants.Count > 0)
        {
            // Wraps forward: with two variants, index 1 goes to 0.
            _shownVariant = (_shownVariant + 1) % _variants.Count;
            ShowVariant();
        }
    }

    public void OnPreviousPressed()
    {
        if (_variants.Count > 0)
        {
            // Adding the count before subtracting keeps the modulo from going negative: index 0 of
            // 3 gives (0 + 3 - 1) % 3 = 2.
            _shownVariant = (_shownVariant + _variants.Count - 1) % _variants.Count;
            ShowVariant();
        }
    }

    public void OnBuyPressed()
    {
        if (_variants.Count == 0)
        {
            return;
        }
        CommandData commandData = new CommandData(ServerCommand.ChangeAsteroidType);
        // The base id is read when Buy is pressed, not when the popup opened.
        commandData.SetLong("baseId", BaseView2.ShownBaseId);
        commandData.SetInt("type", (int)_variants[_shownVariant]);
        // The waiting popup stays up until the response arrives, and is hidden whichever way the
        // request ends.
        WaitingTimerPopup.Show();
        NetworkCommandsProcessor.SendToServer(commandData, (CommandData responseData, CommandData requestData) =>
        {
            WaitingTimerPopup.Hide();
            // On an error the popup stays open for another try. On success the bases are synced
            // before the popup closes.
            if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
            {
                SyncCommand.Send();
                PopUpController.Instance.closePopup();
            }
        });
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    private void OnDestroy()
    {
        // Also removes a model that was never parented under the popup, which happens when no
        // asteroid parent is set.
        if (_shownAsteroid != null)
        {
            Destroy(_shownAsteroid.gameObject);
        }
    }
}
