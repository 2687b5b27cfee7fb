/*
 * Extends the page slider so that, in Awake after the base checks, it collects every active
 * DynamicPageControlIconBehavior in its own hierarchy and exposes them as a list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NeverAlone.UI
{
	public class DynamicPageControl : PageControlSlider
	{
		private List<DynamicPageControlIconBehavior> m_icons;

		public List<DynamicPageControlIconBehavior> Icons
		{
			get
			{
				return m_icons;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			DynamicPageControlIconBehavior[] icons = GetComponentsInChildren<DynamicPageControlIconBehavior>();
			m_icons = new List<DynamicPageControlIconBehavior>(icons);
		}
	}
}
