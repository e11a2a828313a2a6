/*
 * One row of the upgrade popup: a value of the building now and after the upgrade, with its icon.
 */
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class ParameterUpgradeView : MonoBehaviour
    {
        /// <summary>
        /// An immutable bundle of everything one row shows, built by the caller before Init.
        /// </summary>
        public class Data
        {
            public readonly string Name;
            public readonly string CurrentValue;
            public readonly string NextValue;
            public readonly Color CurrentValueColor;
            public readonly Color NextValueColor;
            public readonly string SpriteName;
            public readonly string AtlasName;

            /// <summary>
            /// atlasName is optional; left null or empty, the icon keeps the atlas it already has.
            /// </summary>
            public Data(string name, string currentValue, string nextValue, Color currentValueColor, Color nextValueColor,
                string spriteName, string atlasName = null)
            {
                Name = name;
                CurrentValue = currentValue;
                NextValue = nextValue;
                CurrentValueColor = currentValueColor;
                NextValueColor = nextValueColor;
                SpriteName = spriteName;
                AtlasName = atlasName;
            }
        }

        [SerializeField] private UILabel _name;
        [SerializeField] private UILabel _currentValue;
        [SerializeField] private UILabel _nextValue;
        [SerializeField] private UISprite _icon;

        public void Init(Data data)
        {
            _name.text = data.Name;
            _currentValue.text = data.CurrentValue;
            _currentValue.color = data.CurrentValueColor;
            _nextValue.text = data.NextValue;
            // When the current and next texts are equal, the next value takes the current colour,
            // so an unchanged value is not highlighted. For example, "100" and "100" both use
            // CurrentValueColor, while "100" and "120" show 120 in NextValueColor. The comparison
            // is on the strings, so "100" and "100.0" count as different.
            _nextValue.color = data.CurrentValue == data.NextValue ? data.CurrentValueColor : data.NextValueColor;
            if (!string.IsNullOrEmpty(data.AtlasName))
            {
                _icon.atlas = AtlasManager.GetAtlasByName(data.AtlasName);
            }
            // Set after the atlas so the sprite name is looked up in the atlas just chosen.
            _icon.spriteName = data.SpriteName;
        }
    }
}
