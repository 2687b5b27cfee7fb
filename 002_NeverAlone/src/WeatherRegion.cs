/*
 * A ramp trigger that turns the ramp value into wind. SetRamp reads the strength curve and drains
 * the Girl's health by strength, multiplier and frame time. It then signs the strength by
 * direction and overwrites the x velocity of every particle in the child particle systems.
 * GetCurrentWindVelocity reports the signed value from the last SetRamp scaled by m_maxSpeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeatherRegion : RampTrigger, IWindEffectRegion
{
	[Tooltip("Wind Srength: Particle force applied on this curve defined by ParticleWindProperties.  Only effects children ParticleSystems and objects in the Weather Particles array.")]
	public AnimationCurve m_windStrength;
	[Tooltip("Particle Emission Rate Multiplier: Change the base emmision rate as defined in the ParticleWindProperties script")]
	public AnimationCurve m_emissionsMultiplier;
	[Tooltip("Multiplies the base wind force applied to each particle.  This can be set per particle system in the ParticleWindProperties script")]
	public float m_particleVelocityMultiplier = 1.0f;
	[Tooltip("Multiplies the base endurance rate loss applied to the player.")]
	public float m_enduranceMultiplier = 1.0f;
	[Tooltip("Maximum possible wind speed")]
	public float m_maxSpeed = 10.0f;

	[Tooltip("Not sure what this does exactly")]
	private List<float> m_initialEmissions;
	public ParticleSystem[] m_weatherParticles;
	public GameDirection m_windDirection;

	private ParticleSystem[] m_particleSystems;
	private float m_currWindVelocity;
	/// <summary>
	/// One buffer is reused across all systems, so at most 10000 particles per system are read and
	/// adjusted each call.
	/// </summary>
	private ParticleSystem.Particle[] m_particleBuffer = new ParticleSystem.Particle[10000];

	protected override void Start()
	{
		base.Start();
		m_particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	public bool WindIsForwardDirection()
	{
		return m_windDirection == GameDirection.LeftToRight;
	}

	public Vector3 GetCurrentWindVelocity(float x)
	{
		// The x argument is unused. With strength 0.5, RightToLeft and m_maxSpeed 10, this returns
		// (-5, 0, 0).
		return Vector3.right * m_currWindVelocity * m_maxSpeed;
	}

	public float GetMaxSpeed()
	{
		return m_maxSpeed;
	}

	public override void SetRamp(float lerp)
	{
		// The endurance loss below is strength * m_enduranceMultiplier * deltaTime, for example
		// 0.5 * 1 * 0.02 = 0.01 per call. It is taken before the direction sign is applied.
		m_currWindVelocity = m_windStrength.Evaluate(lerp);

		// Apply a endurance loss to the player
		float enduranceLoss = m_currWindVelocity * m_enduranceMultiplier * Time.deltaTime;
		Health playerHealth = PlayerManager.GetComponent<Health>(ActorType.Girl);
		if (playerHealth != null)
		{
			// Endurance loss
			DamageDef damageDef = new DamageDef("Wind Damage");
			damageDef.Damagetype = DamageType.Wind;
			damageDef.InitialDamage = enduranceLoss;
			playerHealth.GiveDamage(this.gameObject, damageDef, enduranceLoss);
		}

		// From here m_currWindVelocity holds the signed value that GetCurrentWindVelocity reads.
		m_currWindVelocity *= (m_windDirection == GameDirection.LeftToRight ? 1.0f : -1.0f);

		// Iterate through our list of Weather Particle Systems and move our particles accordingly
		for (int i = 0; i < m_particleSystems.Length; ++i)
		{
			// GetParticles returns how many particles were copied, and only that many are changed
			// and written back.
			int particleCount = m_particleSystems[i].GetParticles(m_particleBuffer);

			float baseParticleVelocity = 1.0f;
			ParticleWindProperties particleWind = m_particleSystems[i].GetComponent<ParticleWindProperties>();
			if (particleWind)
			{
				baseParticleVelocity = particleWind.m_forceMultiplier;
			}

			Vector3 particleRotation = m_particleSystems[i].transform.eulerAngles;
			// ParticleWindProperties.m_forceMultiplier scales the wind per system, with 1 as the
			// default when the component is absent.
			float currentVelocity = m_currWindVelocity * baseParticleVelocity;
			for (int particleIndex = 0; particleIndex < particleCount; ++particleIndex)
			{
				// The particle's direction is relative to the world, not to the particle itself
				// We need to calculate the windvelocity in the local direction of the particles and apply that to applicable axis of our velocity
				m_particleBuffer[particleIndex].velocity = 
					Quaternion.Euler(-particleRotation) *
					new Vector3(currentVelocity, m_particleBuffer[particleIndex].velocity.y, m_particleBuffer[particleIndex].velocity.z);
			}

			// Each system keeps its y and z velocities; only the x component of the wind is
			// replaced.
			m_particleSystems[i].SetParticles(m_particleBuffer, particleCount);
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// These are editor defaults applied when the component is added or reset.
	/// </summary>
	void Reset()
	{  // default values
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(0.7f, 0.8f, 1.0f, 0.4f);
		m_trackActors = true;
	}
}
