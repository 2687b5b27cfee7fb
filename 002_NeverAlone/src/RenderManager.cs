/*
 * Reached through Game.Acquire; VSyncDepth always returns -1 and the VSync push, pop and clear
 * calls do nothing.
 */
using UnityEngine;

public class RenderManager : GameSystem 
{
	public static RenderManager Instance {
		get {
			return Game.Acquire<RenderManager>();
		}
	}
	
	public int VSyncDepth {
		get {
			return -1;
		}
	}
	
	public void PushVSync() {
		
	}
	
	public void PopVSync() {
		
	}
	
	public void ClearVSync() {
		
	}
}
