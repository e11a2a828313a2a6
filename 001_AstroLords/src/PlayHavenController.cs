/*
 * Keeps a single instance alive across scene loads, where a newer instance destroys the older
 * one's game object; Start does nothing.
 */
using UnityEngine;

public class PlayHavenController : MonoBehaviour
{
    public static PlayHavenController Instance { get; private set; }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

	void Start () {
	    
	}
}
