using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is used for accumulating event entries to log.
/// </summary>
public class EventLogger : GameSystem
{
	/// <summary>
	/// The filter and colour arrays are indexed by these values, so the values must stay contiguous
	/// from 0. Colours for new types are also set in OnStart.
	/// </summary>
	public enum EventType
	{
		Unknown = 0,
		Input,
		Game,
		Animation,
		System,
		CharCtrl,
		AnimStateMachine,
		AI,
		CauseAndEffect,
	}
	
	public struct EventEntry
	{
		public EventType m_type;
		public GameObject m_object;
		public string m_name;
		public float m_timestamp;
		public int m_framecount;
		
		public EventEntry( EventType _type, GameObject _object, string _name )
		{
			m_type = _type;
			m_object = _object;
			m_name = _name;
			// The timestamp and frame are captured when the entry is built, not when it is added
			// to the log.
			m_timestamp = Time.time;
			m_framecount = Time.frameCount;
		}
	}

	const float LOG_WIDTH = 700.0f;
	const float LOG_PADDING = 10.0f;
	const float LOG_LINE_HEIGHT = 20.0f;
	const float LOG_SCROLL_START = 200.0f;
	const float LOG_FILTER_HEIGHT = 180.0f;
	
	GameObject m_girl;
	GameObject m_companion;
	
	List<EventEntry> m_entries;
	ConsoleVariable m_logEvents;
	ConsoleVariable m_showEvents;
	
	Vector2 m_scrollPos = Vector2.zero;

	// Filtering
	bool m_editFilter = false;
	bool m_includeGirl = true;
	bool m_includeCompanion = true;
	/// <summary>
	/// Sized from the enum name count, which matches the indices only while the values stay
	/// contiguous.
	/// </summary>
	bool[] m_filterStates = new bool[System.Enum.GetNames( typeof( EventType ) ).Length];
	Color[] m_filterColors = new Color [System.Enum.GetNames( typeof( EventType ) ).Length];

	public EventLogger()
	{

	}
	
	public override void OnStart()
	{
		m_logEvents = new ConsoleVariable( "logevents" );
		m_showEvents = new ConsoleVariable( "showevents" );

		m_entries = new List<EventEntry>();

		// Reset filters
		for( int i = 0; i < m_filterStates.Length; i++ )
		{
			m_filterStates[i] = true;
		}

		// And colors for event type in list
		m_filterColors[(int)EventType.Unknown] = Color.white;
		m_filterColors[(int)EventType.Input] = Color.yellow;
		m_filterColors[(int)EventType.Game] = Color.blue;
		m_filterColors[(int)EventType.Animation] = Color.green;
		m_filterColors[(int)EventType.System] = Color.magenta;
		m_filterColors[(int)EventType.CharCtrl] = Color.red;
		m_filterColors[(int)EventType.AnimStateMachine] = Color.cyan;
		m_filterColors[(int)EventType.AI] = Color.grey;
		// Every EventType needs a colour here; a type without one keeps the default colour.
		m_filterColors[(int)EventType.CauseAndEffect] = new Color( 1.0f, 0.55f, 0.0f ); // Orange
	}

	public override void OnUpdate()
	{
		// Grab girl and companion
		if( m_girl == null && m_companion == null)
		{
			m_girl = PlayerManager.GetPlayer( ActorType.Girl );
			m_companion = PlayerManager.GetPlayer( ActorType.Companion );
		}
	}

	public override void OnDrawDebugGUI()
	{
		// Needs both logevents and showevents to be greater than zero.
		if( !Enabled || !Displaying ) return;

		Rect logRect = new Rect( Screen.width - LOG_WIDTH - LOG_PADDING, LOG_PADDING, LOG_WIDTH, Screen.height - LOG_PADDING );

		GUI.color = Color.white;
		GUI.Box( logRect, "Event Log" );

		// Clear button
		if( GUI.Button(
			new Rect( logRect.x + 150.0f, logRect.y + 40.0f, logRect.width - 300.0f, LOG_LINE_HEIGHT ),
			"Clear" ) )
		{
			Clear();
		}
		
		// Toggle filter editing
		if( GUI.Button(
			new Rect( logRect.x + 100.0f, logRect.y + 100.0f,
				logRect.width - LOG_SCROLL_START, LOG_LINE_HEIGHT ),
			m_editFilter ? "Close Filter" : "Edit Filter" ) )
		{
			m_editFilter = !m_editFilter;
		}

		Rect scrollRenderRect = new Rect(
			logRect.x,
			logRect.y + LOG_SCROLL_START,
			logRect.width - LOG_PADDING,
			logRect.height - ( LOG_SCROLL_START + LOG_PADDING ) );

		// The content height grows with the entry count, so the scroll range covers the whole
		// list.
		Rect scrollViewRect = new Rect( 
			0.0f, 0.0f, 
			logRect.width - LOG_LINE_HEIGHT,
			m_entries.Count * LOG_LINE_HEIGHT );

		GUI.Box( scrollRenderRect, string.Empty );

		float x = scrollRenderRect.x + LOG_PADDING;
		// The header row sits 30 pixels above the scroll area, outside the scrolled content.
		float y = scrollRenderRect.y - 30.0f;

		float[] width = new float[]{ 120.0f, 340.0f, 55.0f, 55.0f, 65.0f };

		GUI.Label( new Rect( x, y, width[0], LOG_LINE_HEIGHT ), "Object" );
		x += width[0] + LOG_PADDING;
		GUI.Label( new Rect( x, y, width[1], LOG_LINE_HEIGHT ), "Event Name" );
		x += width[1] + LOG_PADDING;
		GUI.Label( new Rect( x, y, width[2], LOG_LINE_HEIGHT ), "Frame" );
		x += width[2] + LOG_PADDING;
		GUI.Label( new Rect( x, y, width[3], LOG_LINE_HEIGHT ), "Time" );
		x += width[3] + LOG_PADDING;
		GUI.Label( new Rect( x, y, width[4], LOG_LINE_HEIGHT ), "Delta Time" );

		m_scrollPos = GUI.BeginScrollView(
			scrollRenderRect,
			m_scrollPos,
			scrollViewRect, false, false );

		int count = 0;
		
		// The first row's delta is therefore 0, and each later delta is the gap since the previous
		// shown entry.
		float prevTimestamp = m_entries.Count > 0 ? m_entries[0].m_timestamp : 0.0f;

		for( int i = 0; i < m_entries.Count; i++ )
		{
			EventEntry entry = m_entries[i];

			float deltaTime = entry.m_timestamp - prevTimestamp;

			y = count * LOG_LINE_HEIGHT;
			x = LOG_PADDING;

			// Object
			string objectName = entry.m_object == null ? "Unknown" : entry.m_object.name;

			// The girl and companion get fixed labels in place of their object names.
			if( entry.m_object == m_girl ) objectName = "Girl";
			else if( entry.m_object == m_companion ) objectName = "Companion";

			GUIStyle lineStyle = new GUIStyle();
			lineStyle.normal.textColor = m_filterColors[(int)entry.m_type];

			GUI.Label( new Rect( x, y, width[0], LOG_LINE_HEIGHT ), objectName, lineStyle );
			x += width[0] + LOG_PADDING;

			// Name
			GUI.Label( new Rect( x, y, width[1], LOG_LINE_HEIGHT ), entry.m_name, lineStyle );
			x += width[1] + LOG_PADDING;

			// Frame
			GUI.Label( new Rect( x, y, width[2], LOG_LINE_HEIGHT ), entry.m_framecount.ToString(), lineStyle );
			x += width[2] + LOG_PADDING;

			// Time
			GUI.Label( new Rect( x, y, width[3], LOG_LINE_HEIGHT ), entry.m_timestamp.ToString( "N3" ), lineStyle );
			x += width[3] + LOG_PADDING;

			// Delta Time
			GUI.Label( new Rect( x, y, width[4], LOG_LINE_HEIGHT ), deltaTime.ToString( "N4" ), lineStyle );
			x += width[4] + LOG_PADDING;

			// Backup
			prevTimestamp = entry.m_timestamp;

			count++;
		}

		GUI.EndScrollView();

		// Render all of the filter options
		if( m_editFilter )
		{
			Rect filterBounds = new Rect(
				logRect.x + 50.0f,
				logRect.y + 100.0f + LOG_LINE_HEIGHT,
				logRect.width - 100.0f,
				LOG_FILTER_HEIGHT );

			// The repeated boxes stack their translucency to make the filter panel nearly opaque
			// over the log.
			GUI.Box( filterBounds, string.Empty ); // One giant background box
			GUI.Box( filterBounds, string.Empty ); // Push more opaque
			GUI.Box( filterBounds, string.Empty ); // Push more opaque
			GUI.Box( filterBounds, string.Empty ); // Push more opaque
			GUI.Box( filterBounds, string.Empty ); // Push more opaque

			string[] names = System.Enum.GetNames( typeof( EventType ) );

			GUIStyle filterStyle = new GUIStyle();
			for( int i = 0; i < names.Length; i++ )
			{
				// The enum names are split into two columns. With nine types, half is 5, so the
				// left column holds five.
				int half = Mathf.CeilToInt( names.Length / 2.0f );

				bool secondCol = i >= half;

				float xStart = secondCol ? filterBounds.x + filterBounds.width * 0.5f + LOG_PADDING : filterBounds.x + 60.0f;
				// Indices start at 1 so the first row sits one line below the top of the box.
				int index = secondCol ? i - ( half ) + 1 : i + 1;

				Rect toggleRect = new Rect( xStart, filterBounds.y + index * LOG_LINE_HEIGHT, 150.0f, LOG_LINE_HEIGHT );

				// set the color
				filterStyle.normal.textColor = m_filterColors[i];
				m_filterStates[i] = GUI.Toggle( toggleRect, m_filterStates[i], string.Empty );

				GUI.Label( new Rect( toggleRect.x + LOG_LINE_HEIGHT, toggleRect.y, toggleRect.width, toggleRect.height ), names[i], filterStyle );
			}

			m_includeGirl = GUI.Toggle(
				new Rect(
					filterBounds.x + 40.0f,
					filterBounds.y + 140.0f, 150.0f, LOG_LINE_HEIGHT ) ,
				m_includeGirl,
				"Include Girl" );

			m_includeCompanion = GUI.Toggle(
				new Rect(
					filterBounds.x + filterBounds.width * 0.5f + LOG_PADDING,
					filterBounds.y + 140.0f, 150.0f, LOG_LINE_HEIGHT ),
				m_includeCompanion,
				"Include Companion" );
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="EventLogger"/> is enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if enabled; otherwise, <c>false</c>.
	/// </value>
	public bool Enabled
	{
		get
		{
			if( m_logEvents != null && m_logEvents.Integer > 0 )
			return true;
			else
			return false;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="EventLogger"/> is displaying.
	/// </summary>
	/// <value>
	/// <c>true</c> if displaying; otherwise, <c>false</c>.
	/// </value>
	public bool Displaying
	{
		get
		{
			if( m_showEvents != null && m_showEvents.Integer > 0)
				return true;
			else
				return false;
		}
	}

	/// <summary>
	/// Gets the list of events that were logged.
	/// </summary>
	/// <value>
	/// The event list.
	/// </value>
	public List<EventEntry> EventList
	{
		get { return m_entries; }
	}

	/// <summary>
	/// Adds the specified event to log if it passes the filter test.
	/// </summary>
	/// <param name="entry">Entry.</param>
	void Add( ref EventEntry entry )
	{
		// Before we save it, determine if this entry passes our filters
		if( !FilterEntry( entry ) )
			return;

		m_entries.Add( entry );
		UpdateAutoScroll();
	}

	/// <summary>
	/// Clear the list of logged events.
	/// </summary>
	void Clear()
	{
		m_entries.Clear();
		UpdateAutoScroll();
	}

	/// <summary>
	/// A filter test determines if an entry will pass. If it passes the 
	/// returned value is true. If it does not pass, the value is false and
	/// the entry is not saved to the log.
	/// </summary>
	/// <returns><c>true</c>, if entry will pass, <c>false</c> otherwise.</returns>
	/// <param name="entry">Entry.</param>
	bool FilterEntry( EventEntry entry )
	{
		// Filters are applied when an entry is added. Entries already logged are not re-filtered
		// when a setting changes.
		if( !m_includeGirl &&
			entry.m_object != null &&
			entry.m_object == m_girl )
			return false;

		if( !m_includeCompanion &&
			entry.m_object != null &&
			entry.m_object == m_companion )
			return false;

		return m_filterStates[(int)entry.m_type];
	}

	/// <summary>
	/// Updates the auto scroll to ensure we can see the bottom of the list
	/// at all times.
	/// </summary>
	void UpdateAutoScroll()
	{
		// The offset is set to the full content height, which the scroll view clamps to the
		// bottom.
		m_scrollPos.y = m_entries.Count * LOG_LINE_HEIGHT;
	}

	#region Static
	
	/// <summary>
	/// A utility method that will log out an event entry.
	/// </summary>
	/// <param name="entry">Entry.</param>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void Log( EventLogger.EventEntry entry )
	{
		// Checks this instance's console variable, but adds the entry to the acquired logger
		// instead.
		if( m_logEvents == null ||
			m_logEvents.Integer == 0 ) return;
		
		EventLogger logger = Game.Acquire<EventLogger>();
		
		if( logger != null )
		{
			logger.Add( ref entry );
		}
	}


	/// <summary>
	/// A utility method that will log out an event entry.
	/// </summary>
	/// <param name="_type">_type.</param>
	/// <param name="_object">_object.</param>
	/// <param name="_name">_name.</param>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void Log( EventLogger.EventType _type, GameObject _object, string _name )
	{
		if( m_logEvents == null || m_logEvents.Integer == 0 ) return;
	
		EventLogger logger = Game.Acquire<EventLogger>();
		
		if( logger != null )
		{
			EventLogger.EventEntry entry = new EventEntry( _type, _object, _name );
			logger.Add( ref entry );
		}
    }

	/// <summary>
	/// Gets the instance of the EventLogger.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static EventLogger Instance
	{
		get
		{
			return Game.Acquire<EventLogger>();
		}
	}
	#endregion
}
