/*
 * A tutorial step that, when it becomes current, opens its URL in the system browser unless
 * StepShowed is already set, then at once reports itself completed to the playing chapter. It is
 * always accessible, and its editor GUI adds a URL field after the base step fields.
 */
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// Opens a web page once per login ("URL"), then moves on.
    /// </summary>
    public class TutorialOpenBrowserStep : TutorialStep
    {
        public const string TypeName = "OpenBrowserStep";

        /// <summary>
        /// Whether the page was opened since the player logged in.
        /// </summary>
        public static bool StepShowed;

        public string URL;

        public TutorialOpenBrowserStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey,
            Advisors onCurrentTipAdvisor, string url, float duration)
            : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
        {
            URL = url;
        }

        public override TutorialStep Clone()
        {
            return new TutorialOpenBrowserStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, URL, Duration);
        }

        public override string DefaultDebugName
        {
            get { return string.Format("Opening {0}", URL); }
        }

        public override bool IsAccessible
        {
            get { return true; }
        }

        public override void OnEditingGUI()
        {
            base.OnEditingGUI();
            GUILayout.BeginHorizontal();
            GUILayout.Label("URL");
            URL = GUILayout.TextField(URL ?? string.Empty);
            GUILayout.EndHorizontal();
        }

        public override void OnBecameCurrentStep()
        {
            base.OnBecameCurrentStep();
            // StepShowed is static, so all instances and clones share it: once any of them opens a
            // page, later ones skip opening. An empty URL opens nothing and leaves the flag unset.
            if (!StepShowed && !string.IsNullOrEmpty(URL))
            {
                StepShowed = true;
                Application.OpenURL(URL);
            }
            // Completes in the same call even when no page was opened, so this step never waits on
            // the player.
            TutorialController.PlayedChapter.OnStepCompleted(this);
        }
    }
}
