using UnityEngine;

/// <summary>
/// Lifecycle hooks for a service; every hook defaults to doing nothing.
/// </summary>
public abstract class SystemService
{
    protected SystemService()
    {
    }

    /// <summary>Called just before the first update call. All Awake's will have been called.</summary>
    public virtual void OnStart()
    {
    }

    /// <summary>OnLateStart should be used by any systems that need to use (or initialize) other systems.</summary>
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
}
