/*
 * Converts the popup step to and from CommandData under the ShowPopup type tag. The popup type is
 * stored by enum name and the two keys under Title and Text.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
  public static class TutorialShowPopupStepSerializer
  {
    public const string TypeName = "ShowPopup";
    
    public static TutorialShowPopupStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
      string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
    {
      string title = data.GetString("Title");
      string text = data.GetString("Text");
      // Enum.Parse throws for a name that is not a TutorialPopupType member. Because the type is
      // stored by name, renaming members breaks saved data but reordering them does not.
      TutorialShowPopupStep.TutorialPopupType type =
        (TutorialShowPopupStep.TutorialPopupType) Enum.Parse(typeof (TutorialShowPopupStep.TutorialPopupType), data.GetString("PopupType"));
      
      return new TutorialShowPopupStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, type,
        title, text, duration);
    }

    public static CommandData Serialize(TutorialShowPopupStep step, CommandData data)
    {
      data.SetString("Type", TypeName);
      data.SetString("Title", step.TitleKey);
      data.SetString("Text", step.TextKey);
      data.SetString("PopupType", step.PopupType.ToString());
      return data; 
    }
  }
}
