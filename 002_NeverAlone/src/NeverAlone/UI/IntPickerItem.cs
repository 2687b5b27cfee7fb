/*
 * A picker item that carries a fixed integer set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

using NeverAlone.UI;


namespace NeverAlone.UI
{
	public class IntPickerItem : PickerItemBehavior
	{
		[SerializeField] private int m_value;

		public int Value
		{
			get
			{
				return m_value;
			}
		}
	}
}
