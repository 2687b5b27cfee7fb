using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MIVIRO.UI
{
    ///<summary>A text field with an optional character limit that reports each change of its text.</summary>
    public class InputField : MonoBehaviour
    {
        public class OnChangeEvent : UnityEvent<string> {}

        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private int m_CharacterLimit = 0;

        private OnChangeEvent m_OnValueChange = new OnChangeEvent();

        ///<summary>Raised with the new text whenever it changes.</summary>
        public OnChangeEvent onValueChange
        {
            get { return m_OnValueChange; }
        }

        ///<summary>Longer text is cut to characterLimit; a limit of 0 means none.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
                    newText = newText.Substring(0, m_CharacterLimit);

                if (SetPropertyUtility.SetClass(ref m_Text, newText))
                    m_OnValueChange.Invoke(m_Text);
            }
        }

        ///<summary>A lower limit also cuts the text already there.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_CharacterLimit, Mathf.Max(0, value)))
                    text = m_Text;
            }
        }
    }
}
