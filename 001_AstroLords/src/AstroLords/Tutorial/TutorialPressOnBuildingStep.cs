/*
 * Implements a tutorial step that completes when the player clicks a building of a given type
 * whose level is at least a minimum. It listens to the base client's building-clicked event
 * between OnTutorialStart and OnTutorialEnd and looks the clicked id up in the base currently
 * shown. IsAccessible requires the "base" scene and at least one qualifying building, found by
 * GetTargetBuilding. The editor GUI edits the type by its name and the minimum level.
 */
using AstroLords.Base.Buildings;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Tutorial
{
  public class TutorialPressOnBuildingStep : TutorialStep
  {
    public EntityType buildingType;
    public int minLevel;

    public TutorialPressOnBuildingStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
      string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor, EntityType buildingType, int minLevel,
      float duration)
      : base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
    {
      this.buildingType = buildingType;
      this.minLevel = minLevel;
    }

    public override TutorialStep Clone()
    {
      return new TutorialPressOnBuildingStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey,
        OnCurrentTipAdvisor, buildingType, minLevel, Duration);
    }

    public override string DefaultDebugName
    {
      get { return string.Format("Press on building {0} lvl {1}", Entity.EntityTypeToName(buildingType), minLevel); }
    }

    public override bool IsAccessible
    {
      get
      {
        if (Scene.CurrentScene != "base") return false;
        if (GetTargetBuilding() == null) return false;
        return true;
      }
    }

    /// <summary>
    /// Returns the first building of the type in list order with Level &gt;= minLevel, or null if
    /// there is none. For example, with minLevel 3 and levels [1, 4, 5], it returns the level-4
    /// building.
    /// </summary>
    public IReadonlyBuildingModel GetTargetBuilding()
    {
      var list = BaseView2.ShownBase.GetBuildingsByType(buildingType);

      foreach (var building in list)
      {
        if (building.Level >= minLevel)
          return building;
      }

      return null;
    }


    public override void OnEditingGUI()
    {
      base.OnEditingGUI();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Building type");
      string inputText = GUILayout.TextField(Entity.EntityTypeToName(buildingType));

      // A name that maps to no type gives None and leaves buildingType unchanged, so partly typed
      // text does not erase the current value.
      EntityType typeID = Entity.NameToEntityType(inputText);
      if (typeID != EntityType.None)
      {
        buildingType = typeID;
      }
      GUILayout.EndHorizontal();


      GUILayout.BeginHorizontal();
      GUILayout.Label("Building lvl");
      DebugPanel.NumericTextField(ref minLevel);
      GUILayout.EndHorizontal();
    }


    private void OnBuildingPressed(long buildingId)
    {
      var building = BaseView2.ShownBase.GetBuildingById(buildingId);
      // Type and level are checked here because the event reports any clicked building's id, not
      // only qualifying ones.
      if (building.BuildingType == buildingType && building.Level >= minLevel)
      {
        TutorialController.PlayedChapter.OnStepCompleted(this);
      }
    }

    public override void OnTutorialStart()
    {
      base.OnTutorialStart();
      BaseClient.OnBuildingClicked += OnBuildingPressed;
    }

    public override void OnTutorialEnd()
    {
      base.OnTutorialEnd();
      BaseClient.OnBuildingClicked -= OnBuildingPressed;
    }
  }
}
