/*
 * Reads and writes the hex step by layering its own keys over the press-button record. Serialize
 * first writes the button fields through the press-button serializer and then overwrites Type with
 * PressOnHexStep, so the order of those calls matters. Optional keys encode defaults by their
 * absence: no RequiredEntity means UNKNOWN, and no IsExplored means the exploration state does not
 * matter.
 */
using System;
using AstroLords.Domain.OortCloud;
using AstroLords.Quests;
using Astrolords.Datatypes;

namespace AstroLords.Tutorial
{
  public static class TutorialPressOnHexStepSerializer
  {
    public const string TypeName = "PressOnHexStep";
    
    public static TutorialPressOnHexStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration,
      CommandData data)
    {
      var requiredEntity = OortEntityType.UNKNOWN;
      if (data.ContainsKey("RequiredEntity"))
      {
        // Enum.Parse throws for a name that is not a member of OortEntityType.
        requiredEntity = (OortEntityType)Enum.Parse(typeof (OortEntityType), data.GetString("RequiredEntity"));
      }
      
      bool exploredEnabled = false, isExplored = false;
      if (data.ContainsKey("IsExplored"))
      {
        // The key's presence alone turns the exploration check on. Its value chooses explored or
        // unexplored.
        exploredEnabled = true;
        isExplored = data.GetBool("IsExplored");
      }

      int controlId;
      string controlName;
      HighlightSettings highlightSettings;
      TutorialPressButtonStepSerializer.DeserializePressButtonParams(data, out controlId, out controlName, out highlightSettings);
      
      return new TutorialPressOnHexStep(name, isMilestone, isOptional, isFacultative, controlId, controlName, highlightSettings,
        onCurrentTipKey, onCurrentTipAdvisor, duration, requiredEntity, isExplored, exploredEnabled);
    }


    public static CommandData Serialize(TutorialPressOnHexStep step, CommandData data)
    {
      // Must come before the Type write below, because the button serializer also sets Type.
      data = TutorialPressButtonStepSerializer.Serialize(step, data);
      data.SetString("Type", TypeName);
      if (step.RequiredEntity != OortEntityType.UNKNOWN)
      {
        data.SetString("RequiredEntity", step.RequiredEntity.ToString());
      }
      if (step.ExploredEnabled)
      {
        data.SetBool("IsExplored", step.IsExplored);
      }
      
      return data;
    }
  }
}
