/*
 * Plays the tutorial script of the player's version (TutorialConfig.CurrentScript:
 * {"chapters": [{"name", "steps": [{"Type": serializer TypeName, "Name", "IsMilestone",
 * "IsOptional", "IsFacultative", "OnCurrentTipKey", "OnCurrentTipAdvisor" (Advisors name),
 * "Duration", ...the step's own keys}]}]}) from the step after the last saved one (ServerReady's
 * "tutorialStep", the number of steps done). It points the tutorial view at the current step's
 * control while the step can be done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialController
    {
        /// <summary>
        /// Chapters in script order; a chapter's place here decides which saved step numbers belong
        /// to it.
        /// </summary>
        private static readonly List<TutorialChapter> _chapters = new List<TutorialChapter>();
        private static int _chapterInd;
        /// <summary>
        /// The step the arrow currently points at, so the arrow is not shown again every frame for
        /// the same step.
        /// </summary>
        private static TutorialStep _pointedStep;

        public static TutorialChapter PlayedChapter { get; private set; }

        public static bool IsPlaying
        {
            get { return PlayedChapter != null; }
        }

        public static void OnLogin()
        {
            // Stops anything still playing from an earlier session before the chapters are
            // rebuilt.
            EndTutorial(false);
            _chapters.Clear();
            CommandData script = TutorialConfig.Instance != null ? TutorialConfig.Instance.CurrentScript : null;
            ArrayList chapters = script != null ? script.GetArray("chapters", null) : null;
            // Running total of steps so far, given to each chapter as the number of its first
            // step; chapters of 3 and 5 steps start at 0 and 3.
            int stepNumber = 0;
            if (chapters != null)
            {
                foreach (CommandData chapterData in chapters)
                {
                    List<TutorialStep> steps = ReadSteps(chapterData);
                    _chapters.Add(new TutorialChapter(chapterData.GetString("name", string.Empty), steps, stepNumber));
                    stepNumber += steps.Count;
                }
            }
            CommandData serverReady = LoginClient.ServerReadyData;
            // Without server data, or without "tutorialStep", the tutorial starts from its first
            // step.
            int doneSteps = serverReady != null ? serverReady.GetInt("tutorialStep", 0) : 0;
            StartFrom(doneSteps);
        }

        public static void OnLogout()
        {
            EndTutorial(false);
            _chapters.Clear();
        }

        /// <summary>
        /// Stops the tutorial; with saveProgress the whole tutorial is saved as done.
        /// </summary>
        public static void EndTutorial(bool saveProgress)
        {
            if (PlayedChapter != null)
            {
                PlayedChapter.Stop();
                PlayedChapter = null;
            }
            HidePointer();
            // The sent count is the total of all chapters' steps, which StartFrom reads on the
            // next login as everything done, so nothing plays then.
            if (saveProgress && NetworkCommandsProcessor.Instance != null)
            {
                int total = 0;
                foreach (TutorialChapter chapter in _chapters)
                {
                    total += chapter.StepsCount;
                }
                NetworkCommandsProcessor.Instance.SendSetTutorialStep(total);
            }
        }

        public static void Update()
        {
            if (PlayedChapter == null)
            {
                return;
            }
            PlayedChapter.Update();
            // A finished chapter is stopped and the next one starts from its first step; a chapter
            // with no steps finishes on its first Update.
            if (PlayedChapter.IsFinished)
            {
                PlayedChapter.Stop();
                _chapterInd++;
                PlayedChapter = null;
                // The pointer of the old chapter's step is cleared before the next chapter begins.
                HidePointer();
                if (_chapterInd < _chapters.Count)
                {
                    PlayedChapter = _chapters[_chapterInd];
                    PlayedChapter.Start(0);
                }
                // No pointer update on the frame a chapter changes; the next frame points at the
                // new step.
                return;
            }
            UpdatePointer(PlayedChapter.CurrentStep);
        }

        private static void StartFrom(int doneSteps)
        {
            int stepNumber = 0;
            for (int i = 0; i < _chapters.Count; i++)
            {
                TutorialChapter chapter = _chapters[i];
                // The first chapter whose range holds doneSteps is chosen; with chapters of 3 and
                // 5 steps, doneSteps 4 picks the second chapter (3 to 7) and starts it at index 1.
                if (doneSteps < stepNumber + chapter.StepsCount)
                {
                    _chapterInd = i;
                    PlayedChapter = chapter;
                    // A negative count starts the chapter at its first step.
                    chapter.Start(Math.Max(0, doneSteps - stepNumber));
                    return;
                }
                stepNumber += chapter.StepsCount;
            }
            // All steps already done: nothing plays, and Update keeps returning at once.
            _chapterInd = _chapters.Count;
        }

        /// <summary>
        /// Points at the control of a press-button step while it can be pressed.
        /// </summary>
        private static void UpdatePointer(TutorialStep step)
        {
            TutorialView view = TutorialView.Instance;
            if (view == null)
            {
                return;
            }
            TutorialPressButtonStep pressStep = step as TutorialPressButtonStep;
            // Only press-button steps that can be done now get the arrow; any other current step
            // removes it.
            bool shouldPoint = pressStep != null && pressStep.IsAccessible;
            if (!shouldPoint)
            {
                if (_pointedStep != null)
                {
                    HidePointer();
                }
                return;
            }
            // The arrow is shown again when the step changes or when the view's arrow was hidden
            // elsewhere.
            if (_pointedStep == step && view.ArrowShown)
            {
                return;
            }
            _pointedStep = step;
            // A step without its own settings points from the top and uses the control's own size
            // and shape.
            view.ShowArrow(pressStep.TutorialControlId, pressStep.TutorialButtonName, pressStep.HighlightSettings ?? new HighlightSettings());
        }

        private static void HidePointer()
        {
            // Clearing this makes the next accessible step show the arrow again.
            _pointedStep = null;
            if (TutorialView.Instance != null)
            {
                TutorialView.Instance.HideArrowAndFinger();
            }
        }

        private static List<TutorialStep> ReadSteps(CommandData chapterData)
        {
            List<TutorialStep> steps = new List<TutorialStep>();
            // A chapter without "steps" is kept with no steps and is finished as soon as it
            // starts.
            ArrayList stepsData = chapterData.GetArray("steps", null);
            if (stepsData == null)
            {
                return steps;
            }
            foreach (CommandData stepData in stepsData)
            {
                TutorialStep step = ReadStep(stepData);
                // Steps of unknown type are left out, and they don't count in the chapter's
                // StepsCount, so saved step numbers count only the steps that were read.
                if (step != null)
                {
                    steps.Add(step);
                }
            }
            return steps;
        }

        private static TutorialStep ReadStep(CommandData data)
        {
            string name = data.GetString("Name", string.Empty);
            bool isMilestone = data.GetBool("IsMilestone", false);
            bool isOptional = data.GetBool("IsOptional", false);
            bool isFacultative = data.GetBool("IsFacultative", false);
            string tipKey = data.GetString("OnCurrentTipKey", string.Empty);
            // The advisor name is matched without regard to case; an unknown name makes Enum.Parse
            // throw, and a missing key means Advisors.ALL.
            Advisors advisor = data.ContainsKey("OnCurrentTipAdvisor")
                ? (Advisors)Enum.Parse(typeof(Advisors), data.GetString("OnCurrentTipAdvisor"), true)
                : Advisors.ALL;
            // -1 is the value used when the script gives no duration.
            float duration = data.GetFloat("Duration", -1f);
            string type = data.GetString("Type", string.Empty);
            // The common fields are read above; each step type's serializer reads the step's own
            // keys from the same data.
            switch (type)
            {
                case TutorialPressButtonStepSerializer.TypeName:
                    return TutorialPressButtonStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, tipKey, advisor, duration, data);
                case TutorialPressOnHexStepSerializer.TypeName:
                    return TutorialPressOnHexStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, tipKey, advisor, duration, data);
                case TutorialPressOnBuildingStepSerializer.TypeName:
                    return TutorialPressOnBuildingStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, tipKey, advisor, duration, data);
                case TutorialSendCommandStepSerializer.TypeName:
                    return TutorialSendCommandStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, tipKey, advisor, duration, data);
                case TutorialShowObjectStepSerializer.TypeName:
                    return TutorialShowObjectStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, tipKey, advisor, duration, data);
                // The browser step has no serializer and reads its "URL" directly here.
                case TutorialOpenBrowserStep.TypeName:
                    return new TutorialOpenBrowserStep(name, isMilestone, isOptional, isFacultative, tipKey, advisor, data.GetString("URL", string.Empty), duration);
                case TutorialShowPopupStepSerializer.TypeName:
                    return TutorialShowPopupStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, tipKey, advisor, duration, data);
                default:
                    // The step is logged and skipped instead of stopping the whole script from
                    // loading.
                    Debug.LogWarning("Unknown tutorial step type '" + type + "'");
                    return null;
            }
        }
    }
}
