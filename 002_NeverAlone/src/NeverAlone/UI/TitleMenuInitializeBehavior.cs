/*
 * Shows the title menu once. Update polls the game state until it reaches IntroMovie or later. It
 * then starts a coroutine that waits m_showTitleDelay seconds and pushes a new TitleMenuUIPage
 * onto the UI stack. No page is pushed if no UIManager is found then.
 */
using System.Collections;
using UnityEngine;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    public class TitleMenuInitializeBehavior : MonoBehaviour
    {
        [SerializeField] private TitleMenuUIPage m_titleUIPagePrefab;
        /// <summary>
        /// Set before the coroutine starts, so later frames cannot start a second one.
        /// </summary>
        private bool m_titleCreated;

        [SerializeField] private float m_showTitleDelay = 1.0f;

        // Use this for initialization
        void Start()
        {
            // Checked in Start, so a missing prefab fails before any title page is built.
            if( m_titleUIPagePrefab == null )
            {
                throw new System.MissingFieldException( "m_titleUIPagePrefab" );
            }
        }

        // Update is called once per frame
        void Update()
        {
            if( !m_titleCreated )
            {
                GamestateManager.Gamestate gamestate = GamestateManager.Instance.GetGamestate();
                // Compares enum order, so any state declared after IntroMovie also triggers the
                // menu.
                if( gamestate >= GamestateManager.Gamestate.IntroMovie )
                {
                    m_titleCreated = true;
                    StartCoroutine( ShowTitleMenuRoutine() );
                }
            }
        }

        IEnumerator ShowTitleMenuRoutine()
        {
            yield return new WaitForSeconds( m_showTitleDelay );

            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if( uiManager )
            {
                TitleMenuUIPage titlePage = Instantiate( m_titleUIPagePrefab ) as TitleMenuUIPage;
                titlePage.transform.SetParent( uiManager.m_canvasRoot, false );

                uiManager.m_uiStack.Push( titlePage );
            }
        }
    }
}
