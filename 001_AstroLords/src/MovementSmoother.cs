/*
 * Makes an object trail an anchor: each frame it moves toward it at SmoothingSpeed, then is pulled
 * within MaxDistance; e.g. 5 away with MaxDistance 3 jumps 2 closer.
 */
using UnityEngine;

public class MovementSmoother : MonoBehaviour
{
	public Transform Anchor;

	public float MaxDistance = 3;

	public float SmoothingSpeed = 3;

	private void Update()
	{
		transform.position = Vector3.MoveTowards(transform.position, Anchor.position, SmoothingSpeed * Time.deltaTime);

		Vector3 translation = Anchor.position - transform.position;
		if (translation.magnitude > MaxDistance)
		{
			transform.position += translation.normalized * (translation.magnitude - MaxDistance);
		}
	}
}
