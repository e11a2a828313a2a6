using UnityEngine;

/// <summary>
/// Holds a mission's progress and saved flags and its type for use in the inspector.
/// </summary>
public class MissionControl : MonoBehaviour
{
    public bool in_progress;
    public bool saved;

    /// <summary>
    /// Mission categories selectable as mission_type.
    /// </summary>
    public enum MissionType
    {
        explore,
        myAttack,
        incomingAttack,
        espionage,
        pirateRaid,
        allies,
    }

    public MissionType mission_type;

    private bool visible=true;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
