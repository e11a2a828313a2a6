/*
 * Carries the data for the espionage popup: the enemy's war bases, your bases with spies, the
 * player type and the selected target base. The raw user name is kept alongside a localized form.
 */
using AstroLords.Services;
using System.Collections.Generic;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;

public class EspionagePopUpData
{
    public readonly List<WarBaseInfo> bases;
    public List<ExtendedBaseInfo> basesWithSpies;
	public WarBaseInfo currentBaseInfo;
	public PlayerType playerType;
	private string _userName; 

	/// <summary>
	/// The target defaults to the first war base and is replaced by currentBaseWithSpies when
	/// given. An empty list with no override leaves it null.
	/// </summary>
	public EspionagePopUpData(string userName, List<WarBaseInfo> bases, List<ExtendedBaseInfo> basesWithSpies = null, PlayerType playerType = PlayerType.USER, WarBaseInfo currentBaseWithSpies = null)
	{
		_userName = userName;
		this.bases = bases;
		this.basesWithSpies = basesWithSpies;
		
		currentBaseInfo = bases.Count > 0 ? bases[0] : null;
		currentBaseInfo = currentBaseWithSpies != null ? currentBaseWithSpies : currentBaseInfo;
		this.playerType = playerType;
	}

	/// <summary>
	/// Localized display name for the player type; getUserName returns the raw name for requests.
	/// </summary>
	public string userName
	{
		get {
			return DiplomacyService.GetLocalizedUsername(_userName, playerType);
		}
	}

	public string getUserName
	{
		get {
			return _userName;
		}
	}

    /// <summary>
    /// Returns the name of the first base reached with secondary-asteroid access, or an empty
    /// string when there is none.
    /// </summary>
    public string getFourthAccessAsteroidName
    {
        get
        {
            foreach (WarBaseInfo baseInfo in bases)
            {
                if (baseInfo.obtainedAccessLevel == ObtainedAccessLevel.SECONDARY_ASTEROIDS) return baseInfo.name;
            }

            return string.Empty;
        }
    }

}
