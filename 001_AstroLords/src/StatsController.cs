/*
 * Adds each frame's elapsed time to StatsModel's total, and each such write triggers saving and
 * the milestone checks.
 */
using UnityEngine;

public class StatsController : MonoBehaviour
{
	public static StatsController Instance {get; private set;}
	
	void Awake()
	{
		if(Instance !=null)
		{
			Destroy (Instance.gameObject);
			Instance = null;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Update()
	{
		StatsModel.SecondsInGameCumulative += Time.deltaTime;
	}
}
