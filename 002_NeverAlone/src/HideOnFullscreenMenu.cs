/*
 * An empty component that adds no data or behaviour of its own.
 */
using UnityEngine;

public class HideOnFullscreenMenu : MonoBehaviour
{
	public HideOnFullscreenMenu()
	{
	}
}
