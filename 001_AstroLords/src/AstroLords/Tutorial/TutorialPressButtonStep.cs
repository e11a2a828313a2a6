/*
 * Implements a tutorial step that completes when a specific UI control is pressed. OnTutorialStart
 * subscribes to the controls model's button-pressed event and OnTutorialEnd unsubscribes, so the
 * two calls must be paired. Each press is matched against the control id and, if one is set, the
 * button name before the played chapter is told the step is done. IsAccessible asks the same model
 * for the control and reports whether it is clickable. OnEditingGUI edits the id, the name and the
 * highlight settings in place.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Tutorial
{
  public class TutorialPressButtonStep : TutorialStep
  {
    public HighlightSettings HighlightSettings;

    /// <summary>
    /// Backing field kept separate so the editor can pass it by ref to the numeric text field.
    /// </summary>
    protected int _tutorialControlId;
    /// <summary>
    /// Empty means any control with the matching id completes the step. A non-empty value must
    /// equal the pressed name exactly.
    /// </summary>
    public string TutorialButtonName = string.Empty;
    
    public TutorialPressButtonStep(string name, bool isMilestone, bool isOptional, bool isFacultative, int controlId,
                                   string controlName, HighlightSettings highlightSettings, string onCurrentTipKey,
                                   Quests.Advisors onCurrentTipAdvisor, float duration)
    : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
    {
      TutorialControlId = controlId;
      TutorialButtonName = controlName;
      HighlightSettings = highlightSettings;
    }


    public int TutorialControlId
    {
      get { return _tutorialControlId; }
      set { _tutorialControlId = value; }
    }


    public override TutorialStep Clone()
    {
      return new TutorialPressButtonStep(Name, IsMilestone, IsOptional, IsFacultative, TutorialControlId, TutorialButtonName,
        HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, Duration);
    }

    public override string DefaultDebugName
    {
      get { return string.Format("Pressing {0} button", TutorialControlId); }
    }

    public override bool IsAccessible
    {
      get
      {
        // A control the model cannot find makes the step inaccessible instead of failing.
        TutorialControl control = TutorialControlsModel.Instance.GetControl(TutorialControlId, TutorialButtonName);
        if (control == null) return false;
        return control.IsClickable;
      }
    }

    public override void OnEditingGUI()
    {
      base.OnEditingGUI();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Button id");

      DebugPanel.NumericTextField(ref _tutorialControlId);

      GUILayout.Label("Button name");
      // Replaces null with empty before the text field is drawn, so the field always gets a
      // string.
      if (TutorialButtonName == null) TutorialButtonName = string.Empty;
      TutorialButtonName = GUILayout.TextField(TutorialButtonName);
      GUILayout.EndHorizontal();

      HighlightSettings.OnEditingGUI();
    }

    protected virtual void OnButtonControlPressed(int id, string name)
    {
      if (id == TutorialControlId)
      {
        // For example, with id 5 and an empty name, any press reporting id 5 completes the step.
        // With name "ok", only a press of (5, "ok") completes it.
        if (string.IsNullOrEmpty(TutorialButtonName) || TutorialButtonName == name)
        {
          TutorialController.PlayedChapter.OnStepCompleted(this);
        }
      }
    }

    public override void OnTutorialStart()
    {
      base.OnTutorialStart();
      TutorialControlsModel.Instance.OnButtonPressedEvent += OnButtonControlPressed;
    }

    public override void OnTutorialEnd()
    {
      base.OnTutorialEnd();
      TutorialControlsModel.Instance.OnButtonPressedEvent -= OnButtonControlPressed;
    }
  }
}
