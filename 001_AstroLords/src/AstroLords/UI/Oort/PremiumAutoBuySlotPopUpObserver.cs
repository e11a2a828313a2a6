/*
 * A popup observer for a premium auto-purchase slot. On each data change it reads the player's
 * buffed auto-purchase slot limit and shows the premium button only when that limit is 0, then
 * hands the data to listeners on its own GameObject.
 */
using AstroLords.Buffs;
using AstroLords.Configs;
using UnityEngine;

namespace AstroLords.UI.Oort {
    public class PremiumAutoBuySlotPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<PremiumAutobuySlotPopUpData> {
        [SerializeField]
        private GameObject _premiumButton;
        private string marketContainer;
        /// <summary>
        /// The button check only runs once Init has set marketContainer, so data that arrives
        /// before Init is passed to the listeners without changing the button.
        /// </summary>
        public override void Init() {
            base.Init();
            this.marketContainer = "MARKET";
        }

        protected override void DataHasChanged( string key, PremiumAutobuySlotPopUpData data ) {
            base.DataHasChanged( key, data );
            if ( !string.IsNullOrEmpty( this.marketContainer ) ) {
                // A temporary BuffableInt with base value 0 works out the buffed limit for the
                // current player and is destroyed as soon as it has been read.
                BuffableInt buffableInt = new BuffableInt( 0, "MARKET/AUTO_PURCHASE_SLOTS_LIMIT", AstroLords.Player.PlayerModel.CurrPlayer.Id, new PredicatesCollection() );
                this._premiumButton.SetActive( buffableInt.Value == 0 );
                buffableInt.Destroy();
            }
            this.SetValueToListener( data, base.gameObject );
        }
    }
}
