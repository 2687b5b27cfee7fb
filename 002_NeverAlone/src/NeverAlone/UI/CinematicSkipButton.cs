/*
 * A UI Button that fades in and out through a CanvasGroup, setting interactable in step so a
 * hidden button takes no clicks. Awake caches both components, so Show and Hide depend on Awake
 * having run.
 */
#pragma warning disable 0109

namespace NeverAlone.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(CanvasGroupFadingBehavior))]
	public class CinematicSkipButton : Button
	{
		private CanvasGroupFadingBehavior m_fader;
		private CanvasGroup m_group;

		public void Show()
		{
			m_group.interactable = true;
			m_fader.FadeTo(1.0f, null);
		}

		public void Hide()
		{
			m_group.interactable = false;
			m_fader.FadeTo(0.0f, null);
		}

		protected override void Awake()
		{
			base.Awake();

			m_fader = GetComponent<CanvasGroupFadingBehavior>();
			m_group = GetComponent<CanvasGroup>();
		}
	}
}
