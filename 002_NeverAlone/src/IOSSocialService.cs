/*
 * Uses MobileSocialService unchanged and adds no platform calls of its own.
 */
using UnityEngine;

public class IOSSocialService : MobileSocialService
{
	public IOSSocialService() : base() {}
}
