/*
 * Shows one purchasable product row and starts its purchase on request. Setting Product fills the
 * description, price and deuterium labels, and setting Index picks the icon; each setter redraws
 * only when its value changes.
 */
using UnityEngine;
using AstroLords.Configs;

public class IAPItemView : MonoBehaviour
{    
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private UILabel _price;
    [SerializeField]
    private UILabel _deuterium;
    [SerializeField]
    private UISprite _icon;
    
    private IAPProduct _product;
    private int _index;
    
    public IAPProduct Product {
        get {
            return _product;
        }
        set {
            if (_product != value) {
                _product = value;
                UpdateView ();
            }
        }
    }

    void UpdateView ()
    {
        _description.text = _product.description;
        _price.text = _product.formattedPrice;
        // The deuterium amount comes from the config, looked up by product id, not from the store
        // data.
        _deuterium.text = ConfigController.Instance.getConfig<ConfigMobileInApp>().GetDeuteriumAmount(_product.productId).ToString();
    }
    
    public int Index
    {
        get {
            return _index;
        }
        set {
            if(_index != value)
            {
                _index = value;
                SetImage ();
            }
        }
    }
    void SetImage ()
    {
        // Index 0 selects sprite DeuteriumIco1, and index 2 selects DeuteriumIco3.
        _icon.spriteName = "DeuteriumIco" + (_index + 1);
        _icon.MakePixelPerfect();
    }
    
    public virtual void OnManageClicked()
    {
        Debug.Log("OnManageClicked");
        // Passes the product id to the controller, which runs the whole purchase flow.
        IAPController.MakePurchase(_product.productId);
    }
    
}
