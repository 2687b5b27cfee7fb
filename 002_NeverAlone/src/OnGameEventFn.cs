using UnityEngine;

/// <summary>
/// A listener of GameEventManager: the event, the object that raised it and its arguments.
/// </summary>
public delegate void OnGameEventFn(GameEvent evt, GameObject instigator, GameEventArgs args);
