/*
 * Holds an ordered list of agents and passes each lifecycle call to all of them. Start, LateStart
 * and Update run front to back, and Shutdown runs back to front. Exceptions from those four are
 * caught per agent and dropped, so one failing agent does not stop the others. Debug GUI and
 * settings calls let exceptions propagate.
 */
using System;
using System.Collections.Generic;


public class Supervisor<T> where T:IAgent
{
    List<T> m_agents;

    public Supervisor()
    {
        m_agents = new List<T>();
    }

    /// <summary>
    /// Duplicates are allowed, and Remove drops only the first matching entry.
    /// </summary>
    public void Add(T agent)
    {
        m_agents.Add(agent);
    }

    public void Remove(T agent)
    {
        m_agents.Remove(agent);
    }

    public int GetAgentCount()
    {
        return m_agents.Count;
    }

    public IAgent GetAgentAtIndex(int index)
    {
        // An out-of-range index returns null instead of throwing. With 3 agents, index 3 returns
        // null.
        if(index < 0 || index > GetAgentCount() - 1)
        {
            return null;
        }

        return m_agents[index];
    }

    /// <summary>
    /// Returns the first agent that is a U, or default(T) when none is.
    /// </summary>
    public T GetAgent<U>()
    {
        for (int i = 0; i < m_agents.Count; ++i)
        {
            if (m_agents[i] is U)
            {
                return m_agents[i];
            }
        }

        return default(T);
    }

    public void Clear()
    {
        m_agents.Clear();
    }

    public void Start()
    {
        // The game is checked before any agent starts.
        Game.CheckValidGame();

        for (int i = 0; i < m_agents.Count; ++i)
        {
            try
            {
                m_agents[i].OnStart();
            }
            catch (Exception)
            {
            }
        }
    }

    public void Shutdown()
    {
        // Agents shut down in reverse order of addition.
        for (int i = m_agents.Count - 1; i >= 0; --i)
        {
            try
            {
                m_agents[i].OnShutdown();
            }
            catch (Exception)
            {
            }
        }
    }

    public void LateStart()
    {
        for (int i = 0; i < m_agents.Count; ++i)
        {
            try
            {
                m_agents[i].OnLateStart();
            }
            catch (Exception)
            {
            }
        }
    }
 
    public void Update()
    {
        for (int i = 0; i < m_agents.Count; ++i)
        {
            // Update skips null entries. Start, LateStart and Shutdown rely on the catch block for
            // them instead.
            if (m_agents[i] != null)
            {
                try
                {
                    m_agents[i].OnUpdate();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public void DrawDebugGUI()
    {
        for (int i = 0; i < m_agents.Count; ++i)
        {
            m_agents[i].OnDrawDebugGUI();
        }
    }


    public void OnSaveSetttings(GamestateSerializer ser)
    {
        for (int i = 0; i < m_agents.Count; ++i)
        {
            if (m_agents[i] != null)
            {
                m_agents[i].OnSaveSettings(ser);
            }
        }

    }

    public void OnLoadSetttings(GamestateSerializer ser)
    {
        for (int i = 0; i < m_agents.Count; ++i)
        {
            if (m_agents[i] != null)
            {
                m_agents[i].OnLoadSettings(ser);
            }

        }
    }
    
};
