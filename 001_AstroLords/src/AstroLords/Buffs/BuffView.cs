/*
 * Fills one NGUI row for a single buff: its title, value text, an icon chosen by the buff's full
 * predicate, and optionally the name of its source and the source's owner. Every label and the
 * sprite are optional, and missing serialized references are skipped, so prefabs that lack some of
 * these widgets can use the same component.
 */
using AstroLords.Domain.Account;
using UnityEngine;

namespace AstroLords.Buffs
{
    public class BuffView : MonoBehaviour
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _source;
        [SerializeField] private UILabel _sourceOwner;
        [SerializeField] private UILabel _value;
        [SerializeField] private UISprite _ico;

        public void Show(BuffConfig buff, BuffableDescriptor buffSource)
        {
            if (_title != null)
            {
                _title.text = buff.LocalizedTitle;
            }
            if (_value != null)
            {
                _value.text = buff.GetBuffValue;
            }
            if (_ico != null)
            {
                _ico.spriteName = AtlasManager.GetBuffPredicatePictureName(buff.FullPredicate);
            }
            if (_source != null)
            {
                // With no source, both source labels are blanked rather than left as they are, so
                // a row filled earlier with a source does not keep that text.
                if (buffSource != null)
                {
                    _source.text = buffSource.localizedName;    
                }
                else
                {
                    _source.text = string.Empty;
                }                
            }
            if (_sourceOwner != null)
            {
                if (buffSource != null)
                {
                    _sourceOwner.text = buffSource.secondLocalizedName;
                }
                else
                {
                    _sourceOwner.text = string.Empty;
                }
            }
        }

        public void Show(BuffConfig buff)
        {
            Show(buff, null);
        }
	}
}
