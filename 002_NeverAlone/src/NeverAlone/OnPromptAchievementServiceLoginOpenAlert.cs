/*
 * While enabled, listens for the achievements-service login prompt event, and when its own
 * MenuPanel is the top panel pushes the m_googlePlayServicesAlert panel. It subscribes in OnEnable
 * and unsubscribes through Cleanup from both OnDisable and OnDestroy, so the handler never
 * outlives the enabled component.
 */
using UnityEngine;

namespace NeverAlone
{
    [RequireComponent(typeof(MenuPanel))]
    public class OnPromptAchievementServiceLoginOpenAlert : MonoBehaviour
    {
        public MenuPanel m_gameCenterAlert;
        public MenuPanel m_googlePlayServicesAlert;
        
        static int m_count = 0;

        void OnEnable()
        {
            GameEventManager.Instance.Subscribe(OnPromptGameCenterLogin, GameEvent.PromptAchievementsServiceLogin);
        }

        void OnDisable()
        {
            Cleanup();
        }

        void OnDestroy()
        {
            Cleanup();
        }

        void Cleanup()
        {
            GameEventManager.Instance.Unsubscribe(OnPromptGameCenterLogin, GameEvent.PromptAchievementsServiceLogin);
        }

        void OnPromptGameCenterLogin(GameEvent evt, GameObject src, GameEventArgs args)
        {
            MenuPanel confirmLogin = m_googlePlayServicesAlert;
            MenuPanel p = GetComponent<MenuPanel>();

            // if this menu is on the top, display our alert
            if (p.isTopPanel)
            {
                p.PushMenu(confirmLogin);
            }
        }


    }
}
