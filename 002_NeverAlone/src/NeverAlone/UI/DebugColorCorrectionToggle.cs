/*
 * Toggle flips ColorCorrectionCamera's override mode. The optional Text label then shows the
 * current mode's name, and it is also refreshed whenever this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
    public class DebugColorCorrectionToggle : MonoBehaviour
    {
        [SerializeField]
        private Text m_text;

        public void Toggle()
        {
            ColorCorrectionCamera.ToggleOverrideMode();
            SetText();
        }

        void OnEnable()
        {
            SetText();
        }

        private void SetText()
        {
            if(m_text)
            {
                m_text.text = ColorCorrectionCamera.mode.ToString();
            }
        }
    }
}
