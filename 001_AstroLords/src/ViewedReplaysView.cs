/*
 * Marks which replays have been viewed, using a view-tracking base class. On enable it waits one
 * frame and then asks the profile service for the current player's battle replays. The ids of the
 * recently finished replays are set as the ids being viewed and reported as the replays that
 * currently exist.
 */
using System.Collections.Generic;
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class ViewedReplaysView : ViewedEntityView
{
    protected override void OnEnable()
    {
        base.OnEnable();

        // The request runs on the next frame, after the base OnEnable has finished.
        MonoBehaviourInstance.ExecuteAtNextFrame(delegate
        {
            AppService.ProfileService.GetBattleRepeats(PlayerModel.CurrPlayer.Name).
                AddResponder(new Responder<ProfileGetBattleRepeatsCommandResponse>(OnGetBattleRepeatesResponse, null));
        });
    }

    private void OnGetBattleRepeatesResponse(ProfileGetBattleRepeatsCommandResponse response)
    {
        List<string> ids = new List<string>();
        foreach (RepeatInfo repeat in response.recentlyFinishedRepeats)
        {
            ids.Add(repeat.id);
        }
        
        SetViewingEntityId(ids);
        // Reporting the current ids lets the controller know which replays exist now.
        ViewedEntitiesController.SetExistingEntities(ViewedEntitiesModel.ViewedEntityType.Replay, ids);
    }
}
