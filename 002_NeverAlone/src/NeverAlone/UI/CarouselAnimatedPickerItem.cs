/*
 * Implements IAnimatedPickerItem by mapping a value to scale and alpha. Values at or below 0 snap
 * to m_fromScale and alpha 0. Values at or above 1 snap to m_toScale and alpha 1. Values in
 * between are eased with Easing.QuadInOut, then used both to interpolate the scale and as the
 * alpha for every listed CanvasRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

using MIVIRO.Unity.Utils;

namespace NeverAlone.UI
{
	public class CarouselAnimatedPickerItem : MonoBehaviour, IAnimatedPickerItem
	{
		[Header("Scaling")]
		[SerializeField] private Vector3 m_fromScale = Vector3.one;
		[SerializeField] private Vector3 m_toScale = new Vector3(1.35f, 1.35f, 1.0f);
	
		[Header("Fading")]
		[SerializeField] private List<CanvasRenderer> m_renderersToFade = new List<CanvasRenderer>();

		/// <summary>
		/// Set once in Awake as m_toScale - m_fromScale. With the default scales it is (0.35, 0.35,
		/// 0).
		/// </summary>
		private Vector3 m_deltaScale;

		public Vector3 Position
		{
			get
			{
				return transform.position;
			}
		}

		public void SetAnimationValue(float value)
		{
			if (value <= 0.0f)
			{
				// Use minimum values
				transform.localScale = m_fromScale;
				SetRendererAlphaValues(0.0f);
			}
			else if (value >= 1.0f)
			{
				// Use maximum values
				transform.localScale = m_toScale;
				SetRendererAlphaValues(1.0f);
			}
			else
			{
				float easedValue = Easing.QuadInOut(value, 1.0f);

				// For example, with the default scales an eased value of 0.5 gives 1 + 0.5 * 0.35
				// = 1.175 on x and y, while z stays 1.
				transform.localScale = m_fromScale + (easedValue * m_deltaScale);
				SetRendererAlphaValues(Easing.QuadInOut(value, 1.0f));
			}
		}
	
		private void Awake()
		{
			m_deltaScale = m_toScale - m_fromScale;
		}

		private void SetRendererAlphaValues(float alpha)
		{
			for (int i = 0; i < m_renderersToFade.Count; ++i)
			{
				CanvasRenderer renderer = m_renderersToFade[i];
				// Only alpha is replaced, so each renderer keeps its own RGB.
				Color color = renderer.GetColor();
				color.a = alpha;
				renderer.SetColor(color);
			}
		}
	}
}
