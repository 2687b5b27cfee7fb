/*
 * Destroys its own game object on Awake unless this is a demo build.
 */
using UnityEngine;

public class DemoObject : MonoBehaviour
{	
	void Awake()
	{
		if( !MIVIRO.Build.DemoBuild )
		{
			Destroy( gameObject );
			return;
		}
	}
}
