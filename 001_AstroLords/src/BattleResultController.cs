/*
 * Shows the results of finished battles (FinishBattle 2118, and the results of replays) one at a
 * time: results wait in a stack until no result window is open, then the newest is shown in the
 * window for its battle type. UpdateResources adds the player's winnings to a base once for the
 * result on screen; replays add nothing.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class BattleResultController
{
    private const string TeamWindowPopup = "Battle/BattleResultWindow";
    private const string DeathMatchWindowPopup = "Battle/BattleResultWindowDM";
    private const string BossFightWindowPopup = "Battle/BattleResultWindowBF";

    private readonly List<CommandData> _results = new List<CommandData>();
    private GameObject _shownWindow;
    private CommandData _shownResult;
    private bool _resourcesAdded;

    public static BattleResultController Instance { get; private set; }

    public static void Create()
    {
        if (Instance == null)
        {
            Instance = new BattleResultController();
        }
    }

    public static void Destroy()
    {
        Instance = null;
    }

    public void FinishBattleResponse(CommandData data)
    {
        if (data == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.GetError(data)))
        {
            Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.ShowErrorIfExists(data);
            return;
        }
        _results.Add(data);
        UpdateShowingBattleResultsFromStack();
    }

    private bool WindowShown
    {
        get { return _shownWindow != null && _shownWindow.activeInHierarchy; }
    }

    public void UpdateShowingBattleResultsFromStack()
    {
        if (WindowShown || _results.Count == 0 || PopUpController.Instance == null)
        {
            return;
        }

        CommandData result = _results[_results.Count - 1];
        _results.RemoveAt(_results.Count - 1);

        _shownResult = result;
        _resourcesAdded = false;
        _shownWindow = PopUpController.Instance.showPopUpWithData(GetWindowPopup(result), result);
    }

    private static string GetWindowPopup(CommandData result)
    {
        switch ((BattleType)result.GetInt("type", (int)BattleType.Unknown))
        {
            case BattleType.DeathMatch:
                return DeathMatchWindowPopup;
            case BattleType.BossFight:
                return BossFightWindowPopup;
            default:
                return TeamWindowPopup;
        }
    }

    public void UpdateResources(EntityContainer resources, long baseId)
    {
        if (resources == null || _resourcesAdded || _shownResult == null || PlayerModel.CurrPlayer == null)
        {
            return;
        }
        if (_shownResult.GetBool("isReplay", false))
        {
            return;
        }
        _resourcesAdded = true;
        resources.AddToPlayer(baseId, PlayerModel.CurrPlayer.Id);
    }
}
