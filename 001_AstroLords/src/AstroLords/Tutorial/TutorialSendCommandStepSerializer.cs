/*
 * Stores the send-command step as its raw JSON string under CommandJson, together with the
 * SendCommandStep type tag. Substitution happens only at run time, so the saved JSON keeps its
 * placeholder keys.
 */
using Astrolords.Datatypes;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
  public static class TutorialSendCommandStepSerializer
  {
    public const string TypeName = "SendCommandStep";
    
    public static TutorialSendCommandStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
      string onCurrentTipKey, Advisors onCurrentTipAdvisor, float duration, CommandData data)
    {
      // Passed to the step unparsed. Parsing waits until the step becomes current.
      string commandJson = data.GetString("CommandJson");
      
      return new TutorialSendCommandStep(name, isMilestone, isOptional, isFacultative,
        onCurrentTipKey, onCurrentTipAdvisor, commandJson, duration);
    }


    public static CommandData Serialize(TutorialSendCommandStep step, CommandData data)
    {
      data.SetString("CommandJson", step.CommandJson);
      data.SetString("Type", TypeName);      
      return data;
    }
  }
}
