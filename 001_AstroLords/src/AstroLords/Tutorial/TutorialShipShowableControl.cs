using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// Lets the tutorial hide a battle ship: besides the object set in the prefab, hides the ship's renderers.
    /// </summary>
    public class TutorialShipShowableControl : TutorialShowableControl
    {
        public override void Hide()
        {
            base.Hide();
            SetRenderersEnabled(false);
        }

        public override void Show()
        {
            base.Show();
            SetRenderersEnabled(true);
        }

        private void SetRenderersEnabled(bool enabledState)
        {
            foreach (Renderer shipRenderer in GetComponentsInChildren<Renderer>())
            {
                shipRenderer.enabled = enabledState;
            }
        }
    }
}
