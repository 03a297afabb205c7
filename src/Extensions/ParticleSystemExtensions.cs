/*
 * Sets, or adds to, a particle system's emission rate over time.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
	public static void SetEmissionRate(this ParticleSystem system, float rate)
	{
		var emission = system.emission;
		emission.rateOverTime = rate;
	}

	public static void AddToEmissionRate(this ParticleSystem system, float rate)
	{
		// The sum replaces the rate as one constant, whatever curve or range was set.
		system.SetEmissionRate(system.emission.rateOverTime.constantMax + rate);
	}
}
