/*
 * Holds the state behind the attack-mission popup: the victim, the chosen goal and destination
 * base, the source base, the lords picked to go and their travel times. Every public constructor
 * ends up in the six-argument one, which resolves the victim's player type, builds the goal list
 * and fills in source and destination defaults. The shorter constructors then overwrite the source
 * base or the assistance id afterwards. Title, localized victim name and total consumption are
 * computed from the current fields each time they are read, so changes to CurrentMissionType or
 * LordsToSend show up on the next read.
 */
using System.Collections;
using System.Collections.Generic;
using AstroLords.Services;
using AstroLords;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.UI;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Events;
using AstroLords.Domain.Missions;
using AstroLords.UI.Missions;
using Assets.Scripts.Clean.Configuration;

public class MissionAttackPopUpInfo
    : ISendMessageReceiver
{
    public string VictimName;
    /// <summary>
    /// Holds lord ids for sumConsumption, which uses ArrayList.Contains. That compares boxed values
    /// with Equals, so an id stored as a different numeric type than lord.Id won't match.
    /// </summary>
    public ArrayList LordsToSend = new ArrayList();

    public List<GoalInfo> AttackGoals;
	
    public long SourceBaseId;
	
    public BaseInfo CurrentDestinationBase;
    public GoalInfo CurrentMissionType;
	
    public BaseInfo PreviousDestinationBase;
    public MissionType PreviousAttackType;
    public BaseInfo PreviousPlayerBase;	
    public long TravelingTime;
    public long AcceleratedTravelingTime;
	
    public List<MissionLordAdapter> lords;
	
    public string assistanceMissionId;
    public PlayerType playerType;

    private BaseInfo _defaulDestination;

    public BaseInfo DefaultDestinationBase
    {
	    get
	    {
		    return _defaulDestination;
	    }
    }

    public MissionAttackPopUpInfo(string victimName, PlayerType playerType)
        : this(victimName, GoalInfo.RobberyGoal, null, playerType)
    {
    }

    /// <summary>
    /// Passes a one-item base list and no source to the main constructor, so SourceBaseId first
    /// becomes the shown base and is replaced below only when sourceDefault is given.
    /// </summary>
    public MissionAttackPopUpInfo(string victimName, PlayerType playerType, BaseInfo destinationDefault, BaseInfo sourceDefault = null)
        : this(victimName, GoalInfo.RobberyGoal, new List<BaseInfo> { destinationDefault }, playerType, null, destinationDefault)
    {
        _defaulDestination = destinationDefault;

        if (sourceDefault != null)
            SourceBaseId = sourceDefault.id;
    }

    public MissionAttackPopUpInfo(string victimName, GoalInfo goalInfo, List<BaseInfo> VictimBasesInfo, PlayerType playerType, BaseInfo sourceDefault = null, BaseInfo destinationDefault = null)
    {
        // ANY is turned into the victim's concrete type before the Capture goal check uses it, and
        // that resolved value is what gets stored in the field at the end.
        if (playerType == PlayerType.ANY)
            playerType = DiplomacyService.instance.GetPlayerTypeFromDiplomacy(victimName);

        _defaulDestination = destinationDefault;

        VictimName = victimName;
		
        AttackGoals = new List<GoalInfo>();
		
		AttackGoals.Add( goalInfo );
		// if we use autoattacker on alien base, allow to capture SStar
        if ( goalInfo.type == MissionType.ROBBERY
          && playerType == PlayerType.ALIEN
          && destinationDefault != null
          && !BasesConfig.IsMainOrSecondary(destinationDefault.Type))
        {
            AttackGoals.Add( GoalInfo.Capture );
        }

        // The passed goal is always first, so Capture is offered but never becomes the default.
        CurrentMissionType = AttackGoals[0];

        // Without an explicit source, the base currently shown in the base view is used.
        if (sourceDefault != null)
            SourceBaseId = sourceDefault.id;
        else SourceBaseId = BaseView2.ShownBaseId;

        if (VictimBasesInfo == null)
            VictimBasesInfo = DiplomacyService.instance.getAvailableDestinationBases(VictimName, playerType);
        CurrentDestinationBase = destinationDefault;
        // With no default destination, radar bases are merged into the victim's relation and its
        // first base is picked; where it has none (an empty asteroid), the first base handed in.
        // If the relation is missing, the destination stays null.
        if(CurrentDestinationBase == null)
        {
            DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(VictimName, PlayerType.USER);
            if (relation != null)
            {
                relation.AddBasesFromRadar();
                if (relation.bases.Count > 0)
                    CurrentDestinationBase = relation.bases[0];
                else if (VictimBasesInfo.Count > 0)
                    CurrentDestinationBase = VictimBasesInfo[0];
            }
        }

        this.playerType = playerType;
    }
	
	public MissionAttackPopUpInfo( string victimName, GoalInfo goalInfo, List<BaseInfo> VictimBasesInfo, string assistanceMissionId )
    : this( victimName, goalInfo, VictimBasesInfo , PlayerType.USER )		
	{
    	this.assistanceMissionId = assistanceMissionId ;	
	}

    #region ISendMessageReceiver implementation

    public UnityEngine.GameObject receiver { get; set; }

    #endregion

    public string popUpTitle
    {
        get
        {
            // The key comes from the enum name, so ROBBERY reads MISSION_TYPE_TITLE_ROBBERY.
            string key = "MISSION_TYPE_TITLE_" + CurrentMissionType.type.ToString();

            return AstroLordsLocalization.getValue(key);
        }
    }

    public string LocalizedVictimName
    {
        get
        {
            return DiplomacyService.GetLocalizedUsername(VictimName, playerType);
        }
    }
    
    /// <summary>
    /// Adds consumption only for lords whose id is in LordsToSend. For example, lords costing 10,
    /// 20 and 30 with the first and third selected give 40. lords must be assigned before this is
    /// read.
    /// </summary>
    public int sumConsumption
    {
        get
        {
            int sum = 0;

            foreach (var lord in lords)
            {
                if(LordsToSend.Contains(lord.Id))
                    sum += lord.consumption;
            }

            return sum;
        }
    }
}
