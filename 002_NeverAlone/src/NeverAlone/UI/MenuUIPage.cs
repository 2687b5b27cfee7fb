/*
 * Page base that fades its canvas group in on push and on show when a transition is requested. On
 * hide or pop with a transition, it fades out and then disables or destroys its GameObject from
 * the fade's completion callback. Without a transition, hide and pop defer to the base behavior
 * straight away.
 */
using UnityEngine;

namespace NeverAlone.UI
{
	/// <summary>
	/// Adds a UICanvasGroup with support for performing fade transitions.
	/// </summary>
	[RequireComponent(typeof(CanvasGroupFadingBehavior))]
	public class MenuUIPage : UIPageBehavior
	{
		protected CanvasGroupFadingBehavior m_fader;

		public override void OnPush(bool doTransition)
		{
			base.OnPush(doTransition);

			if(doTransition)
			{
				m_fader.FadeTo(1.0f);
			}
		}

		public override void OnShow(bool doTransition)
		{
			base.OnShow(doTransition);

			if(doTransition)
			{
				m_fader.FadeTo(1.0f);
			}
		}

		public override void OnHide(bool doTransition)
		{
			if(doTransition)
			{
				// On the transition path, base.OnHide is not called; Disable runs once the fade
				// reaches zero.
				m_fader.FadeTo(0.0f, Disable);
			}
			else
			{
				base.OnHide(doTransition);
			}
		}

		public override void OnPop(bool doTransition)
		{
			if(doTransition)
			{
				m_fader.FadeTo(0.0f, Destroy);
			}
			else
			{
				base.OnPop(doTransition);
			}
		}

		protected override void Awake()
		{
			base.Awake();

			m_fader = GetComponent<CanvasGroupFadingBehavior>();
		}

		protected void Destroy()
		{
			Destroy(gameObject);
		}

		protected void Disable()
		{
			gameObject.SetActive(false);
		}
	}
}
