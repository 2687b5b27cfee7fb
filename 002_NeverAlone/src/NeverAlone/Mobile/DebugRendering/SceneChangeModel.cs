/*
 * Collects the SceneChange components in memory and groups them by concrete type into
 * SceneChangeBlocks, one block per type; each Load replaces the previous array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	public class SceneChangeModel
	{
		public SceneChangeBlock[] sceneChanges { get; private set; }

		public void Load()
		{
			// Find all SceneChanges
			SceneChange[] sceneChanges = Resources.FindObjectsOfTypeAll<SceneChange>();

			// Create Blocks by Type
			Dictionary<Type, List<SceneChange>> typeToInstances = new Dictionary<Type, List<SceneChange>>();
			// Resources.FindObjectsOfTypeAll also returns inactive objects, so objects deactivated
			// by RenderingFix_DisableGameObject still appear and can be undone.
			foreach( SceneChange change in sceneChanges )
			{
				List<SceneChange> blockInstances;
				if( ! typeToInstances.TryGetValue( change.GetType(), out blockInstances ) )
				{
					blockInstances = new List<SceneChange>();
					typeToInstances[change.GetType()] = blockInstances;
				}
				blockInstances.Add( change );
			}

			List<SceneChangeBlock> blocks = new List<SceneChangeBlock>();
			// Block order follows dictionary enumeration, which is not sorted by type name.
			foreach( KeyValuePair<Type, List<SceneChange>> item in typeToInstances )
			{
				blocks.Add( new SceneChangeBlock( item.Key, item.Value.ToArray() ) );
			}

			// Setup data
			this.sceneChanges = blocks.ToArray();
		}
	}
}
