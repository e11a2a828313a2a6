/*
 * The popup that explains a buffable value: the title and description of its predicate, and the
 * shown player's buffs that can act on it, each with its source, and their total.
 */
using System.Collections.Generic;
using AstroLords.Buildings.View;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buffs
{
    public class BuffableInfoPopupView : MonoBehaviour
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;
        [SerializeField] private BuffsView _buffs;

        public static void Show(string predicate)
        {
            // Opens the prefab through PopUpController and fills it at once. The prefab must carry
            // this component.
            var popup = PopUpController.Instance.showPopUp("General/BuffableInfoPopup").GetComponent<BuffableInfoPopupView>();
            popup.Init(predicate);
        }

        private void Init(string predicate)
        {
            // Either label may be unset in the prefab, and it is then skipped.
            if (_title != null)
            {
                _title.text = BuffConfig.GetLocalizedTitle(predicate);
            }
            if (_description != null)
            {
                _description.text = BuffConfig.GetLocalizedDescription(predicate);
            }

            // A buff built from the predicate with no macro values. It serves only as the filter
            // passed to IntersectionExists.
            var filter = new Buff(new BuffConfig(predicate), new Dictionary<BuffConfig.MacrosPredicate, long>());
            var pairs = new List<BuffConfigAndDescriptorPair>();
            // With no shown player, the list stays empty and is still shown.
            if (BaseView2.ShownPlayer != null)
            {
                foreach (Buff buff in BaseView2.ShownPlayer.Buffs.GetBuffs())
                {
                    if (buff.IntersectionExists(filter))
                    {
                        // Each matching buff is listed with the source that grants it, so the view
                        // can show both.
                        pairs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
                    }
                }
            }
            _buffs.Show(pairs, null);
        }

        public void OnClosePressed()
        {
            // Closes through PopUpController.
            PopUpController.Instance.closePopup();
        }
    }
}
