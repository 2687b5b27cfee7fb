using System;
using UnityEngine;
using NeverAlone.UI;
using MIVIRO.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class PageStackTests
    {
        static float Alpha(Component page)
        {
            return page.GetComponent<CanvasGroup>().alpha;
        }

        [Fact]
        public void PagesPushHideShowAndPopThroughTheUIManagersStackFadingTheirCanvasGroups()
        {
            Boot.Start();
            Boot.Frames(1);
            UIManager ui = Game.AcquireComponent<UIManager>();
            UIStack stack = ui.m_uiStack;
            MenuUIPage first = UnityEngine.Object.Instantiate(Pages.Page<MenuUIPage>("First"));
            first.transform.SetParent(ui.m_canvasRoot, false);
            stack.Push(first);
            Assert.True(first.Active);
            Boot.Frames(25);
            Assert.InRange(Alpha(first), 0.4f, 0.6f);
            Boot.Frames(30);
            Assert.Equal(1f, Alpha(first));

            // A button on the first page pushes the second beside it; the first fades out and is
            // turned off.
            first.PushUIPage(Pages.Page<MenuUIPage>("Second").gameObject);
            MenuUIPage second = (MenuUIPage)stack.Peek();
            Assert.Same(ui.m_canvasRoot, second.transform.parent);
            Assert.False(first.Active);
            Assert.True(second.Active);
            Boot.Frames(55);
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(1f, Alpha(second));

            // The second page holds a nested menu, which pushes its first page at its start and a
            // page that a button names onto its own stack.
            GameObject nested = new GameObject("Nested");
            nested.transform.SetParent(second.transform, false);
            MenuUIPage initial = UnityEngine.Object.Instantiate(Pages.Page<MenuUIPage>("Initial"));
            initial.transform.SetParent(nested.transform, false);
            Engine.Build(() =>
            {
                nested.AddComponent<UIStack>();
                nested.AddComponent<NestedMenuBehavior>();
                MenuPrefabs.Set(nested.GetComponent<NestedMenuBehavior>(), "m_initialPage", initial);
            });
            Boot.Frames(1);
            UIStack inner = nested.GetComponent<UIStack>();
            Assert.Same(initial, inner.Peek());
            nested.GetComponent<NestedMenuBehavior>().PushUIPage(Pages.Page<MenuUIPage>("Inner").gameObject);
            Assert.Equal(2, inner.Count);
            MenuUIPage innerPage = (MenuUIPage)inner.Peek();
            Assert.Same(nested.transform, innerPage.transform.parent);
            Assert.True(innerPage.Active);
            Assert.False(initial.Active);
            innerPage.PopUIPage();
            Assert.True(initial.Active);
            Boot.Frames(55);
            Assert.True(innerPage == null);

            // Back on the outer stack: popping the second page fades it out and destroys it, and
            // shows the first again.
            second.PopUIPage();
            Assert.True(first.Active);
            Assert.True(first.gameObject.activeSelf);
            Boot.Frames(55);
            Assert.True(second == null);
            Assert.Equal(1f, Alpha(first));

            // PopAll empties the stack; a page that is not on it cannot be popped to, and the empty
            // stack has no top.
            first.PushUIPage(Pages.Page<MenuUIPage>("Third").gameObject);
            IUIPage third = stack.Peek();
            stack.PopTo(first);
            Assert.Same(first, stack.Peek());
            Assert.False(third.Active);
            Assert.Throws<InvalidOperationException>(() => stack.PopTo(third));
            first.PopAllPages();
            Assert.Equal(0, stack.Count);
            Assert.False(first.Active);
            Assert.Throws<InvalidOperationException>(() => stack.Peek());
            Boot.Frames(55);
            Assert.True(first == null);
        }
    }
}
