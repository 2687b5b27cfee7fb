using UnityEngine;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    public class PauseMenuUIPage : MenuUIPage
    {
        /// <summary>
        /// Without a transition the base push is skipped and no fade or cleanup runs.
        /// </summary>
        public override void OnPush( bool doTransition )
        {
            if( doTransition )
            {
                m_fader.FadeTo( 1.0f, OnFadeInComplete );
            }
        }

        /// <summary>
        /// Without a transition the page is left in place and the base hide is skipped.
        /// </summary>
        public override void OnHide( bool doTransition )
        {
            if( doTransition )
            {
                base.OnHide( doTransition );
            }
        }

        public void ShowQuitPopup()
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            if( uiManager )
            {
                uiManager.ShowQuitPopup();
            }
        }

        private void OnFadeInComplete()
        {
            // Gets rid of resources that need to be reloaded
            // when transitioning back to this scene. Also forces
            // GarbageCollection to happen.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
