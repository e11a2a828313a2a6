/*
 * Keeps the market's product filter header in step with TradeController each frame: it shows the
 * localized "all" label without an icon when the all-products filter is on, otherwise the selected
 * resource's name with its icon. When the left mouse button goes down over an object whose name
 * lacks "Produc", it plays the cached tweener backward.
 */
using LinqTools;
using UnityEngine;

public class ProductSelectionView : MonoBehaviour {
    [SerializeField]
    private UILabel _currSelection;
    [SerializeField]
    private GameObject _currIcon;
    private UITweener tweener;
    private void Start() {
        // Inactive children are included, and only the first UITweener found is kept. Without one,
        // the click handling in Update is skipped.
        UITweener[] componentsInChildren = base.GetComponentsInChildren<UITweener>( true );
        if ( componentsInChildren.Length > 0 ) {
            this.tweener = componentsInChildren.First<UITweener>();
        }
    }

    private void Update() {
        if ( AstroLords.UI.TradeController.Instance.model.IsAllProductFilterEnabled ) {
            this._currIcon.SetActive( false );
            this._currSelection.text = AstroLordsLocalization.getValue( "GAME_BUTTON_ALL" );
        } else {
            this._currIcon.SetActive( true );
            this._currSelection.text = AstroLords.UI.TradeController.Instance.model.selectedResourceLocalizedName;
        }
        // The tweener is played backward only when it exists, the button press is this frame,
        // something is hovered, and that object's name does not contain "Produc".
        if ( AstroInput.GetMouseButtonDown( 0 ) && this.tweener != null && UICamera.hoveredObject != null && !UICamera.hoveredObject.name.Contains( "Produc" ) ) {
            this.tweener.Play( false );
        }
    }
}
