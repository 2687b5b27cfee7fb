/*
 * Shows or hides a title object each frame from the game state. It hides the title while no
 * GamestateManager exists or any MenuPanel is showing, and shows it once the state reaches
 * ActiveGame or later. Show acts only when the requested state differs from the last one, so the
 * letter and cause-and-effect resets run once per reveal.
 */
using UnityEngine;

namespace NeverAlone
{
    public class ShowTitleWhenNoMenusOpen : MonoBehaviour
    {

        public GameObject m_title;
		public CauseAndEffectSystem m_ces;
        private TimedAlphaMorpher[] m_letters;
        private Renderer[] m_renderers;

        // Use this for initialization
        void Start()
        {
            // Inactive children are included so the renderers and letters are found while the
            // title is hidden.
            m_renderers = m_title.GetComponentsInChildren<Renderer>(true);
            m_letters = m_title.GetComponentsInChildren<TimedAlphaMorpher>(true);
        }

        // Update is called once per frame
        void Update()
        {
            GamestateManager gsm = GameObjectSingleton<GamestateManager>.Instance;
            if (gsm == null)
            {
                Show(false);
                return;
            }

            if (MenuPanel.IsShowingAnyPanel() )
            {
                Show(false);
                return;
            }

            // With no menu open, states below ActiveGame leave the title as it is.
            if ((int)gsm.GetGamestate() >= (int)GamestateManager.GameState.ActiveGame)
            {
                Show(true);
                return;
            }
        }

        bool isShowing { get; set; }

        private void Show(bool show)
        {
            // isShowing starts false, so a first call with false changes nothing and the renderers
            // keep their scene state.
            if (isShowing == show) return;
            isShowing = show;

            if (show)
            {
                if (!m_title.activeSelf)
                {
                    m_title.SetActive(true);
                   
                }
                for (int i = 0; i < m_letters.Length; ++i)
                {
                    m_letters[i].HideAndReset();
                }
				m_ces.ResetSystem();
            }
            for (int i = 0; i < m_renderers.Length; ++i)
            {
                m_renderers[i].enabled = show;
            }
        }
    }
}
