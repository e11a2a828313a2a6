/*
 * A MonoBehaviour whose Start and Update hooks are empty.
 */
using UnityEngine;

public class ShipBoss : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
