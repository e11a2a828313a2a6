/*
 * Shows the worker, pilot and spy counts of a cyborg transportation mission, and hides the whole
 * view for any other mission type.
 */
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using UnityEngine;

public class TransportationMissionDetails
    : MonoBehaviour
    
{
    [SerializeField]
	private UITable _table;
    
    [SerializeField]
	private GameObject _workersParent;
    [SerializeField]
	private UILabel _workers;

    [SerializeField]
	private GameObject _pilotsParent;
    [SerializeField]
	private UILabel _pilots;

    [SerializeField]
	private GameObject _spiesParent;
    [SerializeField]
	private UILabel _spies;
	
	public void Show(MissionInfo genericMission)
	{
		CyborgsTransportationInfo mission = genericMission as CyborgsTransportationInfo;
        if (mission == null)
        {
            gameObject.SetActive(false);
			return;
        }
        
        gameObject.SetActive(true);
        
		// A row with a zero count is hidden, though its label is still set.
		_workersParent.SetActive(mission.GetWorkerCount > 0);
		_workers.text = mission.GetWorkerCount.ToString();
        
		_pilotsParent.SetActive(mission.GetPilotsCount > 0);
		_pilots.text = mission.GetPilotsCount.ToString();
        
		_spiesParent.SetActive(mission.GetSpyCount > 0);
		_spies.text = mission.GetSpyCount.ToString();
		// Repositioned after a short delay so the table lays out again once rows have been shown
		// or hidden.
		MonoBehaviourInstance.RepositionAfterSmallDelay(_table);
	}
}
