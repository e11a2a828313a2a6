/*
 * Shows one item view for each premium service a subclass picks, rebuilding the whole list
 * whenever the player's premium services model notifies a change. OnEnable subscribes to
 * BaseModel.PremiumServices and builds the list, and OnDisable unsubscribes and tears the items
 * down. Between them, the model calls UpdateData, which rebuilds. Subclasses supply the services
 * to show and the names of services to propose.
 */
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Premium
{
    /// <summary>
    /// A tab of the premium window: a view for each service of the tab the player has, and the
    /// names of the services it proposes to buy. It follows the player's services while shown.
    /// </summary>
    public abstract class PremiumServicesTabView : MonoBehaviour, IObserver
    {
        [SerializeField]
        private PremiumServiceActivatedItemView _activatedItemPrefab;

        [SerializeField]
        private UITable _table;

        /// <summary>
        /// Items that Rebuild created. They belong to this tab, and Clear destroys each one.
        /// </summary>
        private readonly List<PremiumServiceActivatedItemView> _shownItems = new List<PremiumServiceActivatedItemView>();

        protected abstract List<string> GetProposedServicesNames();

        protected abstract List<PremiumService> GetShownPremiumServices();

        protected virtual void OnEnable()
        {
            // With no services model, the tab skips subscribing but still builds, and Rebuild then
            // leaves it empty.
            if (BaseModel.PremiumServices != null)
            {
                BaseModel.PremiumServices.AddObserver(this);
            }
            Rebuild();
        }

        protected virtual void OnDisable()
        {
            if (BaseModel.PremiumServices != null)
            {
                BaseModel.PremiumServices.RemoveObserver(this);
            }
            Clear();
        }

        public void UpdateData(IObservable data)
        {
            Rebuild();
        }

        private void Clear()
        {
            foreach (PremiumServiceActivatedItemView item in _shownItems)
            {
                // Each item's own Destroy runs first, then its GameObject is destroyed.
                item.Destroy();
                Destroy(item.gameObject);
            }
            _shownItems.Clear();
        }

        protected virtual void Rebuild()
        {
            // Every rebuild starts from empty, so repeated notifications never stack duplicate
            // items.
            Clear();
            if (_activatedItemPrefab == null || BaseModel.PremiumServices == null)
            {
                return;
            }
            // Without a table, items are parented to the tab itself.
            Transform parent = _table != null ? _table.transform : transform;
            foreach (PremiumService service in GetShownPremiumServices())
            {
                var item = (PremiumServiceActivatedItemView)Instantiate(_activatedItemPrefab);
                item.transform.parent = parent;
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one after reparenting.
                item.transform.localScale = Vector3.one;
                item.Init(service);
                _shownItems.Add(item);
            }
            if (_table != null)
            {
                // The table is laid out once, after all items are added.
                _table.Reposition();
            }
        }
    }
}
