/*
 * Shows a general information popup with a caption and description. It either presents a building
 * type with its icon and glow, or plain text on the alternate panel. Both public Show overloads
 * funnel into the private Show. That method opens the prefab, toggles the two panels depending on
 * whether a type was given, fills the labels and scrolls the panel back to its start.
 */
using UnityEngine;

class GeneralInfoPopup2 : PopupNoParameters
{
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UISprite _glow;
    [SerializeField]
    private UILabel _caption;
    [SerializeField]
    private UILabel _description;

    [SerializeField] private GameObject _buildingParent;
    [SerializeField] private GameObject _mainAdvParent;

    public static void Show(EntityType buildingType)
    {
        // The building's name fills {0} in both localization keys, so each building needs its own
        // title and description entries.
        Show(buildingType,
            AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(buildingType)),
            AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_DESCRIPTION", Entity.EntityTypeToName(buildingType))
            );
    }

    public static void Show(string title, string description)
    {
        Show(EntityType.None, title, description);
    }

    private static void Show(EntityType buildingType, string title, string description)
    {
        var popup = PopUpController.Instance.showPopUp("General/GeneralInfoPopup2").GetComponent<GeneralInfoPopup2>();

        // EntityType.None marks the text-only case. The icon and glow sprites are then left
        // untouched.
        if (buildingType == EntityType.None)
        {
            popup._buildingParent.SetActive(false);
            popup._mainAdvParent.SetActive(true);
        }
        else
        {
            popup._buildingParent.SetActive(true);
            popup._mainAdvParent.SetActive(false);

            popup._icon.spriteName = AtlasManager.GetBuildingPicNameNoGlow(buildingType);
            popup._glow.gameObject.SetActive(AtlasManager.GetBuildingPicGlow(buildingType));
            // Resizes the sprite to the new picture's native size.
            popup._icon.MakePixelPerfect();
        }

        popup._caption.text = title;
        popup._description.text = description;

        // The scroll position is reset so the description starts from the top of the scroll area.
        popup.GetComponentInChildren<UIDraggablePanel>().ResetPosition();
    }

    public void ClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
