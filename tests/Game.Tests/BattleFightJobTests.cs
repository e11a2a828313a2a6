using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Astrolords.Datatypes;
using AstroLords.Commands;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using Arena;
using Battle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Battles on the stand-in's data: the fight scene's scripts placed as the scene holds them, the StartBattle push
// and the replies read from the server stand-in's data files, as the stand-in answers them.
[Collection("Engine")]
public class BattleFightJobTests : IDisposable
{
    /// <summary>
    /// Every command the client sends, in send order; it is filled only after LogIn, so nothing
    /// sent during login is in it. Answer and the asserts take the last request of a command from
    /// it, so a request sent over several frames must be waited for before it is read.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();
    private readonly ITestOutputHelper _out;

    /// <summary>
    /// The edit adds a lords array just before "bases" only when ServerReady holds no "lords", so
    /// "...\"bases\"..." becomes "...\"lords\": [{...lordId 1...}], \"bases\"...". Lord 1 starts at
    /// exp 0 with 10 minibots, and later asserts expect lordId 1 in the requests.
    /// </summary>
    public BattleFightJobTests(ITestOutputHelper output)
    {
        _out = output;
        // Subscribed before LogIn, so the engine's messages during login also reach the test
        // output; Dispose removes it.
        StandInEngine.LogMessage += Log;
        // The lord of the battle (lordId 1), where ServerReady.json holds no lords yet.
        BaseLogin.LogIn(json => json.Contains("\"lords\"") ? json : json.Replace("\"bases\"", "\"lords\": [{ \"lordId\": 1, \"exp\": 0, \"type\": \"LORD\", \"level\": 1, \"name\": \"Rex\", \"freeSkillPoints\": 0, " +
            "\"skills\": {}, \"officers\": { \"capacity\": 1, \"data\": [] }, \"artifacts\": { \"capacity\": 1, \"data\": [] }, \"improves\": { \"capacity\": 1, \"data\": [] }, " +
            "\"ship\": { \"type\": 4, \"minibots\": 10, \"weapons\": [] }, \"position\": { \"type\": 1, \"baseId\": 1 } }], \"bases\""));
        DLC.Instance.Init(); // as LoginController does at login
        // Set after login and DLC init, so only the test's own traffic is recorded.
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    /// <summary>
    /// Writes each engine message to the xUnit output, adding the stack trace only for exceptions
    /// and errors.
    /// </summary>
    private void Log(string message, string stack, LogType type)
    {
        // Any exception from writing the output is caught and the message dropped, so a log line
        // never throws back into the engine.
        try { _out.WriteLine(type + ": " + message + (type == LogType.Exception || type == LogType.Error ? "\n" + stack : "")); } catch { }
    }

    /// <summary>
    /// Unhooks the log and the send hook before LogOut, so nothing logged or sent while logging out
    /// reaches this test.
    /// </summary>
    public void Dispose()
    {
        StandInEngine.LogMessage -= Log;
        NetworkCommandsProcessor.onCommandSent = null;
        BaseLogin.LogOut();
    }

    // The stand-in's answer to the last request of a command.
    private bool Answer(ServerCommand cmd)
    {
        // When no request of the command was sent, nothing is answered and false is returned,
        // which lets a test assert that a request was made.
        CommandData request = _sent.Last(cmd);
        if (request != null) BaseLogin.Answer(request);
        return request != null;
    }

    private bool RunUntilSent(ServerCommand cmd)
    {
        // Runs the engine until any request of the command has been sent, giving up at the limit
        // of 5 passed to RunUntil; the result is what callers assert.
        return StandInEngine.RunUntil(() => _sent.Any(c => c.GetServerCommand() == cmd), 5f);
    }

    // The fight's data is the stand-in's answer, or the given one.
    private void EnterFromPush(string battleData = null)
    {
        // Order matters: the battle data request is only waited for after the config is answered.
        // The sync request is answered without its own wait, and before the battle data, by which
        // point it has been sent.
        BaseLogin.Push("StartBattle");
        Assert.True(RunUntilSent(ServerCommand.GetBattleConfig));
        Answer(ServerCommand.GetBattleConfig);
        Assert.True(RunUntilSent(ServerCommand.GetBattleData));
        Answer(ServerCommand.BattleSyncronize);
        if (battleData == null) Answer(ServerCommand.GetBattleData);
        else BaseLogin.Answer(_sent.Last(ServerCommand.GetBattleData), battleData);
        // The client asks to awake only after it has taken in the battle data, which makes this
        // the point where the fight is set up.
        Assert.True(RunUntilSent(ServerCommand.PlayerReadyToAwakeBattle));
    }

    [Fact]
    public void TheStartBattlePushEntersTheBattleAndTheAwakePushStartsIt()
    {
        EnterFromPush();
        // Taken before answering, since the answer is what the asserts then check against.
        CommandData ready = _sent.Last(ServerCommand.PlayerReadyToAwakeBattle);
        Answer(ServerCommand.PlayerReadyToAwakeBattle);

        Assert.Equal("battle-1", ready.GetString("battleId"));
        Assert.Equal(1, ready.GetLong("lordId"));
        Assert.Equal(2, BattleInstance.Instance.shipManager.ShipsAlive.Count);
        Assert.Equal("PILOT", BattleInstance.CurrentShip.ShownShipName);
        Assert.Single(BattleClient.Instance.asteroidManager.Asteroids);
        // PreAwaken holds as soon as the awake answer is taken in, while Awaken needs further
        // frames, so it is checked last with RunUntil.
        Assert.True(BattleClient.Instance.PreAwaken);
        Assert.InRange(AppGlobalVariables.ServerTick, 1800000000000, 1800000060000); // the battle clock of the config and the sync
        Assert.True(StandInEngine.RunUntil(() => BattleClient.Awaken, 5f));
    }

    [Fact]
    public void AShipWhoseNameHoldsASingleSeparatorIsSetUpInTheFightLikeAnyOtherShip()
    {
        // Only the enemy's name changes. The shown name is the upper-cased name, so "Space-Cadet"
        // becomes "SPACE-CADET", as the own ship shows "PILOT".
        EnterFromPush(BaseLogin.DataFile("GetBattleData").Replace("\"ENEMY\"", "\"Space-Cadet\""));

        Assert.Equal(2, BattleInstance.Instance.shipManager.ShipsAlive.Count);
        Assert.Equal("SPACE-CADET", BattleInstance.Instance.shipManager.GetShip(2).ShownShipName);
    }

    /// <summary>
    /// Enters and answers the awake request, then waits until the fight runs; the tests that act
    /// inside a running battle start here.
    /// </summary>
    private void EnterAndAwake()
    {
        EnterFromPush();
        Answer(ServerCommand.PlayerReadyToAwakeBattle);
        Assert.True(StandInEngine.RunUntil(() => BattleClient.Awaken, 5f));
    }

    [Fact]
    public void AShotDraggedFromAWeaponSlotGoesToTheServerAndTheDamageEventItAnswersHitsTheEnemy()
    {
        EnterAndAwake();
        ShipBase enemy = BattleInstance.Instance.shipManager.GetShip(2);
        // Slot 1's collider under the weapon slot parent "001"; the press must be over it for the
        // drag to pick the slot.
        Collider slot = ShipControllingGUI.InstanceWithWeaponSlots.transform.Find("_weaponSlotsParent/001/_colliders0").GetComponent<Collider>();

        // The mouse pressed over slot 1's collider (NGUI's hover), dragged off the interface to a point of the field, released.
        UICamera.hoveredObject = slot.gameObject;
        // Set together with hoveredObject, so the press reads as being over the slot's collider.
        UICamera.lastHit = new RaycastHit { collider = slot };
        StandInEngine.SetMouseButton(0, true);
        // Two frames let the press be read; the slot index asserted below shows the drag has
        // picked slot 1.
        StandInEngine.RunFrames(2, 0.02f);
        Assert.Equal(1, ShipControllingGUI.SelectedSlotIndex);
        // Hover is cleared so that the release lands on the field, not on the interface.
        UICamera.hoveredObject = null;
        UICamera.lastHit = new RaycastHit();
        // Equal offsets of 170 on both axes put the point on the diagonal from the centre, which
        // matches the angle of 45 asserted for the shot.
        StandInEngine.SetMousePosition(new Vector3(Screen.width / 2 + 170, Screen.height / 2 + 170, 0)); // the ship is seen at the centre
        StandInEngine.RunFrames(2, 0.02f);
        StandInEngine.SetMouseButton(0, false);
        StandInEngine.RunFrames(2, 0.02f);
        CommandData shot = _sent.Last(ServerCommand.Shoot);
        Answer(ServerCommand.Shoot);
        StandInEngine.RunFrames(2, 0.02f);

        Assert.Equal(1, shot.GetInt("slot"));
        Assert.Equal(45, shot.GetInt("angle"));
        Assert.Equal(60, shot.GetInt("power"));
        Assert.Equal(1, shot.GetLong("lordId"));
        Assert.Equal("battle-1", shot.GetString("battleId"));
        Assert.Equal(550, enemy.CurrHP);
        Assert.Equal(0, enemy.CurrShieldHP);
    }

    [Fact]
    public void AutopilotAndAutoShootingAreSwitchedOnThroughTheServerAndAShotSwitchesThemOff()
    {
        EnterAndAwake();

        // The handlers are called directly, as the checkboxes' change does, and each request is
        // answered before the next toggle.
        BattleGUIView.Instance.OnAutoPilotCheckedChanged();
        CommandData autopilot = _sent.Last(ServerCommand.ActivateAutopilot);
        Answer(ServerCommand.ActivateAutopilot);
        BattleGUIView.Instance.OnAutoShootingCheckedChanged();
        CommandData autoShooting = _sent.Last(ServerCommand.EnableAutoShooting);
        Answer(ServerCommand.EnableAutoShooting);

        Assert.Equal(1, autopilot.GetLong("shipId"));
        Assert.Equal("battle-1", autopilot.GetString("battleId"));
        Assert.True(autoShooting.GetBool("enabled"));
        Assert.True(AutopilotController.AutopilotOn);
        Assert.True(AutopilotController.AutoShootingOn);

        // A manual shot turns both modes off on the client at once, with no server answer in
        // between.
        BattleInstance.CurrentShip.Shoot(1, 45, 60);
        Assert.False(AutopilotController.AutopilotOn);
        Assert.False(AutopilotController.AutoShootingOn);
    }

    [Fact]
    public void ADestroyedShipIsOfferedARespawnAndTheServersRespawnEventBringsItBack()
    {
        EnterAndAwake();

        // The ship-destroyed event; two frames let the client mark the ship and open the respawn
        // window.
        BaseLogin.Push("BattleEventOwnShipDestroyed");
        StandInEngine.RunFrames(2, 0.02f);
        Assert.True(BattleInstance.CurrentShip.IsDestroyed);
        Assert.Single(BattleInstance.Instance.shipManager.ShipsAlive); // the explosion's art in the fight scene
        RespawnWindow window = PopUpController.Instance.getActivePopUp().GetComponent<RespawnWindow>();
        // SendMessage reaches the button handler by name, as the button's own message would.
        window.SendMessage("OnRespawnPressed");
        CommandData respawn = _sent.Last(ServerCommand.RespawnInBattle);
        Answer(ServerCommand.RespawnInBattle);
        StandInEngine.RunFrames(2, 0.02f);

        Assert.Equal("battle-1", respawn.GetString("battleId"));
        Assert.False(BattleInstance.CurrentShip.IsDestroyed);
        Assert.Equal(1000, BattleInstance.CurrentShip.CurrHP);
        Assert.Equal(2, BattleInstance.Instance.shipManager.ShipsAlive.Count);
    }

    [Fact]
    public void TheLeavePopupRetreatsOrLeavesTheShipOnAutopilotAndShowsTheArena()
    {
        EnterAndAwake();

        // Opens the leave popup through the button's message; its first choice retreats.
        BattleGUIView.Instance.SendMessage("LeaveButtonPressed");
        PopUpController.Instance.getActivePopUp().GetComponent<LeaveBattlePopup>().RetreatClick();
        Assert.Equal(1, _sent.Last(ServerCommand.RetreatFromBattle).GetLong("lordId"));
        Answer(ServerCommand.RetreatFromBattle);
        StandInEngine.RunFrames(2, 0.02f);
        // The ship is marked as retreating only after the server answers and frames have run.
        Assert.True(BattleInstance.CurrentShip.IsRetreating);
        BattleGUIView.Instance.SendMessage("LeaveButtonPressed");
        // The second visit to the popup leaves the ship on autopilot, which sends the leave
        // request asserted next.
        PopUpController.Instance.getActivePopUp().GetComponent<LeaveBattlePopup>().ActivateAndLeaveAutopilotClick();

        // Once leaving is answered, the battle is exited, its instance is gone and the arena GUI
        // replaces the battle GUI.
        Assert.True(Answer(ServerCommand.LeaveGeneralInBattle));
        Assert.False(BattleClient.BattleEntered);
        Assert.Null(BattleInstance.Instance);
        Assert.True(FightGUIView.Instance._arenaGUIParent.activeSelf);
        Assert.False(FightGUIView.Instance._battleGUIParent.activeSelf);
    }

    [Fact]
    public void LeavingFromTheRespawnWindowExitsTheBattleOnTheServersAnswer()
    {
        EnterAndAwake();
        BaseLogin.Push("BattleEventOwnShipDestroyed");
        StandInEngine.RunFrames(2, 0.02f);

        PopUpController.Instance.getActivePopUp().GetComponent<RespawnWindow>().OnLeavePressed();
        CommandData exit = _sent.Last(ServerCommand.BattleFightExit);
        // Still in the battle before the answer: leaving waits for the server's exit answer.
        Assert.True(BattleClient.BattleEntered);
        Answer(ServerCommand.BattleFightExit);

        Assert.Equal("battle-1", exit.GetString("battleId"));
        Assert.Equal(1, exit.GetLong("lordId"));
        Assert.False(BattleClient.BattleEntered);
        Assert.True(FightGUIView.Instance._arenaGUIParent.activeSelf);
    }

    [Fact]
    public void WithNoAwakeInTimeTheWaitLeavesTheBattleOnceAndEntersTheCaptainsFightOnce()
    {
        // The awake request is never answered here, so the client's own wait has to end the
        // battle.
        EnterFromPush();

        // Steps of 0.3 up to the limit of 10 until the client leaves; five more frames then give
        // any repeated leave or enter a chance to be sent.
        Assert.True(StandInEngine.RunUntil(() => !BattleClient.BattleEntered, 10f, 0.3f));
        StandInEngine.RunFrames(5, 0.3f);

        // Single fails both if the captain's fight was never entered and if it was entered twice.
        CommandData enter = _sent.Single(c => c.GetServerCommand() == ServerCommand.EnterGeneralsBattle);
        Assert.Equal(1, enter.GetLong("lordId"));
    }

    [Fact]
    public void TheFinishedBattlesResultsShowInTheirWindowAndAddTheLordsExperienceOnce()
    {
        EnterAndAwake();

        BaseLogin.Push("BattleEventGameOver");
        StandInEngine.RunFrames(2, 0.02f);
        BaseLogin.Push("FinishBattle");

        GameObject window = PopUpController.Instance.getActivePopUp();
        Assert.NotNull(window.GetComponent<BattleResultWindow>());
        // The added lord starts at exp 0, so exactly 50 shows that the result's experience was
        // added once.
        Assert.Equal(50, AstroLords.Player.PlayerModel.CurrPlayer.GetGeneralById(1, false).exp);
    }

    [Fact]
    public void TheGameOverEventShowsTheBattleGUIsBattleOverPanelAfterItsPause()
    {
        EnterAndAwake();

        BaseLogin.Push("BattleEventGameOver");
        // Seventy frames of 0.1, 7 in all, cover the pause before the battle over panel is shown.
        StandInEngine.RunFrames(70, 0.1f);

        Assert.True(BattleGUI.Instance.transform.Find("_battleOverGUIParent").gameObject.activeSelf);
        Assert.False(BattleGUI.Instance.currentShipGui.gameObject.activeSelf);
    }

    [Fact]
    public void TheArenaTeamLobbyRunsFromAnInvitationThroughReadyInviteKickStartAndLeave()
    {
        // No battle is entered; the invitation push alone fills ArenaModel's invitations.
        BaseLogin.Push("TeamInviteNotification");
        ArenaController.JoinBattle(ArenaModel.Invitations.Single().ExistingId); // the invitation item's join
        Answer(ServerCommand.JoinTeam);
        Answer(ServerCommand.GetBattleUsersTeam);
        Assert.Equal("team-1", ArenaModel.JoinedBattleId);
        Assert.Equal(3, ArenaModel.PlayersCount);

        ArenaController.SendGetReady(1);
        Answer(ServerCommand.LordTeamReady);
        Assert.Equal(1, _sent.Last(ServerCommand.LordTeamReady).GetLong("lordId"));
        Assert.Equal(ArenaController.JoinedBattleState.SearchingOpponents, ArenaController.GetState());

        ArenaController.Invite("ACE");
        Answer(ServerCommand.BattleTeamInviteUser);
        Assert.Equal("ACE", _sent.Last(ServerCommand.BattleTeamInviteUser).GetString("name"));
        ArenaController.Kick("WINGMAN");
        Answer(ServerCommand.DeleteUserFormBattle);
        Assert.Equal(2, ArenaModel.PlayersCount);

        // Null until the callback runs, so the assert shows it was called and with true.
        bool? started = null;
        ArenaController.StartImmediately(ok => started = ok);
        Answer(ServerCommand.BattleTeamImmediateStartAction);
        Assert.Equal("team-1", _sent.Last(ServerCommand.BattleTeamImmediateStartAction).GetString("battleTeamId"));
        Assert.True(started);

        ArenaController.LeaveBattle("team-1");
        Answer(ServerCommand.LordLeaveTeam);
        Assert.Equal("team-1", _sent.Last(ServerCommand.LordLeaveTeam).GetString("battleTeamId"));
        Assert.Null(ArenaModel.JoinedBattle);
    }

    [Fact]
    public void TheArenasCreateLobbyCreatesATeamBattle()
    {
        // Opens the lobby as the create icon does; choosing team battle sends CreateTeam.
        BattleLobbyView.ShowFromCreateBattle(); // the arena's create icon
        PopUpController.Instance.getActivePopUp().GetComponent<BattleLobbyView>().ToTeamBattlePressed();
        Answer(ServerCommand.CreateTeam);

        Assert.Equal("team-2", ArenaModel.JoinedBattleId);
        // After creating, the client asks for the new team's users by its id; that request is left
        // unanswered.
        Assert.Equal("team-2", _sent.Last(ServerCommand.GetBattleUsersTeam).GetString("battleTeamId"));
    }

    [Fact]
    public void AListedBattleJoinedAndReadyFromItsLobbyIsEnteredWhenTheServerStartsIt()
    {
        ArenaController.UpdateBattles();
        Answer(ServerCommand.GetBattles);
        ArenaButtons.OnSomeBattleClick(ArenaModel.ArenaAccessibleBattles.First(b => b.BattleId == "battle-1")); // its icon
        Answer(ServerCommand.JoinBattle);
        Answer(ServerCommand.GetBattleUsers);
        // Two answers are needed to join: the join itself and then the battle's users.
        BattleLobbyView.Instance.OnPrevCaptainPressed(); // lord 1, of the lords 2 and 1 the lobby offers
        BattleLobbyView.Instance.OnReadyPressed(); // lord 1 holds enough minibots
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().SendMessage("OnYesPressed"); // few shells: go
        Answer(ServerCommand.BattleGeneralReady);
        Assert.Equal("battle-1", _sent.Last(ServerCommand.BattleGeneralReady).GetString("battleId"));
        Assert.Equal(1, _sent.Last(ServerCommand.BattleGeneralReady).GetLong("lordId"));

        // The server's StartBattle push then enters the fight just as a pushed battle does.
        EnterFromPush();

        // Entering the fight clears the lobby's joined battle.
        Assert.Null(ArenaModel.JoinedBattle);
        Assert.Equal("battle-1", _sent.Last(ServerCommand.GetBattleData).GetString("battleId"));
        Assert.Equal(1, BattleInstance.CurrentShip.LordId);
    }

    [Fact]
    public void TheProfilesReplaysAreListedSavedAndDeleted()
    {
        ProfileController.Show(AstroLords.Player.PlayerModel.CurrPlayer.Name, true);
        BattleRepliesPopUpController replays = PopUpController.Instance.getActivePopUp().GetComponent<BattleRepliesPopUpController>();
        // The list is answered after the popup opens; the recent list holds battle-0 and the saved
        // list battle-1.
        Answer(ServerCommand.ProfileGetBattleRepeats);
        Assert.Equal("battle-0", ProfileController.Instance.Model.RecentlyFinishedRepeats.Single().id);

        // Switches to the recent tab, whose one slot is saved under the name typed into the input
        // popup.
        replays.OnLastClick();
        replays.GetComponentsInChildren<BattleRepeatSlot>().Single().OnSaveClick();
        InputStringPopup input = PopUpController.Instance.getActivePopUp().GetComponent<InputStringPopup>();
        input.transform.Find("_input").GetComponent<UIInput>().text = "Close one";
        input.OnApplyClick();
        CommandData save = _sent.Last(ServerCommand.ProfileSaveBattleRepeat);
        Answer(ServerCommand.ProfileSaveBattleRepeat);
        Assert.Equal("battle-0", save.GetString("battleId"));
        Assert.Equal("Close one", save.GetString("name"));

        // The saved tab's one slot is deleted after the confirmation; the saved list is empty once
        // the answer is taken in.
        replays.OnSavedClick();
        replays.GetComponentsInChildren<BattleRepeatSlot>().Single().OnDeleteClick();
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
        Answer(ServerCommand.ProfileDeleteBattleRepeat);
        Assert.Equal("battle-1", _sent.Last(ServerCommand.ProfileDeleteBattleRepeat).GetString("battleId"));
        Assert.Empty(ProfileController.Instance.Model.SavedRepeats);
    }

    [Fact]
    public void AReplaysDeleteAnsweredAfterTheProfileIsClosedIsTakenQuietlyAndTheProfileOpensAgain()
    {
        ProfileController.Show(AstroLords.Player.PlayerModel.CurrPlayer.Name, true);
        BattleRepliesPopUpController replays = PopUpController.Instance.getActivePopUp().GetComponent<BattleRepliesPopUpController>();
        Answer(ServerCommand.ProfileGetBattleRepeats);
        replays.OnSavedClick();
        replays.GetComponentsInChildren<BattleRepeatSlot>().Single().OnDeleteClick();
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
        // Both the replays popup and the profile close before the delete is answered, and frames
        // run so that the closing is done.
        replays.OnClosePressed();
        ProfileController.Instance.OnProfileCloseClick();
        StandInEngine.RunFrames(2, 0.02f);
        var exceptions = new List<string>();
        // Collects exceptions logged only while the late answer is processed, so earlier messages
        // don't count.
        Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        StandInEngine.LogMessage += onLog;
        Answer(ServerCommand.ProfileDeleteBattleRepeat);
        StandInEngine.LogMessage -= onLog;
        Assert.Empty(exceptions);

        ProfileController.Show(AstroLords.Player.PlayerModel.CurrPlayer.Name, true);
        Answer(ServerCommand.ProfileGetBattleRepeats);
        Assert.Equal("battle-1", ProfileController.Instance.Model.SavedRepeats.Single().id);
    }

    [Fact]
    public void AReplayPlaysItsBattleWithItsEventsAndShowsItsResults()
    {

        Assert.True(BattleRepeatController.Instance.PlayBattleRepeatRequest("battle-1", string.Empty, null));
        Answer(ServerCommand.PlayBattleRepeat);
        Assert.True(StandInEngine.RunUntil(() => BattleInstance.Instance != null && BattleClient.Awaken, 10f));
        ShipBase enemy = BattleInstance.Instance.shipManager.GetShip(2);
        Assert.True(StandInEngine.RunUntil(() => PopUpController.Instance.getActivePopUp() != null, 10f));

        Assert.True(BattleRepeatController.ReplayIsPlaying);
        // The replay applies the same damage event as the live shot, leaving the enemy at 550.
        Assert.Equal(550, enemy.CurrHP);
        Assert.NotNull(PopUpController.Instance.getActivePopUp().GetComponent<BattleResultWindow>());
        // A replay shows results but adds no experience and never sends the ready-to-awake request
        // a live battle sends.
        Assert.Equal(0, AstroLords.Player.PlayerModel.CurrPlayer.GetGeneralById(1, false).exp);
        Assert.Null(_sent.FirstOrDefault(c => c.GetServerCommand() == ServerCommand.PlayerReadyToAwakeBattle));
    }
}
