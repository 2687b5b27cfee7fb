/*
 * Groups the SceneChange instances of one concrete type so a menu can apply or revert them
 * together and show progress; DoChange and UndoChange each walk the instances, then raise Updated
 * once so listeners redraw.
 */
using System;

namespace NeverAlone.Mobile.DebugRendering
{
	public class SceneChangeBlock
	{
		public SceneChangeBlock( Type type, SceneChange[] instances )
		{
			changeType = type;
			this.instances = instances;
		}

		public Type   	    changeType	{ get; private set; }
		public SceneChange[] instances	{ get; private set; }

		public int totalInstances
		{
			get
			{
				return instances.Length;
			}
		}

		/// <summary>
		/// Recounted on each read by polling isDone, so it also reflects changes made outside this
		/// block; with 3 of 5 instances done it returns 3.
		/// </summary>
		public int totalDone
		{
			get
			{
				int nDone = 0;
				foreach( SceneChange sceneChange in instances )
				{
					if( sceneChange.isDone )
					{
						nDone++;
					}
				}
				return nDone;
			}
		}

		public void DoChange()
		{
			foreach( SceneChange sceneChange in instances )
			{
				sceneChange.DoChange();
			}

			if( Updated != null )
			{
				Updated();
			}
		}

		public void UndoChange()
		{
			foreach( SceneChange sceneChange in instances )
			{
				sceneChange.UndoChange();
			}

			if( Updated != null )
			{
				Updated();
			}
		}

		// Gets notified when their is a update to the bock items do or undo
		public Action Updated;
	}
}
