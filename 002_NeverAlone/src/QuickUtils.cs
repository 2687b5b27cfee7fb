/*
 * A debug panel that repeatedly kills the girl player and measures Mono heap growth. Buttons drive
 * three independent timers: a kill loop that fires every 2 s, a forced GC loop that fires every 1
 * s, and a sample window of m_sampleTime seconds. On each kill-loop tick the code forces a
 * collection, compares used memory with the figure from the previous tick, and adds any growth to
 * a running total. When the sample window ends or Stop Samples is pressed, the growth since Start
 * Samples is stored and the other two loops stop. LateUpdate copies the inspector time scale into
 * Time.timeScale.
 */
using UnityEngine;
using System.Collections.Generic;	

public class QuickUtils : MonoBehaviour 
{
	private Timer m_timer = new Timer();
	private Timer m_gctimer = new Timer();
	
	/// <summary>
	/// Counts DoWork calls that found a player and is reset when the kill loop starts.
	/// </summary>
	private int   m_killLoops = 0;
	
	[Range(0.1f, 4.9f)]
	public float m_timescale = 1.0f;
	private List<string> m_stringList = new List<string>();
	
	
	// Sample for memory leak
	private Timer m_sampletimer = new Timer();
	public float m_sampleTime = 60.0f;
	/// <summary>
	/// Mono used size captured right after the forced collection when sampling starts.
	/// </summary>
	private uint m_samplerStartUsage = 0;
	/// <summary>
	/// Growth across the whole sample window, reset to zero by Start Samples.
	/// </summary>
	private uint m_samplerUsageLeakAmount = 0;
	/// <summary>
	/// Sum of per-tick growth during the kill loop; only Start Samples resets it.
	/// </summary>
	private uint m_samplerUsageLeakAmountAcc = 0;
	/// <summary>
	/// Holds the used size measured after the previous tick's collection, taken before DoWork runs;
	/// zero means no baseline exists yet.
	/// </summary>
	private uint m_samplerLeakAmountPerIteration = 0;

	private void Start()
	{
		m_stringList.Add("Blah");
		m_stringList.Add("Blue");
	}
	
	private void Update()
	{
		if( m_timer.IsTiming() )
		{
			if( m_timer.HasElapsed(2.0f) )
			{ 
				// The first tick only records a baseline. For example, with a baseline of
				// 10,000,000 and a reading of 10,300,000, the code adds 300,000 to the total. A
				// drop adds nothing, because uint subtraction would wrap.
				if(m_samplerLeakAmountPerIteration != 0)
				{
					System.GC.Collect();
					uint usedSize = Profiler.GetMonoUsedSize();
					if ( usedSize > m_samplerLeakAmountPerIteration)
					{
						uint leakAmount = usedSize - m_samplerLeakAmountPerIteration;
						m_samplerUsageLeakAmountAcc += leakAmount;
						
						Debug.Log("Leak Frame: " + leakAmount);
					}
				}
				
				// The baseline is taken before DoWork, so the next tick measures what this kill
				// and the following two seconds left behind.
				System.GC.Collect();
				m_samplerLeakAmountPerIteration = Profiler.GetMonoUsedSize();


				DoWork();				
				m_timer.StartTiming();
			}
		}
		
		if( m_gctimer.IsTiming() && m_gctimer.HasElapsed(1.0f) )
		{
			System.GC.Collect();
			m_gctimer.StartTiming();
		}
		
		// When the window expires, the code applies the same final measurement as the Stop Samples
		// button.
		if( m_sampletimer.IsTiming() && m_sampletimer.HasElapsed(m_sampleTime) )
		{
			m_sampletimer.StopTiming();
			
			System.GC.Collect();
			uint usedSize = Profiler.GetMonoUsedSize();
			if ( usedSize > m_samplerStartUsage)
			{
				m_samplerUsageLeakAmount = usedSize - m_samplerStartUsage;
			}
			
			m_timer.StopTiming();
			m_gctimer.StopTiming();
		}
	}
	
	private void	LateUpdate()
	{
		// The slider, limited to 0.1–4.9, is written over Time.timeScale at the end of every
		// frame, so any change made elsewhere is undone.
		if( MathUtils.Approximately(m_timescale, Time.timeScale, 0.00001f) == false)
			Time.timeScale = m_timescale;
	}
	
	private void DoWork()
	{
		GameObject player = PlayerManager.GetPlayer(ActorType.Girl);		
		if(player != null)
		{
			DamageDef def = new DamageDef("Fall");
			def.Damagetype = DamageType.Fall;
			def.Ragdoll = true;
			def.InitialDamage = DamageDef.MAX_DAMAGE;
			DamageUtils.GiveDamage(null, player, def, def.InitialDamage);
			
			m_killLoops++;
		}
	}

	private void OnGUI()
	{
		if( GUI.Button( new Rect(5, 5, 120, 20), "Kill Them!") )
		{
			DoWork();
		}
		
		if( GUI.Button( new Rect(140, 5, 150, 20), "Kill Them in a Loop!") )	
		{
			m_timer.StartTiming();	
			m_killLoops = 0;
		}
		if( GUI.Button( new Rect(140, 30, 150, 20), "Stop the Kill Loop") )
		{
			m_timer.StopTiming();	
		}
		
		
		if( GUI.Button( new Rect(320, 5, 100, 20), "Start Samples") )
		{
			System.GC.Collect();
			m_samplerStartUsage = Profiler.GetMonoUsedSize();
			m_samplerUsageLeakAmount = 0;
			m_samplerUsageLeakAmountAcc = 0;
			
			m_sampletimer.StartTiming();
		}		
		if( GUI.Button( new Rect(320, 30, 100, 20), "Stop Samples") )
		{
			m_sampletimer.StopTiming();
			
			System.GC.Collect();
			uint usedSize = Profiler.GetMonoUsedSize();
			if ( usedSize > m_samplerStartUsage)
			{
				m_samplerUsageLeakAmount = usedSize - m_samplerStartUsage;
			}
			
			m_timer.StopTiming();
			m_gctimer.StopTiming();
		}
		if( GUI.Button( new Rect(430, 5, 100, 20), "GC Loop") )
		{
			m_gctimer.StartTiming();	
		}		
		if( GUI.Button( new Rect(430, 30, 100, 20), "Stop GC  Loop") )
		{
			m_gctimer.StopTiming();	
		}
		
		GUI.Label( new Rect(5, 35, 120, 25), "Kill Loops: " + m_killLoops);
		
		if( m_timer.IsTiming() )
			GUI.Label( new Rect(5, 65, 120, 25), m_timer.GetElapsed().ToString());
		
		if( m_sampletimer.IsTiming() )
		{
			GUI.color = Color.red;
			// Shows the seconds left in the sample window.
			GUI.Label( new Rect(5, 90, 120, 25), (m_sampleTime - m_sampletimer.GetElapsed()).ToString());
			GUI.color = Color.white;
		}

		
		float labelY = 115;
		GUI.Label( new Rect(5, labelY, 350, 25), "Mono Heap: " + Profiler.GetMonoHeapSize().ToString());
		labelY += 25.0f;			
		GUI.Label( new Rect(5, labelY, 350, 25), "Mono Used: " + Profiler.GetMonoUsedSize().ToString());
		labelY += 25.0f;	
		
		if( m_samplerUsageLeakAmountAcc > 0 )
		{	
			GUI.color = Color.cyan;
			// Integer division: 1,572,864 bytes shows as 1 MB, and anything under 1,048,576 shows
			// as 0.
			GUI.Label( new Rect(5, labelY, 350, 25), "Leak Size Acc: " + m_samplerUsageLeakAmountAcc + " - ( " + (m_samplerUsageLeakAmountAcc / (1024*1024)) + " MB)");
			GUI.color = Color.white;
			labelY += 25.0f;			
		}
		
		if( m_samplerUsageLeakAmount > 0 )
		{	
			GUI.color = Color.cyan;
			GUI.Label( new Rect(5, labelY, 350, 25), "Leak Size: " + m_samplerUsageLeakAmount + " - ( " + (m_samplerUsageLeakAmount / (1024*1024)) + " MB)");
			GUI.color = Color.white;
			labelY += 25.0f;			
		}
	}
	
}
