/*
 * Implements a tutorial step that shows or hides a named object through the hideable-buttons model
 * and completes at once when it becomes current. The change stays in effect until OnTutorialEnd
 * returns the object to its default state. The step is always accessible, and the editor GUI edits
 * the name and the enabled flag.
 */
using AstroLords.Quests;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Tutorial
{
  public class TutorialShowObjectStep : TutorialStep
  {
    public string ShowableName;
    public bool Enabled;

    public TutorialShowObjectStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor,
      string showableName, bool enable, float duration)
      : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
    {
      ShowableName = showableName;
      Enabled = enable;
    }

    public override TutorialStep Clone()
    {
      return new TutorialShowObjectStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, ShowableName, Enabled, Duration);
    }

    public override string DefaultDebugName
    {
      get { return string.Format("Showing tutorial object {0}", ShowableName); }
    }

    public override bool IsAccessible
    {
      get { return true; }
    }

    public override void OnEditingGUI()
    {
      base.OnEditingGUI();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Showable GameObject name");
      ShowableName = GUILayout.TextField(ShowableName);
      
      Enabled = GUILayout.Toggle(Enabled, "Enabled");
      GUILayout.EndHorizontal();
    }

    public override void OnBecameCurrentStep()
    {
      base.OnBecameCurrentStep();
      // Enabled true shows the object and false hides it.
      TutorialHideableButtonsModel.SetShowableShown(ShowableName, Enabled);
      // Completion is immediate, so the step never waits for player input.
      TutorialController.PlayedChapter.OnStepCompleted(this);
    }

    public override void OnTutorialEnd()
    {
      base.OnTutorialEnd();
      // Restores the object's default state at tutorial end, whether or not this step ever ran.
      TutorialHideableButtonsModel.SetShowableDefaultState(ShowableName);
    }
    
  }
}
