using UnityEngine;

/// <summary>
/// Play animation on multiple particle systems.
/// </summary>
/// <history>
/// created: 23.12.2014
/// </history>
public class MultipleParticlesAnimation : MonoBehaviour
{
	[SerializeField] private ParticleSystem[] _particles;

	/// <summary>
	/// When set, animation is on.
	/// </summary>
	public float EnableEmissionAnimatior;

	private float prevEnableEmissionAnimatior;

	void Awake()
	{
		prevEnableEmissionAnimatior = 0;
		SetEnabled(false);
	}

	void Update()
	{
		if (prevEnableEmissionAnimatior <= 0 && EnableEmissionAnimatior > 0)
			SetEnabled(true);

		if (prevEnableEmissionAnimatior > 0 && EnableEmissionAnimatior <= 0)
			SetEnabled(false);

		prevEnableEmissionAnimatior = EnableEmissionAnimatior;
	}

	private void SetEnabled(bool enabled)
	{
		foreach (ParticleSystem particle in _particles)
		{
			if (particle!=null)
				particle.enableEmission = enabled;
		}
	}
}
