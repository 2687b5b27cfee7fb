using System;
using System.Collections.Generic;

/// <summary>Generic statemachine state data base class</summary>
public abstract class StateData : EventArgs
{
}

/// <summary>Generic statemachine state base class</summary>
public abstract class StateBase
{
	private StateData m_data;
	
	protected StateBase()
	{}
	
	protected StateBase(StateData data)
	{
		m_data = data;
	}
	
	public virtual void OnEnter()
	{}
	
	public virtual void OnUpdate()
	{}
	
	public virtual void OnExit()
	{}
}

/// <summary>Generic statemachine base for enums</summary>
public class StatemachineBase<T> where T : IConvertible
{
	protected Dictionary<int, StateBase> m_states;
	
	protected T m_enumType;
	
	protected StateBase m_current;
	protected int m_currentState;
	protected int m_nextState;
	
	/// <summary>Constructor initialises the member variables</summary>
	public StatemachineBase()
	{
		// Checked at runtime because the generic constraint cannot require an enum.
		if (!typeof(T).IsEnum) 
		{
			throw new ArgumentException("T must be an enumerated type");
		}
		
		m_states = new Dictionary<int, StateBase>();
		// Current and requested states both start at 0. Update does nothing until ActiveState is
		// set to another value.
		m_currentState = 0;
	}
	
	/// <summary>Number of states in state tables</summary>
	public int Count
	{
		get { return m_states.Count; }
	}

	/// <summary>Get or set the current state</summary>
	public T ActiveState
	{
		get
		{
			return (T)Enum.ToObject(typeof(T), m_currentState);
		}
		set
		{
			// Only records a request. The change happens on the next Update, and the getter
			// reports the old state until then.
			m_nextState = Convert.ToInt32(value);
		}
	}
	
	/// <summary>Add states to the state table</summary>
	public void AddState(T key, StateBase state)
	{
		int tmpKey = Convert.ToInt32(key);
		
		//do not add state if it already exists
		if (m_states.ContainsKey(tmpKey))
		{
			return;
		}
		
		m_states.Add(tmpKey, state);
	}
	
	/// <summary>State machine update loop</summary>
	public virtual void Update()
	{
		//We only want to do something if there's a state change request
		if (m_nextState != m_currentState)
		{
			StateBase temp;
			// For an unregistered value the reported state still changes, while the previous state
			// object stays current and keeps getting OnUpdate.
			if (m_states.TryGetValue(m_nextState, out temp))
			{
				if (m_current != null)
				{
					m_current.OnExit();
				}
				
				m_current = temp;
				
				m_current.OnEnter();
				// A newly entered state gets its first OnUpdate in the same call.
				m_current.OnUpdate();
			}

			m_currentState = m_nextState;
		}
		else if (m_current != null)
		{
			m_current.OnUpdate();
		}
	}
}
