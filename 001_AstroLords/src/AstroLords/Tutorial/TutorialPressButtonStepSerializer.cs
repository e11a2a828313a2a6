/*
 * Reads and writes the press-button parameters of a tutorial step to a CommandData key store and
 * tags the record with its type name. DeserializePressButtonParams is shared with the hex-step
 * serializer, so changing its key fallbacks affects both step kinds. Serialization writes only the
 * TutorialControl keys. Reading also accepts the Dragged keys as a fallback when the
 * TutorialControl keys are absent.
 */
using Astrolords.Datatypes;

namespace AstroLords.Tutorial
{
  public static class TutorialPressButtonStepSerializer
  {
    public const string TypeName = "PressButtonStep";
    
    public static void DeserializePressButtonParams(CommandData data, out int controlId, out string controlName, out HighlightSettings highlightSettings)
    {
      if (data.ContainsKey("TutorialControlId"))
      {
        // TutorialControlId takes precedence. DraggedControlId is read only when it is missing.
        controlId = data.GetInt("TutorialControlId");
      }
      else
      {
        controlId = data.GetInt("DraggedControlId");
      }
      // Defaults to empty, meaning any control with the id matches, when neither name key is
      // present.
      controlName = string.Empty;
      if (data.ContainsKey("TutorialControlName"))
      {
        controlName = data.GetString("TutorialControlName");
      }
      else if (data.ContainsKey("DraggedControlName"))
      {
        controlName = data.GetString("DraggedControlName");
      }
      highlightSettings = HighlightSettingsSerializer.Deserialize(data);
    }


    public static TutorialPressButtonStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
      string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor, float duration, CommandData data)
    {
      int controlId;
      string controlName;
      HighlightSettings highlightSettings;
      
      DeserializePressButtonParams(data, out controlId, out controlName, out highlightSettings);

      return new TutorialPressButtonStep(name, isMilestone, isOptional, isFacultative,
        controlId, controlName, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor, duration);
    }

    public static CommandData Serialize(TutorialPressButtonStep step, CommandData data)
    {
      data.SetString("Type", TypeName);

      data.SetInt("TutorialControlId", step.TutorialControlId);
      // An empty name is left out, and deserialization turns the missing key back into an empty
      // string, so a round trip keeps the "any name" meaning.
      if (!string.IsNullOrEmpty(step.TutorialButtonName))
      {
        data.SetString("TutorialControlName", step.TutorialButtonName);
      }
      HighlightSettingsSerializer.Serialize(step.HighlightSettings, data);

      return data;
    }
  }
}
