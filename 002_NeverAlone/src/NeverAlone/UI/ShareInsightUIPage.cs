/*
 * A share menu for one insight, chosen by TargetIndex. Twitter closes this page and pushes a
 * TweetSheetUIPage initialized with that index. Facebook posts directly through the social
 * service, then closes. Cancel, or the cancel action on the master device, closes the page with
 * the accept sound while it is Active.
 */
using UnityEngine;
using MIVIRO.UI;

namespace NeverAlone.UI
{
    public class ShareInsightUIPage : MenuUIPage
    {
        [SerializeField]
        private string m_onConfirmAudioId = "SFX_Menu_Accept";
        [SerializeField]
        private InputAction.Action m_cancelAction = InputAction.Action.Special;
        [SerializeField]
        private TweetSheetUIPage m_tweetSheetPopupPrefab;

        public void Cancel()
        {
            ClosePage();
        }

        /// <summary>
        /// Set by whoever opens the page, and passed on unchanged to the tweet sheet or the
        /// Facebook post.
        /// </summary>
        public int TargetIndex
        {
            get;
            set;
        }

        public void ClosePage()
        {
            if( Active )
            {
                AudioController.Play( m_onConfirmAudioId );
                PopUIPage();
            }
        }   

        /// <summary>
        /// The sheet is pushed before it is parented and initialized. Initialize is what sets its
        /// insight index, default text and character limit.
        /// </summary>
        public void PostToTwitter()
        {
            ClosePage();

            TweetSheetUIPage tweetSheet = Instantiate( m_tweetSheetPopupPrefab ) as TweetSheetUIPage;
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            uiManager.m_uiStack.Push( tweetSheet, UIStack.TransitionType.Intro );
            tweetSheet.transform.SetParent( uiManager.CanvasRoot, false );
            tweetSheet.Initialize( TargetIndex );
        }

        public void PostToFacebook()
        {
            SystemServices systemServices = Game.Acquire<SystemServices>();
            if( systemServices != null )
            {
                MIVIRO.ISocialService socialService = systemServices.SocialService;
                if( socialService != null )
                {
                    socialService.PostInsightFacebook( TargetIndex );
                }
            }

            ClosePage();
        }

        private void Update()
        {
            if( Active )
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                if( inputDevice != null && inputDevice.GetActionDown( m_cancelAction ) )
                {
                    Cancel();
                }
            }
        }
    }
}
