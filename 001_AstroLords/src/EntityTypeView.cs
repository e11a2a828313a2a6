/*
 * Fills a product title, icon and weapon bubble icon for an EntityType and opens its info popup on
 * click. Each widget left unassigned is skipped.
 */
using UnityEngine;

public class EntityTypeView : MonoBehaviour
{
    [SerializeField]
    private UILabel _productTitle;

    [SerializeField]
    private UISprite _productIco;

    [SerializeField]
    private UISprite _productWeaponBubbleIco;

    private EntityType _entityType;


    /// <summary>
    /// Stores the type so OnClick can show it later, so this must run before OnClick.
    /// </summary>
    public void Init(EntityType type)
    {
        _entityType = type;

        if (_productTitle != null)
        {
            _productTitle.text = AstroLordsLocalization.GetCountableTitle(type);
        }

        if (_productIco != null)
        {
            _productIco.spriteName = AtlasManager.GetEntityPicName(type, true);
        }

        if (_productWeaponBubbleIco != null)
        {
            // Only Shell-category types show the weapon bubble; every other category hides it.
            if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
            {
                _productWeaponBubbleIco.spriteName = AtlasManager.GetWeaponBubblePicName(type);
                _productWeaponBubbleIco.gameObject.SetActive(true);
            }
            else
            {
                _productWeaponBubbleIco.gameObject.SetActive(false);
            }
        }
    }

    public void OnClick()
    {
        InfoPopups.Show(_entityType);
    }
}
