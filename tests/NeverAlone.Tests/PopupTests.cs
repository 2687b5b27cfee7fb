/*
 * Pushes popup pages, each built from a fresh prefab, onto the UI manager's stack over the title
 * page and answers them with pad keys: Jump confirms and Special denies. It checks how many times
 * each event fires and what the stack's top is afterwards. The permissions popup is shown directly
 * instead of pushed, and the test checks how it fades in and out.
 */
using MIVIRO.UI;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class PopupTests
    {
        static T Show<T>(T prefab) where T : MenuUIPage
        {
            // The page is instantiated under the canvas root and then pushed, so it becomes the
            // stack's top.
            T page = Object.Instantiate(prefab, Pages.UI.m_canvasRoot);
            Pages.UI.m_uiStack.Push(page);
            return page;
        }

        [Fact]
        public void TheMessageErrorAndConfirmPopupsAnswerTheirKeysOnce()
        {
            TitleMenuUIPage title = Pages.ToTitle();

            // The message is off the stack before its listeners hear it was dismissed.
            MessageUIPage message = Show(Pages.Page<MessageUIPage>("Message"));
            IUIPage topWhenDismissed = null;
            int dismissed = 0;
            message.OnDismissEvent.AddListener(() => { ++dismissed; topWhenDismissed = Pages.Top; });
            Pages.Press(KeyCode.LeftShift);
            // Special does not dismiss a message; only Jump does.
            Assert.Equal(0, dismissed);
            Pages.Press(KeyCode.Space);
            Assert.Equal(1, dismissed);
            Assert.Same(title, topWhenDismissed);

            Show(Pages.Page<ErrorUIPage>("Error"));
            Pages.Press(KeyCode.Space);
            Assert.Same(title, Pages.Top);
            // Dismissing the error plays the menu accept sound.
            Assert.True(AudioController.IsPlaying("SFX_Menu_Accept"));

            // Confirm keeps the popup on the stack for its listener to close, and takes no second
            // answer.
            ConfirmDenyUIPage confirm = Show(Pages.Page<ConfirmDenyUIPage>("Confirm"));
            int confirmed = 0, denied = 0;
            confirm.OnConfirmEvent.AddListener(() => ++confirmed);
            confirm.OnDenyEvent.AddListener(() => ++denied);
            Pages.Press(KeyCode.Space);
            Pages.Press(KeyCode.Space);
            confirm.OnDenyButtonPressed();
            Assert.Equal(1, confirmed);
            Assert.Equal(0, denied);
            // After one confirm the popup stays on top with its canvas group no longer
            // interactable, so the test pops it by hand.
            Assert.Same(confirm, Pages.Top);
            Assert.False(confirm.GetComponent<CanvasGroup>().interactable);
            Pages.UI.m_uiStack.Pop();

            // Deny pops it.
            confirm = Show(Pages.Page<ConfirmDenyUIPage>("Confirm"));
            confirm.OnDenyEvent.AddListener(() => ++denied);
            Pages.Press(KeyCode.LeftShift);
            Assert.Equal(1, denied);
            Assert.Same(title, Pages.Top);
        }

        [Fact]
        public void ThePermissionsPopupShownByItsCallerGoesAtAnyKey()
        {
            Pages.ToTitle();
            PermissionsPopupUIPage prefab = Pages.Page<PermissionsPopupUIPage>("Permissions");
            Button ok = MenuPrefabs.Child(prefab.gameObject, "Ok").AddComponent<Button>();
            MenuPrefabs.Set(prefab, "m_confirmButton", ok);
            // The button's click calls the prefab's OnConfirm as a serialized listener, so each
            // instance calls its own copy.
            Engine.AddPersistentListener(ok.onClick, prefab, "OnConfirm");
            PermissionsPopupUIPage popup = Object.Instantiate(prefab, Pages.UI.m_canvasRoot);
            popup.gameObject.SetActive(false);

            // The popup is shown through its own OnShow rather than pushed, so the stack is not
            // involved.
            popup.OnShow(true);
            Assert.True(popup.Active);
            Assert.True(popup.GetComponentInChildren<Button>().interactable);
            Boot.Frames(55);
            Assert.Equal(1f, popup.GetComponent<CanvasGroup>().alpha);
            // A, which is none of the pad's listed keys, closes the popup as well.
            Pages.Press(KeyCode.A);
            Assert.False(popup.Active);
            Assert.False(popup.GetComponentInChildren<Button>(true).interactable);
            Boot.Frames(55);
            // After the fade the popup is only deactivated, not destroyed as popped pages are.
            Assert.False(popup.gameObject.activeSelf);
        }
    }
}
