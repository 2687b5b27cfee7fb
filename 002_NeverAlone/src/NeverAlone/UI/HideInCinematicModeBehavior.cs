/*
 * Deactivates its own game object at Start when the game state reports cinematic mode.
 */
namespace NeverAlone.UI
{
    using UnityEngine;

    public class HideInCinematicModeBehavior : MonoBehaviour
    {
        private void Start()
        {
            if (GamestateManager.Instance.CinematicMode)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
