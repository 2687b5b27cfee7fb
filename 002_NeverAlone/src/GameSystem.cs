/*
 * A base IAgent with empty virtual lifecycle, debug-GUI and settings hooks, so a subclass
 * overrides only the hooks it needs.
 */
using UnityEngine;

public class GameSystem : IAgent 
{
	public GameSystem()
	{
	}

    public virtual void OnStart()
    {
    }

    public virtual void OnLateStart()
    {
    }

    public virtual void OnShutdown()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnDrawDebugGUI()
    {
    }

    public virtual void OnSaveSettings(GamestateSerializer ser)
    {
    }

    public virtual void OnLoadSettings(GamestateSerializer ser)
    {
    }

	
};
