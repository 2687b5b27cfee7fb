/*
 * WindRegion blows wind along x in one of two patterns. In Timed mode the curve is sampled over a
 * looping cycle, and every 0.25s a WindProbe leaves the upwind edge carrying the speed of that
 * moment and drifts at it, so gusts travel across the region. FindWindSpeedAtPoint returns the
 * nearest probe within range. Otherwise the curve is evaluated by position. Timed mode also scales
 * particle speed, emission and lifetime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindProbe
{
	public float m_position;
	public float m_speed;

	public WindProbe(float pos, float speed)
	{
		m_position = pos;
		m_speed = speed;
	}

	/// <summary>
	/// The speed is signed, so a probe moves away from the origin edge in the wind direction.
	/// </summary>
	public void UpdatePosition()
	{
		m_position += m_speed * Time.deltaTime;
	}
}

public class WindRegion : TriggerBase, IWindEffectRegion
{
	const float WIND_PROBE_SAMPLE_TIME = 0.25f; // how often to sample wind speed from a location 
	public WindPatternType m_patternType;

	public AnimationCurve m_windPattern;
	public float m_maxSpeed = 10.0f;
	public float m_cycleDuration = 10.0f;
	public float m_reqProbeProximity = 1.5f;
	public GameDirection m_windDirection;
	public ParticleSystem[] m_particleSystems;

	private List<float> m_pfxEmissionRates;
	private List<float> m_pfxLifetimes;

	private Timer m_timer;
	/// <summary>
	/// This is the queue capacity, sized so that probes at half of m_maxSpeed can still cross the
	/// whole region.
	/// </summary>
	private int m_maxProbesToKeep;
	private Queue<WindProbe> m_windProbes;
	private Timer m_probeTimer;
	private float m_origin;

	protected override void Start()
	{
		base.Start();
		
		// setup wind cycle timer
		m_timer = new Timer();
		m_timer.StartTiming();

		// remember the base emission rates and lifetimes of the wind visual effects
		m_pfxEmissionRates = new List<float>();
		m_pfxLifetimes = new List<float>();

		for (int i = 0; i < m_particleSystems.Length; ++i)
		{
			m_pfxEmissionRates.Add(m_particleSystems[i].emissionRate);
			m_pfxLifetimes.Add(m_particleSystems[i].startLifetime);
		}

		// setup probes for wind speed (this allows the wind speed to move around similar to how the boat does
		m_windProbes = new Queue<WindProbe>();
		m_probeTimer = new Timer();
		// In other patterns the probe timer isn't started here.
		if (m_patternType == WindPatternType.Timed)
		{
			m_probeTimer.StartTiming();
		}

		// calculate the max probes that can possibly be used for a wind region
		float slowestTimeToTraverse = this.GetSize().x / (m_maxSpeed * 0.5f);
		m_maxProbesToKeep = Mathf.RoundToInt(slowestTimeToTraverse / WIND_PROBE_SAMPLE_TIME);

		// this region can either blow from left to right or vice versa
		if (m_windDirection == GameDirection.RightToLeft)
		{
			m_origin = GetMaxBound().x;
		}
		else
		{
			m_origin = GetMinBound().x;
		}
	}

	protected override void Update()
	{
		base.Update();
		
		if (Application.isPlaying)
		{
			// wind cycle
			if (m_patternType == WindPatternType.Timed)
			{
				for (int i = 0; i < m_particleSystems.Length; ++i)
				{
					m_particleSystems[i].startSpeed = GetCurrentWindSpeed();
					// Emission and lifetime scale with the square of the raw wind, so a raw value
					// of 0.5 gives 0.25 of the stored base rate. Start speed uses the signed
					// speed.
					m_particleSystems[i].emissionRate = Mathf.Pow(GetWindRawData(), 2) * m_pfxEmissionRates[i];
					m_particleSystems[i].startLifetime = Mathf.Pow(GetWindRawData(), 2) * m_pfxLifetimes[i];
				}
			}

			// Restarting the timer returns the curve's phase to 0 for the next cycle.
			if (m_timer.IsRunElapsed(m_cycleDuration))
			{
				m_timer.StartTiming();
			}

			// probe cycle
			if (m_probeTimer.IsRunElapsed(WIND_PROBE_SAMPLE_TIME))
			{
				// Once the queue is full, the oldest probe, which is the farthest downwind, is
				// dropped before the new one is added.
				if (m_windProbes.Count == m_maxProbesToKeep)
				{
					m_windProbes.Dequeue();
				}
				
				m_windProbes.Enqueue(new WindProbe(m_origin, GetCurrentWindSpeed()));
				m_probeTimer.StartTiming();
			}

			foreach (WindProbe probe in m_windProbes)
			{
				probe.UpdatePosition();
			}
		}
	}

	void Reset()
	{  // default values
		m_shape = TriggerShape.Box;
		m_triggerColor = new Color(0.7f, 0.8f, 1.0f, 0.4f);
		m_trackActors = true;
	}

	public bool WindIsForwardDirection()
	{
		return m_windDirection == GameDirection.LeftToRight;
	}

	private float GetWindRawData()
	{
		// Timed mode evaluates the curve at elapsed / m_cycleDuration, so 2.5s into a 10s cycle
		// reads the curve at 0.25. The result is clamped to 0..1.
		if (m_patternType == WindPatternType.Timed)
		{
			return Mathf.Clamp(
				m_windPattern.Evaluate(m_timer.GetElapsed() / m_cycleDuration),
				0.0f,
				1.0f);
		}

		float traversal = GetTraversalPercentage(); // this handles both left and right movement
		return Mathf.Clamp(
			m_windPattern.Evaluate(traversal),
			0.0f,
			1.0f);
	}

	public float GetCurrentWindSpeed()
	{
		// An object that isn't live reports no wind.
		if (!gameObject.IsLive())
		{
			return 0.0f;
		}

		float rawWind = m_maxSpeed * GetWindRawData();
		return rawWind * WindDirectionModifier;
	}

	public Vector3 GetCurrentWindVelocity(float pos)
	{
		if (!gameObject.IsLive())
		{
			return Vector3.zero;
		}

		return Vector3.right * FindWindSpeedAtPoint(pos);
	}
	
	public float FindWindSpeedAtPoint(float pos)
	{
		if (m_patternType == WindPatternType.Timed)
		{
			// Find the closest
			WindProbe closest = new WindProbe(0.0f, 0.0f);
			float smallestDistance = 1000.0f;
			foreach (WindProbe probe in m_windProbes)
			{
				float dist = Mathf.Abs(pos - probe.m_position);
				if (dist < smallestDistance)
				{
					closest = probe;
					smallestDistance = dist;
				}
			}

			if (smallestDistance < m_reqProbeProximity)
			{
				return closest.m_speed;
			}

			// Near the origin edge, before the next probe is emitted, a virtual probe carrying the
			// current speed answers instead. Points out of reach of any probe get 0.
			WindProbe newest = new WindProbe(m_origin, GetCurrentWindSpeed());
			float newestDistance = Mathf.Abs(pos - newest.m_position);
			if (newestDistance < m_reqProbeProximity)
			{
				return newest.m_speed;
			}

			return 0.0f;
		}
		else
		{
			// Other patterns need no probes: wind depends only on where pos falls across the
			// region.
			float traversal = GetTraversalPercentage(pos);
			
			return Mathf.Clamp(
				m_windPattern.Evaluate(traversal),
				0.0f,
				1.0f) * m_maxSpeed * WindDirectionModifier;
		}
	}

	public float WindDirectionModifier
	{
		get
		{
			return m_windDirection == GameDirection.RightToLeft ? -1.0f : 1.0f;
		}
	}

	public float GetMaxSpeed()
	{
		return m_maxSpeed;
	}

	public override void OnDrawGizmosSelected()
	{
		// While playing, each probe is drawn as a wire sphere whose radius is the proximity that
		// FindWindSpeedAtPoint accepts.
		base.OnDrawGizmos();

		if (Application.isPlaying)
		{
			foreach(WindProbe probe in m_windProbes)
			{
				Gizmos.color = Color.white;
				Vector3 pos = transform.position;
				pos.x = probe.m_position;
				Gizmos.DrawWireSphere(pos, m_reqProbeProximity);
			}
		}
	}
}
