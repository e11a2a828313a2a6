/*
 * Converts the show-object step to and from CommandData under the TutorialShowObjectStep type tag.
 * The object name is stored with its enabled flag.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
  public static class TutorialShowObjectStepSerializer
  {
    public const string TypeName = "TutorialShowObjectStep";
    
    public static TutorialShowObjectStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                                     string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
    {
      // The object name is kept under HideableName rather than ShowableName, and both Serialize
      // and Deserialize use that same key.
      string showableName = data.GetString("HideableName");
      bool enabled = data.GetBool("Enabled");

      return new TutorialShowObjectStep(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, showableName, enabled, duration);
    }

    public static CommandData Serialize(TutorialShowObjectStep step, CommandData data)
    {
      data.SetString("HideableName", step.ShowableName);
      data.SetBool("Enabled", step.Enabled);
      data.SetString("Type", TypeName);
      return data;
    }
  }
}
