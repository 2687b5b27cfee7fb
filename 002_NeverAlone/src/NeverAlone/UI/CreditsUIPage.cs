/*
 * Plays the credits as a page on the UI stack. Pushing it shows the credits panel through
 * UIManager and fades in the background. The page pops itself when the panel's position tween
 * finishes, or when any key is pressed while it is active. Popping reverses the background fade
 * and destroys the page.
 */
using UnityEngine;

namespace NeverAlone.UI
{
    public class CreditsUIPage : MenuUIPage
    {
        public override void OnPush(bool doTransition)
        {
            ShowCredits();
            return;
        }

        public override void OnPop(bool doTransition)
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            TweenAlpha backgroundAlphaTween = uiManager.m_background.GetComponent<TweenAlpha>();
            backgroundAlphaTween.PlayReverse();
            Destroy();
            return;
        }

        private void ShowCredits()
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            MenuPanel creditsPanel = uiManager.ShowCredits();
            if (creditsPanel)
            {
                // If UIManager returns no panel, nothing fades and no end callback is registered,
                // so the page only closes on a key press.
                creditsPanel.m_ignoreStack = true;
                TweenAnchoredPosition creditsPositionTween = creditsPanel.GetComponentInChildren<TweenAnchoredPosition>();
                creditsPositionTween.AddOnFinished(OnCreditsEnded);
                creditsPanel.GetComponent<CreditsMenu>().m_isMenu = false;

                TweenAlpha blackScreenAlphaTween = uiManager.m_background.GetComponent<TweenAlpha>();
                blackScreenAlphaTween.ResetToBeginning();
                blackScreenAlphaTween.PlayForward();
            }
        }

        private void HideCredits()
        {
            UIManager uiManager = Game.AcquireComponent<UIManager>();
            uiManager.HideCredits();

            TweenAlpha blackScreenAlphaTween = uiManager.m_simpleBlack.GetComponent<TweenAlpha>();
            blackScreenAlphaTween.ResetToBeginning();
            blackScreenAlphaTween.PlayForward();
        }

        private void OnCreditsEnded()
        {
            PopUIPage();
        }

        private void Update()
        {
            if (Active && Input.anyKeyDown)
            {
                // Skipping ahead hides the credits panel and fades the plain black overlay before
                // popping. When the tween ends on its own, only the pop runs.
                HideCredits();
                OnCreditsEnded();
            }
        }

    }
}
