using UnityEngine;

namespace AstroLords.Fractions
{
    /// <summary>
    /// Shows the name of the fraction a player belongs to.
    /// </summary>
    public class FractionConfigView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _nameLabel;

        public void Show(string fractionName)
        {
            if (_nameLabel != null)
                _nameLabel.text = fractionName;
        }
    }
}
