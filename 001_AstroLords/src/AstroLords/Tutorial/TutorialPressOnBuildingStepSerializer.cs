/*
 * Converts a press-on-building step to and from CommandData under the PressOnBuilding type tag.
 * The building type is stored as its name string and the minimum level as an int.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Tutorial
{
  public static class TutorialPressOnBuildingStepSerializer
  {
    public const string TypeName = "PressOnBuilding";

    
    public static TutorialPressOnBuildingStep Deserialize(string name, bool isMilestone, bool isOptional, bool isFacultative,
      string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor, float duration, CommandData data)
    {
      // Reads the type by name, the same form Serialize writes with EntityTypeToName, so the two
      // must stay in step.
      var buildingType = Entity.NameToEntityType(data.GetString("BuildingType"));
      int minLevel = data.GetInt("MinLevel");
      return new TutorialPressOnBuildingStep(name, isMilestone, isOptional, isFacultative,
        onCurrentTipKey, onCurrentTipAdvisor, buildingType, minLevel, duration);
    }

    public static CommandData Serialize(TutorialPressOnBuildingStep step, CommandData data)
    {
      data.SetString("Type", TypeName);
      data.SetString("BuildingType", Entity.EntityTypeToName(step.buildingType));
      data.SetInt("MinLevel", step.minLevel);
      return data;
    }
  }
}
