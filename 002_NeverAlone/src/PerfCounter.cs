/*
 * Wraps a Stopwatch so that each Start/Stop pair records one interval's ticks. Stop resets the
 * watch, so intervals never accumulate.
 */
using UnityEngine;

using System.Diagnostics;


public class PerfCounter
{
	Stopwatch m_stopWatch;
	long m_elapsedTicks;

	public PerfCounter()
	{
		m_stopWatch = new Stopwatch();
	}

	public void Start()
	{
		m_stopWatch.Start();
	}

	public void Stop()
	{
		m_stopWatch.Stop();
		m_elapsedTicks = m_stopWatch.ElapsedTicks;
		m_stopWatch.Reset();
	}

	public long NanosecondsElapsed
	{
		get
		{
			// Multiplying before dividing keeps precision. For example, 25 ticks at a frequency of
			// 10,000,000 gives 2500 ns.
			return ( m_elapsedTicks * 1000000000 ) / Stopwatch.Frequency;
		}
	}

	public long MicrosecondsElapsed
	{
		get
		{
			return ( m_elapsedTicks * 1000000 ) / Stopwatch.Frequency;
		}	
	}
}
