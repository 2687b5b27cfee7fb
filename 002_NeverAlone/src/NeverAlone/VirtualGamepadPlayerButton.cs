/*
 * Shows one of two child displays, chosen by the actor that GamestateManager reports as active. It
 * refreshes on the two active-player events, on enable and in every LateUpdate, so the display
 * follows the manager even without an event. Start hides both displays first, and they stay hidden
 * while the manager is missing or the actor is neither type. The subscriptions made in Start are
 * removed in OnDestroy.
 */
using UnityEngine;

namespace NeverAlone
{
    // the virtual stick shows either the girl or the companion
    public class VirtualGamepadPlayerButton : MonoBehaviour
    {
        public GameObject m_displayForGirlPlayer;
        public GameObject m_displayForCompanionPlayer;

        UIButton m_button;

        void Awake()
        {
            // OnEnable needs a UIButton on the same object.
            m_button = GetComponent<UIButton>();
        }

        void Start()
        {
            m_displayForGirlPlayer.gameObject.SetActive(false);
            m_displayForCompanionPlayer.gameObject.SetActive(false);

            GameEventManager.Instance.Subscribe(OnActivePlayerUpdated, GameEvent.GirlIsActivePlayer);
            GameEventManager.Instance.Subscribe(OnActivePlayerUpdated, GameEvent.CompanionIsActivePlayer);

            UpdateDisplayForActivePlayer();
        }

        void OnEnable()
        {
            // The button is put back to its Normal state at once, with the second argument true,
            // whenever the object is re-enabled.
            m_button.SetState(UIButtonColor.State.Normal, true);

            UpdateDisplayForActivePlayer();
        }

        void OnDestroy()
        {
            GameEventManager.Instance.Unsubscribe(OnActivePlayerUpdated, GameEvent.GirlIsActivePlayer);
            GameEventManager.Instance.Unsubscribe(OnActivePlayerUpdated, GameEvent.CompanionIsActivePlayer);
        }

        /// <summary>
        /// Returns true only when a display was chosen, and the callers shown ignore the result.
        /// </summary>
        bool UpdateDisplayForActivePlayer()
        {
            // With no manager, both displays keep their current state.
            if(GameObjectSingleton<GamestateManager>.Instance == null)
            {
                return false;
            }
            switch(GameObjectSingleton<GamestateManager>.Instance.activePlayerType)
            {
            case ActorType.Girl:
                {
                    m_displayForGirlPlayer.gameObject.SetActive(true);
                    m_displayForCompanionPlayer.gameObject.SetActive(false);
                    return true;
                }
            case ActorType.Companion:
                {
                    m_displayForGirlPlayer.gameObject.SetActive(false);
                    m_displayForCompanionPlayer.gameObject.SetActive(true);
                    return true;
                }
            // Any other actor type leaves both displays as they are.
            default:
                {
                    if (Logging.logWarnings)
                    {
                    }
                    return false;
                }
            }
        }

        void OnActivePlayerUpdated(GameEvent evt, GameObject instigator, GameEventArgs args)
        {
            UpdateDisplayForActivePlayer();
        }

        /// <summary>
        /// Polling every frame keeps the display right even when no event arrives.
        /// </summary>
        void LateUpdate()
        {
            UpdateDisplayForActivePlayer();
        }
    }
}
