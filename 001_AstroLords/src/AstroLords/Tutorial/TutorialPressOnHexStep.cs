/*
 * Implements a press-button step for radar hexes. It completes when a clicked hex matches the
 * step's conditions on exploration state, a contained entity type and an optional index. While the
 * step is current, it scans the radar data every half second for a fitting hex, caches it, and
 * writes that hex's index into TutorialButtonName, so the inherited name matching and HexIndex
 * follow the chosen hex. IsAccessible is true only while a hex is cached. The radar click
 * subscription spans OnTutorialStart to OnTutorialEnd, alongside the base class's button
 * subscription.
 */
using System;
using AstroLords.Domain.OortCloud;
using AstroLords.Quests;
using Astrolords.Datatypes;
using AstroLords.UI.Oort;
using UnityEngine;

namespace AstroLords.Tutorial
{
  public class TutorialPressOnHexStep : TutorialPressButtonStep
  {
    /// <summary>
    /// Seconds between rescans in Update. The first scan happens in OnBecameCurrentStep.
    /// </summary>
    private const float SearchHexInterval = 0.5f;
    private RadarSectorInfo _fittingHex;
    private float searchHexRemainingTime = SearchHexInterval;

    public TutorialPressOnHexStep(string name, bool isMilestone, bool isOptional, bool isFacultative, int controlId,
      string controlName, HighlightSettings highlightSettings, string onCurrentTipKey, Advisors onCurrentTipAdvisor,
      float duration, OortEntityType requiredEntity, bool isExplored, bool exploredEnabled)
      : base(name, isMilestone, isOptional, isFacultative, controlId, controlName, highlightSettings, onCurrentTipKey,
        onCurrentTipAdvisor, duration)
    {
      RequiredEntity = requiredEntity;
      IsExplored = isExplored;
      ExploredEnabled = exploredEnabled;
    }

    /// <summary>
    /// Returns -1, meaning any index, when the step name is empty or starts with '-', or when the
    /// button name is not an integer. For example, a button name of "12" gives 12, and "-1" gives
    /// -1.
    /// </summary>
    public int HexIndex
    {
      get
      {
        if (string.IsNullOrEmpty(Name) || Name[0] == '-') return -1;
        int ret;
        if (!int.TryParse(TutorialButtonName, out ret)) return -1;
        return ret;
      }
    }
    public OortEntityType RequiredEntity { get; private set; }
    public bool IsExplored { get; private set; }
    public bool ExploredEnabled { get; private set; }


    public override TutorialStep Clone()
    {
      return new TutorialPressOnHexStep(Name, IsMilestone, IsOptional, IsFacultative, TutorialControlId,
        TutorialButtonName, HighlightSettings, OnCurrentTipKey, OnCurrentTipAdvisor, Duration, RequiredEntity,
        IsExplored, ExploredEnabled);
    }

    public override string DefaultDebugName
    {
      get { return string.Format("Pressing hex"); }
    }

    public override bool IsAccessible
    {
      get { return (_fittingHex != null); }
    }

    private RadarSectorInfo GetFittingHex()
    {
      if (RadarDataObserver.Instance == null || RadarDataObserver.Instance.GetData == null) return null;
      // Skips the scan while the radar's squared scale is below 1. For example, a uniform scale of
      // 0.5 gives 0.75, so no hex is chosen.
      if (RadarDataObserver.Instance.transform.localScale.sqrMagnitude < 1f) return null;

      foreach (var hexModel in RadarDataObserver.Instance.GetData.sectors)
      {
        if (HexFitsStepConditions(hexModel)) return hexModel;
      }
      return null;
    }

    private bool HexFitsStepConditions(RadarSectorInfo hexModel)
    {
      if (ExploredEnabled)
      {
        // A hex that is inspected or still being inspected both count as explored.
        if ((hexModel.inspected || hexModel.inspecting) != IsExplored)
        {
          return false;
        }
      }

      if (RequiredEntity != OortEntityType.UNKNOWN)
      {
        // UNKNOWN disables the entity condition.
        if (!hexModel.containsItem(RequiredEntity)) return false;
      }

      // Because UpdateFittingHex writes the cached hex's index into TutorialButtonName, this check
      // follows that hex once one is chosen. Writing "-1" clears the condition.
      if (HexIndex != -1)
      {
        if (hexModel.index != HexIndex) return false;
      }

      return true;
    }


    private static int tmp1 = -1, tmp2 = -1;
    private static Vector2 _scroll = Vector2.zero;

    public override void OnEditingGUI()
    {
      base.OnEditingGUI();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Hex index = Tutorial control name");
      GUILayout.EndHorizontal();
      
      GUILayout.BeginHorizontal();
      var entityTypes = Enum.GetValues(typeof (OortEntityType)).ToStringArray();
      // Finds the current RequiredEntity's position among the enum names and falls back to 0 if it
      // is not found.
      tmp1 = 0;
      for (int i = 0; i < entityTypes.Length; i++)
      {
        if (entityTypes[i] == RequiredEntity.ToString())
          tmp1 = i;
      }
      tmp1 = DebugPanel.ToolbarMultiline(tmp1, entityTypes, 6);
      RequiredEntity = (OortEntityType) Enum.Parse(typeof (OortEntityType), entityTypes[tmp1]);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      // Packs the two flags into one of three options: ExploredEnabled false gives 2 ("doesnt
      // matter"), explored gives 1, and unexplored gives 0.
      tmp1 = !ExploredEnabled ? 2 : IsExplored ? 1 : 0;
      tmp1 = GUILayout.Toolbar(tmp1, new[] {"unexplored", "explored", "doesnt matter"});
      switch (tmp1)
      {
        case 0:
          ExploredEnabled = true;
          IsExplored = false;
          break;
        case 1:
          ExploredEnabled = true;
          IsExplored = true;
          break;
        case 2:
          // IsExplored is left as is because it is ignored while ExploredEnabled is false.
          ExploredEnabled = false;
          break;
      }
      GUILayout.EndHorizontal();

    }


    private void OnHexPressed(RadarSectorInfo hex)
    {
      // Uses the same conditions as the scan, including the index condition derived from the
      // cached hex.
      if (!HexFitsStepConditions(hex)) return;

      TutorialController.PlayedChapter.OnStepCompleted(this);
    }

    public override void OnTutorialStart()
    {
      base.OnTutorialStart();
      RadarController.OnRadarHexClick += OnHexPressed;
    }

    public override void OnTutorialEnd()
    {
      base.OnTutorialEnd();
      RadarController.OnRadarHexClick -= OnHexPressed;
    }

    public override void OnBecameCurrentStep()
    {
      base.OnBecameCurrentStep();
      // Scans at once instead of waiting for the first interval to pass.
      UpdateFittingHex();
    }

    public override void Update()
    {
      base.Update();
      // Counts down by frame time. On expiry it resets to the full interval and rescans, so scans
      // run roughly every 0.5 seconds.
      searchHexRemainingTime -= Time.deltaTime;
      if (searchHexRemainingTime < 0)
      {
        searchHexRemainingTime = SearchHexInterval;
        UpdateFittingHex();
      }
    }

    private void UpdateFittingHex()
    {
      // A cached hex that still fits is kept, so the target does not switch while it is valid.
      if (_fittingHex != null)
      {
        if (HexFitsStepConditions(_fittingHex)) return;
      }

      _fittingHex = GetFittingHex();
      if (_fittingHex == null)
      {
        // "-1" parses back to -1 in HexIndex, which lifts the index condition for the next scan.
        TutorialButtonName = "-1";
      }
      else
      {
        TutorialButtonName = _fittingHex.index.ToString();
      }
    }
  }
}
