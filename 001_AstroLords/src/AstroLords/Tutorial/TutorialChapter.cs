using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// A chapter of the tutorial: its steps, played one after another from a given one. Each
    /// finished milestone step is saved on the server as the number of the tutorial's steps done so
    /// far (firstStepNumber is the number of the chapter's first step).
    /// </summary>
    public class TutorialChapter
    {
        public readonly string Name;
        private readonly List<TutorialStep> _steps;
        private readonly int _firstStepNumber;
        private int _currentInd = -1;
        private bool _playing;

        public TutorialChapter(string name, List<TutorialStep> steps, int firstStepNumber)
        {
            Name = name;
            _steps = steps;
            _firstStepNumber = firstStepNumber;
        }

        public int StepsCount
        {
            get { return _steps.Count; }
        }

        public TutorialStep CurrentStep
        {
            get { return _playing && _currentInd >= 0 && _currentInd < _steps.Count ? _steps[_currentInd] : null; }
        }

        public bool IsFinished
        {
            get { return _currentInd >= _steps.Count; }
        }

        public void Start(int fromInd)
        {
            _playing = true;
            foreach (TutorialStep step in _steps)
            {
                step.OnTutorialStart();
            }
            MakeCurrent(fromInd);
        }

        public void Stop()
        {
            if (!_playing)
            {
                return;
            }
            _playing = false;
            foreach (TutorialStep step in _steps)
            {
                step.OnTutorialEnd();
            }
        }

        /// <summary>
        /// Moves on when the given step is the current one.
        /// </summary>
        public void OnStepCompleted(TutorialStep step)
        {
            if (!_playing || step != CurrentStep)
            {
                return;
            }
            if (step.IsMilestone && NetworkCommandsProcessor.Instance != null)
            {
                NetworkCommandsProcessor.Instance.SendSetTutorialStep(_firstStepNumber + _currentInd + 1);
            }
            MakeCurrent(_currentInd + 1);
        }

        public void Update()
        {
            TutorialStep step = CurrentStep;
            if (step == null)
            {
                return;
            }
            step.Update();
            if (step.DurationPassed)
            {
                OnStepCompleted(step);
                return;
            }
            TutorialStep next = _currentInd + 1 < _steps.Count ? _steps[_currentInd + 1] : null;
            if (step.IsFacultative && !step.IsAccessible && next != null && next.IsAccessible)
            {
                MakeCurrent(_currentInd + 1);
            }
        }

        /// <summary>
        /// Makes the step of that index current, passing over optional steps that can't be done now.
        /// </summary>
        private void MakeCurrent(int ind)
        {
            _currentInd = ind;
            while (_currentInd < _steps.Count && _steps[_currentInd].IsOptional && !_steps[_currentInd].IsAccessible)
            {
                _currentInd++;
            }
            TutorialStep step = CurrentStep;
            if (step != null)
            {
                step.OnBecameCurrentStep();
            }
        }
    }
}
