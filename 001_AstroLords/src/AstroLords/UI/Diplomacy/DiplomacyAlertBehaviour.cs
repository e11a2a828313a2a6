/*
 * Keeps a pair of diplomacy alert badges in step with the diplomacy service: one shows the count
 * of aggressions, the other the count of union offers. Each badge is hidden when its count is
 * zero. The component listens to the static DiplomacyService.OnDiplomacyChange event only while it
 * is enabled. It refreshes once on enable, and each refresh ends by re-laying out the table that
 * holds the badges.
 */
using AstroLords.Premium;
using AstroLords.Services;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.UI.Diplomacy
{
    public class DiplomacyAlertBehaviour : MonoBehaviour
    {
        [SerializeField] private UILabel _alliancesCountLabel;
        [SerializeField] private UILabel _agressionsCountLabel;
        [SerializeField] private GameObject _alliancesAlertParent;
        [SerializeField] private GameObject _agressionAlertParent;
        [SerializeField] UITable _table;

        /// <summary>
        /// Both badges start hidden so nothing stale shows before the first refresh. The immediate
        /// call fills them at once instead of waiting for the next change event.
        /// </summary>
        public void OnEnable()
        {
            _alliancesAlertParent.SetActive(false);
            _agressionAlertParent.SetActive(false);

            DiplomacyService.OnDiplomacyChange += OnDiplomacyChange;
            OnDiplomacyChange();
        }

        /// <summary>
        /// The event is static, so the handler is detached here to stop a disabled badge from
        /// reacting to later diplomacy changes.
        /// </summary>
        public void OnDisable()
        {
            DiplomacyService.OnDiplomacyChange -= OnDiplomacyChange;
        }

        /// <summary>
        /// When the service instance or its aggression list is missing, the counts are left as they
        /// are and only the table is repositioned. A badge's parent is toggled only when its label
        /// exists.
        /// </summary>
        void OnDiplomacyChange()
        {
            if(BaseService<DiplomacyService>.instance != null && BaseService<DiplomacyService>.instance.agressions != null)
            {
                if(_agressionsCountLabel != null)
                {
                    _agressionsCountLabel.text = BaseService<DiplomacyService>.instance.agressions.Count.ToString();

                    if(_agressionAlertParent != null)
                        _agressionAlertParent.SetActive(BaseService<DiplomacyService>.instance.agressions.Count != 0);
                }

                if(_alliancesCountLabel != null)
                {
                    int count = BaseService<DiplomacyService>.instance.unionOffers.Count;
                    _alliancesCountLabel.text = count.ToString();

                    if(_alliancesAlertParent != null)
                        _alliancesAlertParent.SetActive(count != 0);
                }
            }

            // Re-laying out the table after badges are shown or hidden keeps visible badges packed
            // together.
            if(_table != null)
            {
                _table.Reposition();
            }
        }
    }
}
