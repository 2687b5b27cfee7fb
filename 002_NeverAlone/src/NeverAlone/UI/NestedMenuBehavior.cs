using UnityEngine;
using MIVIRO.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Ability to add a nested menus that encapsulate a number of UIPages. The nested menu can 
	/// be navigated with the top level navigation buttons using a UIStack component
	/// </summary>
	[RequireComponent(typeof(UIStack))]
	public class NestedMenuBehavior : MonoBehaviour
	{
		[SerializeField] private UIPageBehavior m_initialPage;
		
		private UIStack m_uiStack;

		private void Awake()
		{
			m_uiStack = GetComponent<UIStack>();
		}

		private void Start()
		{
			if (m_initialPage != null)
			{
				// Runs in Start so the UIStack cached in Awake is available.
				m_uiStack.Push(m_initialPage);
			}
		}

		public void PushUIPage ( GameObject uiPagePrefab )
		{
			GameObject uiPage = GameObject.Instantiate(uiPagePrefab) as GameObject;
			uiPage.transform.SetParent(transform, false);
			m_uiStack.Push(uiPage.GetComponent<UIPageBehavior>());
	    }
	}
}
