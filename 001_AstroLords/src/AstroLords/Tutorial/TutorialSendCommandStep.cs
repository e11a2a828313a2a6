/*
 * Implements a tutorial step that sends a server command built from JSON as soon as it becomes
 * current, and completes when the send callback fires. Before sending, DoCommandSubstitution
 * rewrites placeholder keys in the parsed data into live values taken from the current player and
 * quest models. The step is always accessible, and its editor GUI exposes the raw JSON.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Tutorial
{
  public class TutorialSendCommandStep : TutorialStep
  {
    public string CommandJson = string.Empty;
    /// <summary>
    /// Set once sending starts. Clone resets it, so every copy starts unsent.
    /// </summary>
    private bool _commandIsSending = false;

    public TutorialSendCommandStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
                                   string onCurrentTipKey, Advisors onCurrentTipAdvisor, string commandJson, float duration)
    : base (name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
    {
      CommandJson = commandJson;
    }
    
    public override string DefaultDebugName
    {
      get { return string.Format("Sending command {0}", CommandJson); }
    }

    public override bool IsAccessible
    {
      get { return true; }
    }


    public override TutorialStep Clone()
    {
      // MemberwiseClone copies every field, including CommandJson, before the flag is reset.
      var clone = (TutorialSendCommandStep)MemberwiseClone();
      clone._commandIsSending = false;
      return clone;
    }


    public override void OnEditingGUI()
    {
      base.OnEditingGUI();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Command json");
      CommandJson = GUILayout.TextField(CommandJson);
      GUILayout.EndHorizontal();
    }


    public override void OnBecameCurrentStep()
    {
      base.OnBecameCurrentStep();

      var data = CommandDataConverter.FromJsonStringToCommandData(CommandJson, "parsing json from TutorialSendCommandStep");

      DoCommandSubstitution(data);

      NetworkCommandsProcessor.SendToServer(data, OnCommandSent);

      _commandIsSending = true;
    }

    private void OnCommandSent(CommandData responseData, CommandData requestData)
    {
      // Completes regardless of the response content. Neither argument is read.
      TutorialController.PlayedChapter.OnStepCompleted(this);
    }

    /// <summary>
    /// Each key named Source_To_target names a lookup input and the key to write the result under.
    /// For example, {"LordInd_To_lordId": 0} adds lordId set to the Id of the general at index 0.
    /// Placeholder keys stay in the data. A failed lookup leaves its target unset, except for the
    /// entity count, which is always written.
    /// </summary>
    private void DoCommandSubstitution(CommandData data)
    {
      LordInfo lord = null;
      if (data.ContainsKey("LordInd_To_lordId"))
      {
        int generalInd = data.GetInt("LordInd_To_lordId");
        lord = PlayerModel.CurrPlayer.GetGeneralByInd(generalInd);
        if (lord != null)
        {
          data.SetLong("lordId", lord.Id);
        }
      }

      // Stays -1 when no base key is given or no base is found, and is then passed as is to
      // EntitiesCount below.
      long baseId = -1;
      if (data.ContainsKey("BaseInd_To_baseId"))
      {
        int baseInd = data.GetInt("BaseInd_To_baseId");
        baseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(baseInd);
        if (baseId != -1)
        {
          data.SetLong("baseId", baseId);
        }
      }
      
      if (data.ContainsKey("QuestName_To_id"))
      {
        string questName = data.GetString("QuestName_To_id");
        QuestModel quest = QuestsModel.Instance.GetQuestByName(questName, false);
        if (quest != null)
        {
          long qid = quest.Id;
          if (qid != -1)
          {
            data.SetLong("id", qid);
          }
        }
      }
      
      if (data.ContainsKey("QuestBattle_To_battleId"))
      {
        string questName = data.GetString("QuestBattle_To_battleId");
        QuestModel quest = QuestsModel.Instance.GetQuestByName(questName, false);
        if (quest != null)
        {
          string bid = quest.BattleId;
          if (!string.IsNullOrEmpty(bid))
          {
            data.SetString("battleId", bid);
          }
        }
      }

      // Depends on the lord resolved above. Without a LordInd_To_lordId key, or when that lord is
      // not found, quantity is not written.
      if (data.ContainsKey("ShellsQuantityInSlot_To_quantity"))
      {
        int weaponsSlotNum = data.GetInt("ShellsQuantityInSlot_To_quantity");
        if (lord != null)
        {
          int weaponsQuantity = lord.ship.GetWeaponQuantity(weaponsSlotNum);
          data.SetInt("quantity", weaponsQuantity);
        }
      }

      if (data.ContainsKey("EntitiesQuantityOnBase_To_value"))
      {
        EntityType entityType = Entity.NameToEntityType(data.GetString("EntitiesQuantityOnBase_To_value"));
        // Uses baseId from above, which is -1 when no base was given or found.
        int count = PlayerModel.CurrPlayer.EntitiesCount(entityType, baseId);
        data.SetInt("value", count);
      }
    }
  }
}
