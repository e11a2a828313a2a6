/*
 * Keeps the pointing settings of one tutorial step and draws an IMGUI editor for them;
 * HighlightSettingsSerializer stores these fields, and Tutorial2DArrow.Show takes the arrow
 * direction from them.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// How a step points at its control: the arrow's side and distance, and, when the step
    /// overrides the control's own settings, the highlight's size, shift and shape.
    /// </summary>
    public class HighlightSettings
    {
        /// <summary>
        /// A new settings object points its arrow from the top until the step says otherwise.
        /// </summary>
        public Tutorial2DArrow.ArrowDirection ArrowDirection = Tutorial2DArrow.ArrowDirection.Top;
        public float ArrowShift;
        public bool TutorialControlParamsOverriden;
        public Vector2 HighlightSize;
        public Vector2 HighlightShift;
        public bool HighlightIsRound;

        public void OnEditingGUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Arrow direction");
            // The toolbar's index is cast straight back to the enum, which works because the
            // enum's values run 0 to 3 in the same order as Enum.GetNames lists them.
            ArrowDirection = (Tutorial2DArrow.ArrowDirection)GUILayout.Toolbar((int)ArrowDirection, System.Enum.GetNames(typeof(Tutorial2DArrow.ArrowDirection)));
            GUILayout.Label("Arrow shift");
            // When the text can't be parsed, TryParse writes 0, so an unparsable entry resets the
            // shift to 0.
            float.TryParse(GUILayout.TextField(ArrowShift.ToString()), out ArrowShift);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            TutorialControlParamsOverriden = GUILayout.Toggle(TutorialControlParamsOverriden, "Override highlight");
            // Size, shift and shape are edited only while overriding is on; switching it off keeps
            // their values but hides them.
            if (TutorialControlParamsOverriden)
            {
                GUILayout.Label("Size");
                float.TryParse(GUILayout.TextField(HighlightSize.x.ToString()), out HighlightSize.x);
                float.TryParse(GUILayout.TextField(HighlightSize.y.ToString()), out HighlightSize.y);
                GUILayout.Label("Shift");
                float.TryParse(GUILayout.TextField(HighlightShift.x.ToString()), out HighlightShift.x);
                float.TryParse(GUILayout.TextField(HighlightShift.y.ToString()), out HighlightShift.y);
                HighlightIsRound = GUILayout.Toggle(HighlightIsRound, "Round");
            }
            GUILayout.EndHorizontal();
        }
    }
}
