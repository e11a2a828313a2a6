/*
 * Implements a tutorial step that opens a tutorial popup of a chosen type with title and text
 * keys, then completes immediately. When a game controller exists, the popup is deferred until
 * popups are initialised. Otherwise it is shown at once. The step is always accessible, and the
 * editor GUI picks the type from a toolbar and edits both keys.
 */
using AstroLords.Quests;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Tutorial
{
  public class TutorialShowPopupStep : TutorialStep
  {
    /// <summary>
    /// Values double as toolbar indexes in OnEditingGUI, so their order must match the label array
    /// there. They are serialized by name.
    /// </summary>
    public enum TutorialPopupType
    {
      AsteroidName = 0,
      Advisor = 1,
      Introduce = 2,
      History = 3,
      BattleTips = 4,
    }

    public TutorialPopupType PopupType;
    public string TitleKey;
    public string TextKey;

    public TutorialShowPopupStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor,
      TutorialPopupType popupType, string titleKey, string textKey, float duration)
      : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
    {
      PopupType = popupType;
      TitleKey = titleKey;
      TextKey = textKey;
    }

    public override TutorialStep Clone()
    {
      return new TutorialShowPopupStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, PopupType, TitleKey, TextKey, Duration);
    }

    public override string DefaultDebugName
    {
      get { return string.Format("Popup {0}", PopupType.ToString()); }
    }

    public override bool IsAccessible
    {
      get { return true; }
    }

    public override void OnEditingGUI()
    {
      base.OnEditingGUI();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Popup type");
      int popupInd = (int)PopupType;
      // Toolbar index i maps to enum value i. For example, "HistoryTutorialPopup" at index 3 gives
      // History.
      popupInd = GUILayout.Toolbar(popupInd, new[] {"AsteroidTutorialPopup", "MainTutorialPopup", "IntroduceTutorialPopupNew", "HistoryTutorialPopup", "BattleTips"});
      PopupType = (TutorialPopupType)popupInd;
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Title key");
      TitleKey = GUILayout.TextField(TitleKey);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Text key");
      TextKey = GUILayout.TextField(TextKey);
      GUILayout.EndHorizontal();
    }


    public override void OnBecameCurrentStep()
    {
      base.OnBecameCurrentStep();
      if (GameController.Instance != null)
      {
        GameController.Instance.WaitForPopupsInitedAndCall(()=>
        {
          TutorialPopupView.Show(PopupType, TitleKey, TextKey);
        });
      }
      else
      {
        TutorialPopupView.Show(PopupType, TitleKey, TextKey);
      }

      // Runs before a deferred popup appears, so the chapter can advance while the popup is still
      // pending.
      TutorialController.PlayedChapter.OnStepCompleted(this);
    }
  }
}
