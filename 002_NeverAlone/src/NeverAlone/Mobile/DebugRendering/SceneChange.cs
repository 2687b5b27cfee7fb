using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	//  This Script needs to be placed as the root node of an object that is going to be disabled at runtime
	public abstract class SceneChange : MonoBehaviour
	{
		abstract protected void ApplyDoChange();
		abstract protected void ApplyUndoChange();
		abstract public bool isDone
		{
			get;
		}
		
		void Awake()
		{
			// If Set to undo the chage then do it at startup
			if( PlayerPrefs.GetInt( this.GetType().Name ) == (int)Rendering.DoUndo.UNDO )
			{
				ApplyUndoChange();
			}
			//NOTE: otherwise, default behavior is to do the change.
			//this way, as new content is deployed, all changes will register by default on new material
		}

		public void DoChange()
		{
			// Set PlayerSettings to Do Change
			// ie; NO PlayerSettings or PlayerSettings set to Do
			PlayerPrefs.DeleteKey( this.GetType().Name );
			// Do the Change
			ApplyDoChange();
		}
		
		public void UndoChange()
		{
			// Set Player Settings
			PlayerPrefs.SetInt( this.GetType().Name, (int) Rendering.DoUndo.UNDO );
			// Undo the change
			ApplyUndoChange();
		}
		
	}
}
