/*
 * Base page behaviour for a UIStack. Push, pop and pop-all go to the nearest UIStack above this
 * object and do nothing without one, and pushed pages are instantiated as siblings of this page.
 * The default hooks activate the page on push and show, deactivate it on hide, and destroy it on
 * pop.
 */
using UnityEngine;
using MIVIRO.UI;

namespace NeverAlone.UI
{
	public class UIPageBehavior : MonoBehaviour, IUIPage
	{
		public bool Active { get; set; }

		public void PushUIPage(GameObject pagePrefab)
		{
			UIStack stack = GetComponentInParent<UIStack>();
            if (stack != null)
			{
				GameObject page = Instantiate(pagePrefab) as GameObject;
                page.transform.SetParent(this.transform.parent, false);
                UIPageBehavior pageBehavior = page.GetComponent<UIPageBehavior>();
                stack.Push(pageBehavior);
			}
		}

		public void PopUIPage()
		{
			UIStack stack = GetComponentInParent<UIStack>();
            if (stack != null)
			{
                stack.Pop();
			}
		}

        public void PopAllPages()
        {
            UIStack stack = GetComponentInParent<UIStack>();
            if (stack != null)
            {
                stack.PopAll();
            }
        }

		public virtual void OnPush(bool doTransition) { gameObject.SetActive(true); }
		public virtual void OnPop(bool doTransition) { Destroy(this.gameObject); }
		public virtual void OnShow(bool doTransition) { gameObject.SetActive(true); }
		public virtual void OnHide (bool doTransition) { gameObject.SetActive(false); }

		protected virtual void Awake() { }
		protected virtual void Start() { }
	}
}
