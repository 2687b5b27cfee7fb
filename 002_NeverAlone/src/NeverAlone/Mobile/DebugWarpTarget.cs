/*
 * Labels itself with a scene name, falling back to the GameObject's name when none is set, and
 * loads that scene by name in GoToScene.
 */
using UnityEngine;
using MIVIRO;

namespace NeverAlone.Mobile
{
	public class DebugWarpTarget : MonoBehaviour
	{
		public string m_sceneName;

		// Use this for initialization
		void Start ()
		{
			if( string.IsNullOrEmpty( m_sceneName ) )
			{
				m_sceneName = name;
			}

			UILabel myText = GetComponentInChildren<UILabel>();
			myText.text = m_sceneName;
		}
		
		public void GoToScene ()
		{
			Application.LoadLevel( m_sceneName );
		}
	}
}
