/*
 * Hosts the cultural insights menu. Pushing it shows the page and forwards the show to the child
 * insights page. While the menu is active, the close action or the Android back button plays a
 * cancel sound, asks UIManager to hide the menu, unpauses the game unless UIManager reports
 * loading, and pops the page.
 */
using MIVIRO.UI;
using UnityEngine;

namespace NeverAlone.UI
{
    [RequireComponent(typeof(CanvasGroupFadingBehavior))]
    public class CulturalInsightsMenuUIPage : MenuUIPage
    {
        [SerializeField]
        private InputAction.Action m_closeMenuAction = InputAction.Action.Special;

        /// <summary>
        /// The empty override keeps the base hide behaviour from running.
        /// </summary>
        public override void OnHide(bool doTransition)
        {
            //don't do any transitions
        }

        public override void OnPush(bool doTransition)
        {
            // Calls base.OnShow rather than base.OnPush, then forwards the show to the child
            // CulturalInsightsUIPage so its items refresh their state.
            base.OnShow(doTransition);
            CulturalInsightsUIPage insightPage = GetComponentInChildren<CulturalInsightsUIPage>();
            if(insightPage)
            {
                insightPage.OnShow(doTransition);
            }
        }

        public void HideInsightsMenu()
        {
            if(Active)
            {
                UIManager uiManager = Game.AcquireComponent<UIManager>();
                uiManager.HideInsightMenu();
                if(!uiManager.IsLoading)
                {
                    GameObjectSingleton<GamestateManager>.Instance.SetPaused(false, true);
                }
            }
        }

        private void Update()
        {
            if(Active)
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                if(inputDevice != null)
                {
                    if(inputDevice.GetActionDown(m_closeMenuAction))
                    {
                        AudioController.Play("SFX_Menu_Cancel");
                        // HideInsightsMenu runs before PopUIPage and does nothing unless the page
                        // is still Active.
                        HideInsightsMenu();
                        PopUIPage();
                    }
                    else if(BELVONIAAndroidInputSystem.CheckForBackButtonDownGlobal())
                    {
                        AudioController.Play("SFX_Menu_Cancel");
                        HideInsightsMenu();
                        PopUIPage();
                    }
                }
            }
        }
    }
}
