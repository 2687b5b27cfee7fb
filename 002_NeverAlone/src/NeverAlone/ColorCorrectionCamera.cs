/*
 * Sends a composition render texture to the screen just before this camera renders, either through
 * a color-correction material or as a plain copy. The mode is one of three values shared by every
 * instance. Awake sets it to None unless OverrideMode has already run, and Start applies it by
 * choosing the material and turning AmplifyColorEffect on or off.
 */
using UnityEngine;

namespace NeverAlone
{
    public class ColorCorrectionCamera : MonoBehaviour
    {
        public enum Mode
        {
            LinearToGamma,
            LUT,
            None
        }

        public RenderTexture m_composition;
        public Material m_postProcess;
        public Material m_linearToGamma;

        public AmplifyColorEffect m_amplifyColor;

        public static Mode mode { get; private set; }
        /// <summary>
        /// Once set, a later Awake keeps the overridden mode instead of going back to None.
        /// </summary>
        static bool hasOverriddenMode { get; set; }

        void Awake()
        {
            if (hasOverriddenMode)
            {
                return;
            }

            mode = Mode.None;
        }

        void Start()
        {
            ApplyMode();
        }

        public void SetColorCorrectionTexture(RenderTexture t)
        {
            m_composition = t;
        }

        private void OnPreRender()
        {
            if (m_composition == null)
            {
                return;
            }

            if (m_postProcess != null)
            {
                // A blit with no target render texture draws to the screen.
                Graphics.Blit(m_composition, m_postProcess);
            }
            else
            {
                Graphics.Blit(m_composition, (RenderTexture)null);
            }

            // The composition's contents are not needed after the copy, so it can be rendered
            // again next frame.
            m_composition.DiscardContents();
        }

        public static void OverrideMode(Mode m)
        {
            mode = m;
            hasOverriddenMode = true;
            // The mode is applied at once only on the first ColorCorrectionCamera found; others
            // pick it up at their Start.
            ColorCorrectionCamera ccParticipantCamera = FindObjectOfType<ColorCorrectionCamera>();
            ccParticipantCamera.ApplyMode();
        }

        public static void ToggleOverrideMode()
        {
            // Steps through the declaration order and wraps around: None (2) goes to (2 + 1) % 3 =
            // 0, LinearToGamma.
            Mode nextMode = (Mode)(((int)mode + 1) % System.Enum.GetValues(typeof(Mode)).Length);
            OverrideMode(nextMode);
        }

        void ApplyMode()
        {
            switch (mode)
            {
                case Mode.None:
                    // Without a material, OnPreRender copies the composition to the screen
                    // unchanged.
                    m_postProcess = null;
                    EnableLUT(false);
                    break;
                case Mode.LUT:
                    m_postProcess = null;
                    EnableLUT(true);
                    break;
                case Mode.LinearToGamma:

                    //linear to gamma correction
                    m_postProcess = m_linearToGamma;
                    EnableLUT(false);
                    break;
            }
        }

        void EnableLUT(bool enable)
        {
            AmplifyColorEffect ce = amplifyColor;
            if (ce == null)
            {
                return;
            }

            if (enable)
            {
                ce.enabled = true;
            }
            else
            {
                ce.enabled = false;
            }
        }

        AmplifyColorEffect amplifyColor
        {
            // Fetched lazily from this GameObject; when none is present, EnableLUT does nothing.
            get
            {
                if (m_amplifyColor == null)
                {
                    m_amplifyColor = GetComponent<AmplifyColorEffect>();
                }

                return m_amplifyColor;
            }
        }
    }
}
