/// <summary>
/// Reacts to the server asking the player's own ship to respawn. Fields are filled from the command
/// by attribute. Execute is ignored during replay playback or for any other ship; otherwise it
/// passes the current minibot count to the player's general for this battle, then opens the respawn
/// window.
/// </summary>
public class EventAskForRespawn : Battle.BattleEvents.BattleEvent
{
    [CommandDeserializable("shipId")]
    private readonly int _shipId;
    [CommandDeserializable("minibotCurrent")]
    private readonly int _currentMinibot;

    public EventAskForRespawn(Astrolords.Datatypes.CommandData data, long battleServerTime) : base(data, battleServerTime)
    {
        CommandDeserializer.Deserialize(this, data);
    }

    public override void Execute()
    {
        if (Battle.BattleRepeatController.ReplayIsPlaying)
            return;
        if (_shipId != Battle.BattleInstance.CurrentShip.Id)
            return;

        var lord = AstroLords.Player.PlayerModel.CurrPlayer.GetGeneralById(BattleClient.CurrentGeneralIdForBattle, false);
        lord.OnRespawn(_currentMinibot);
        RespawnWindow.Show();
    }

    public override void ImmediateExecute()
    {
    }
}
