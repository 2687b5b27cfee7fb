/*
 * Row in the variable database display. Its Name, Value and Type properties read and write their
 * three labels directly, so the label text is the only state the row keeps.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	public class VarDbEntryBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_nameText;

		[SerializeField]
		private Text m_valueText;

		[SerializeField]
		private Text m_typeText;

		public string Name { get { return m_nameText.text; } set { m_nameText.text = value; } }

		public string Value { get { return m_valueText.text; } set { m_valueText.text = value; } }

		public string Type { get { return m_typeText.text; } set { m_typeText.text = value; } }
	}
}
