/*
 * Shows the result of a two-team battle, giving each player a row in a blue or red team container
 * and moving the winning team's container into the slot the blue container first had. When result
 * data arrives, the base class resets state and handles reward info first. This class then stores
 * the containers' starting positions once, sets the battle type title and rebuilds the player rows
 * in ParseUsers. A static reference to the enabled instance lets other code ask whether this
 * window is open.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class BattleResultWindow : GeneralBattleResultWindow
{
    #region Data
    /// <summary>
    /// Winner and loser slots. DataHasChanged sets them to the blue and red containers' first-seen
    /// local positions, so the winning team always takes blue's original place.
    /// </summary>
    private Vector3 _winnerPosition;
    private Vector3 _loserPosition;
    private Vector3 _initialBluePosition;
    private Vector3 _initialRedPosition;
    /// <summary>
    /// Set on the first data only, so later swaps of the containers' positions never overwrite the
    /// stored originals. Reset does not clear it.
    /// </summary>
    private bool _initialPositionsStored;

    [SerializeField]
    private UILabel _battleTypeLabel;
    [SerializeField]
    private UILabel _battleWinnerLabel;
    [SerializeField]
    private RowInBattleWindowContainer _blueTeam;
    [SerializeField]
    private RowInBattleWindowContainer _redTeam;
	[SerializeField]
	private UITable _blueTeamTable;
    [SerializeField]
    private UITable _redTeamTable;

    /// <summary>
    /// Row objects the team containers create for the current result. They are destroyed at the
    /// start of the next ParseUsers.
    /// </summary>
    private List<GameObject> userItems = new List<GameObject>();

    [SerializeField]
    private GameObject _defeatObject;
    [SerializeField]
    private GameObject _winObject;
	

    #endregion

    #region Methods

    /// <summary>
    /// The base DataHasChanged calls this virtual Reset, so it runs before the rest of this class's
    /// DataHasChanged.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        _winnerPosition = Vector3.zero;
        _loserPosition = Vector3.zero;

        userItems.Clear();

        // The team container is itself a child of its table and must survive, so only the other
        // children (the generated rows) are destroyed.
        for (int i = _blueTeamTable.transform.childCount - 1; i >= 0; i--)
            if (_blueTeam.gameObject != _blueTeamTable.transform.GetChild(i).gameObject)
                Destroy(_blueTeamTable.transform.GetChild(i).gameObject);

        for (int i = _redTeamTable.transform.childCount - 1; i >= 0; i--)
            if (_redTeam.gameObject != _redTeamTable.transform.GetChild(i).gameObject)
                Destroy(_redTeamTable.transform.GetChild(i).gameObject);
    }
    #endregion
    protected override void DataHasChanged(string key, CommandData data)
    {
        // Runs Reset and the shared reward and prize-type handling before this window fills its
        // own labels.
        base.DataHasChanged(key, data);
        
        if (!_initialPositionsStored)
        {
            _initialBluePosition = _blueTeam.transform.localPosition;
            _initialRedPosition = _redTeam.transform.localPosition;
            _initialPositionsStored = true;
        }
        _winnerPosition = _initialBluePosition;
        _loserPosition = _initialRedPosition;

        gameObject.transform.localScale = Vector3.one;
        _battleTypeLabel.text = BattleResultView.GetLocalizedBattleTypeTitleInResults(
            (Assets.Scripts.Common.BattleType)data.GetInt("type"), string.Empty);
        
		// A missing "isReplay" key counts as a live result.
		bool isReplay = false;
		if (data.ContainsKey("isReplay")) {
			isReplay = data.GetBool("isReplay");
		}
		ParseUsers(data.GetArray("data"), isReplay);
    }

    private void ParseUsers(ArrayList playersData, bool isReplay)
    {
        // Each item is deactivated first because Unity's Destroy only takes effect at the end of
        // the frame, and the old rows would otherwise stay visible until then.
        foreach (GameObject item in userItems)
        {
            item.SetActive(false);
            Destroy(item);
        }
        userItems.Clear();

        // Each isWin clears the other team's flag, so the last winning player in the array decides
        // the team. For example, a blue winner followed by a red winner leaves red as the winner.
        bool isRedWin = false;
        bool isBlueWin = false;

        // Team totals are zeroed before the rows for this result are created.
        ResetInitialValue(_blueTeam);
        ResetInitialValue(_redTeam);

        foreach (CommandData playerData in playersData)
        {
            // Any teamName other than "blue" goes to the red team.
            if (playerData.GetString("teamName") == "blue") {
                userItems.Add(_blueTeam.InitItem(playerData, AnotherPrizeType));
                if (playerData.GetBool("isWin"))
                {
                    isBlueWin = true;
                    isRedWin = false;
                }
			}
            else
            {
                userItems.Add(_redTeam.InitItem(playerData, AnotherPrizeType));
                if (playerData.GetBool("isWin"))
                {
                    isRedWin = true;
                    isBlueWin = false;
                }
			}

            // Only the current player's row picks the win or defeat banner and sound. It also
            // grants general experience, which is skipped for replays.
            if (RowInBattleResultWindow.ParseUserName(playerData) == PlayerModel.CurrPlayer.Name)
            {
                if (playerData.GetBool("isWin"))
                {
                    _defeatObject.gameObject.SetActive(false);
                    _winObject.gameObject.SetActive(true);
                    BattleResultWinSound();
                }
                else
                {
                    _defeatObject.gameObject.SetActive(true);
                    _winObject.gameObject.SetActive(false);
                    BattleResultDefeatSound();
                }
				if (!isReplay)
				{
					AstroLords.Generals.GeneralController.AddExperianceFromEndOfFightCommand(playerData);
				}
            }
        }

        _blueTeam.SetLables();
        _redTeam.SetLables();
        // Asks the NGUI tables to lay out the new rows again.
        _blueTeamTable.repositionNow = true;
        _redTeamTable.repositionNow = true;

        // If no player is flagged as a winner, red is treated as the winner.
        if (!isBlueWin && !isRedWin)
            isRedWin = true;

        // Blue maps to UserTeam.Alpha and red maps to UserTeam.Beta for the winner title.
        AppGlobalConstants.UserTeam team;
        if (isBlueWin)
        {
            _blueTeam.transform.localPosition = _winnerPosition;
            _redTeam.transform.localPosition = _loserPosition;
            team = AppGlobalConstants.UserTeam.Alpha;
        }
        else
        {
            _redTeam.transform.localPosition = _winnerPosition;
            _blueTeam.transform.localPosition = _loserPosition;
            team = AppGlobalConstants.UserTeam.Beta;
        }

        _battleWinnerLabel.text = BattleResultView.GetLocalizedTeamTitle(team);
    }

    private void ResetInitialValue(RowInBattleWindowContainer team)
    {
        team.TotalKilled = 0;
        team.TotalDied = 0;
        team.MicrochipsCollected = 0;
        team.MinibotsLost = 0;
        team.MinibotsDestroyed = 0;
        team.TropheCollected = 0;
        team.CreditsCollected = 0;
        team.CrystalCollected = 0;
        team.ExperienceCollected = 0;
        team.AnotherPrizeCollected = 0;
        team.TotalShootCount = 0;
    }

    /// <summary>
    /// Reached through the "ResetPanelPosition" message sent by the base OnDetailsClick. The reset
    /// is put off one frame with ExecuteAtNextFrame.
    /// </summary>
    public void ResetPanelPosition()
    {
        MonoBehaviourInstance.ExecuteAtNextFrame(ResetPanelAction);
    }

    void ResetPanelAction()
    {
        // Only the blue table's draggable panel is reset, and only if the table has one.
        if (_blueTeamTable.GetComponent<UIDraggablePanel>() != null)
            _blueTeamTable.GetComponent<UIDraggablePanel>().ResetPosition();
    }
    #region SoundHandlerProperty

    /// <summary>
    /// True while any instance is enabled. The base ButtonOkClick checks it before exiting the
    /// battle.
    /// </summary>
    public static bool IsOpened
    {
        get { return _instance != null; }
    }

    static BattleResultWindow _instance;

    #endregion

    public override void OnEnable()
    {
        base.OnEnable();
        // A second enabled instance only logs an error, and the newer instance then replaces the
        // stored reference.
        if (_instance != null)
        {
            Debug.LogError("BattleRezult window laready opened");
        }
        _instance = this;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // Disabling any instance clears the reference, even if another instance is still enabled.
        _instance = null;
    }

}
