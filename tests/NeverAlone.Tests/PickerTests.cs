/*
 * Builds a horizontal carousel page in code and drives it with simulated mouse clicks and drags at
 * screen coordinates. It checks the content position, focus, scale, fade, events and the page
 * control's value as the carousel steps and snaps. Items are 100 units wide, so focusing index i
 * puts the content at x = -100·i; for example, index 4 is at -400. A second test pauses the game
 * and checks that the skip button and a canvas renderer fader still progress frame by frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class PickerTests
    {
        /// <summary>
        /// Gives a child a rect of the given size, offset from its parent's anchor by the given
        /// position. The carousel's buttons and page control are placed relative to the page centre
        /// this way.
        /// </summary>
        static RectTransform Rect(GameObject go, Vector2 position, Vector2 size)
        {
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.sizeDelta = size;
            rect.anchoredPosition = position;
            return rect;
        }

        // A carousel page in the middle of the screen: five items that grow and show as they near
        // the centre, the buttons either side that step it, and the page control below it with a
        // lock icon for each item.
        static MenuUIPage Carousel()
        {
            MenuUIPage page = Pages.Page<MenuUIPage>("Carousel");
            PickerScrollRect picker = Pages.Picker(page.gameObject, "Picker", RectTransform.Axis.Horizontal);
            picker.gameObject.AddComponent<AnimatedPickerBehavior>();
            for (int i = 0; i < 5; ++i)
            {
                CarouselPickerItemBehavior item = Pages.Item<CarouselPickerItemBehavior>(picker, "Item" + i);
                MenuPrefabs.Set(item, "m_parentPage", page);
                CarouselAnimatedPickerItem animated = item.gameObject.AddComponent<CarouselAnimatedPickerItem>();
                // Each item's own CanvasRenderer is the renderer it fades, and the test reads its
                // alpha back for the farthest item.
                MenuPrefabs.Set(animated, "m_renderersToFade", new List<CanvasRenderer> { item.GetComponent<CanvasRenderer>() ?? item.gameObject.AddComponent<CanvasRenderer>() });
            }
            foreach (PickerButton.Action action in new[] { PickerButton.Action.Increment, PickerButton.Action.Decrement })
            {
                GameObject go = MenuPrefabs.Child(page.gameObject, action.ToString());
                // Increment sits 300 units right of centre and Decrement 300 units left, which is
                // where the clicks below land.
                Rect(go, new Vector2(action == PickerButton.Action.Increment ? 300f : -300f, 0f), new Vector2(100f, 100f));
                go.AddComponent<Image>();
                PickerButton button = go.AddComponent<PickerButton>();
                MenuPrefabs.Set(button, "m_scrollRect", picker);
                MenuPrefabs.Set(button, "m_action", action);
            }
            GameObject slider = MenuPrefabs.Child(page.gameObject, "PageControl");
            // The page control spans 500 units, from x -250 to 250, and sits 150 units below
            // centre. Each icon gets a locked and an unlocked sprite, told apart by name.
            Rect(slider, new Vector2(0f, -150f), new Vector2(500f, 20f));
            slider.AddComponent<Image>();
            for (int i = 0; i < 5; ++i)
            {
                GameObject icon = MenuPrefabs.Child(slider, "Icon" + i);
                icon.AddComponent<Image>();
                DynamicPageControlIconBehavior behaviour = icon.AddComponent<DynamicPageControlIconBehavior>();
                MenuPrefabs.Set(behaviour, "m_unlockedSprite", new Sprite { name = "Unlocked" });
                MenuPrefabs.Set(behaviour, "m_lockedSprite", new Sprite { name = "Locked" });
            }
            DynamicPageControl control = slider.AddComponent<DynamicPageControl>();
            // Five items have indices 0 to 4, so a max value of 4 makes the control's value equal
            // the focused index, as the later asserts of 1 and 2 show.
            control.maxValue = 4f;
            MenuPrefabs.Set(control, "m_scrollRect", picker);
            return page;
        }

        static Vector2 Screen(float x, float y)
        {
            return new Vector2(UnityEngine.Screen.width / 2f + x, UnityEngine.Screen.height / 2f + y);
        }

        static void Click(Vector2 at)
        {
            // One step with the button down and one with it up makes a single click at the given
            // point.
            Input.mousePosition = at;
            Input.SetKey(KeyCode.Mouse0, true);
            Engine.Step(Boot.Dt);
            Input.SetKey(KeyCode.Mouse0, false);
            Engine.Step(Boot.Dt);
        }

        [Fact]
        public void TheCarouselStepsEasesAndSnapsAndItsButtonsPageControlAndItemsFollow()
        {
            Pages.ToTitle();
            MenuUIPage page = Object.Instantiate(Carousel(), Pages.UI.m_canvasRoot);
            Pages.UI.m_uiStack.Push(page);
            Boot.Frames(3);
            PickerScrollRect picker = page.GetComponentInChildren<PickerScrollRect>();
            DynamicPageControl control = page.GetComponentInChildren<DynamicPageControl>();
            var focused = new List<int>();
            int started = 0;
            var finished = new List<PickerItemBehavior>();
            // The listeners record each focus change by index, count interpolation starts, and
            // keep the item each interpolation finished on.
            picker.OnFocusedItemChanged.AddListener(focused.Add);
            picker.OnInterpolationStarted.AddListener(() => ++started);
            picker.OnInterpolationFinished.AddListener(finished.Add);
            Transform[] items = new Transform[5];
            for (int i = 0; i < 5; ++i)
                items[i] = picker.content.GetChild(i);
            Assert.Equal(0, picker.FocusedIndex);
            // At rest the focused item is at full 1.35 scale. Its neighbour, 100 units off centre,
            // is slightly smaller, and the farthest item, 400 units off, is mostly faded.
            Assert.Equal(new Vector3(1.35f, 1.35f, 1f), items[0].localScale);
            Assert.InRange(items[1].localScale.x, 1.3f, 1.34f);
            Assert.InRange(items[4].GetComponent<CanvasRenderer>().GetColor().a, 0.05f, 0.3f);

            // The button on the right steps on, easing in and out over a fifth of a second; the
            // one on the left does nothing at the first item.
            Click(Screen(-300f, 0f));
            Assert.Equal(0, started);
            Click(Screen(300f, 0f));
            Assert.Equal(1, started);
            Boot.Frames(4);
            // Partway through the ease the content is near -50, half of the 100-unit step.
            Assert.InRange(picker.content.anchoredPosition.x, -52f, -48f);

            Boot.Frames(10);
            Assert.Equal(-100f, picker.content.anchoredPosition.x);
            // The focus event fired once, with index 1, and only when the step ended.
            Assert.Equal(new[] { 1 }, focused);
            Assert.Same(items[1].GetComponent<PickerItemBehavior>(), finished[finished.Count - 1]);
            Assert.True(items[1].GetComponent<PickerItemBehavior>().Focused);
            Assert.False(items[0].GetComponent<PickerItemBehavior>().Focused);
            Assert.Equal(1f, control.value);
            Assert.Equal(new Vector3(1.35f, 1.35f, 1f), items[1].localScale);

            // A tap at the page control's right end goes to the last item.
            Click(Screen(249f, -150f));
            // x 249 is just inside the control's right edge at 250, so the tap lands at the top of
            // its 0 to 4 range.
            Boot.Frames(15);
            Assert.Equal(4, picker.FocusedIndex);
            Assert.Equal(-400f, picker.content.anchoredPosition.x);

            // Dragged right by a little under two items and let go, it carries on to the second
            // item.
            Input.mousePosition = Screen(0f, 0f);
            Input.SetKey(KeyCode.Mouse0, true);
            Engine.Step(Boot.Dt);
            for (int i = 1; i <= 5; ++i)
            {
                // Five moves of 46 carry the pointer 230 units right of where the button went
                // down.
                Input.mousePosition = Screen(46f * i, 0f);

                Engine.Step(Boot.Dt);
            }
            Boot.Frames(10);
            Input.SetKey(KeyCode.Mouse0, false);
            Boot.Frames(20);
            Assert.Equal(PickerScrollRect.State.Idle, picker.CurrentState);
            Assert.Equal(2, picker.FocusedIndex);
            // The content comes to rest at -200, index 2, and the page control's value follows it.
            Assert.Equal(-200f, picker.content.anchoredPosition.x);
            Assert.Equal(2f, control.value);

            // The lock icon shows its sprite by the item's state.
            DynamicPageControlIconBehavior icon = control.Icons[3];
            // Setting Unlocked to false swaps the icon's image to the locked sprite at once,
            // without stepping a frame.
            icon.Unlocked = false;
            Assert.Equal("Locked", icon.GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void WhilePausedTheFadersRunOnRealTimeAndTheSkipButtonShows()
        {
            Pages.ToTitle();
            // At a time scale of 0, anything running on scaled time would stand still.
            GamestateManager.Instance.SetPaused(true);
            Assert.Equal(0f, Time.timeScale);

            CinematicSkipButton skip = Pages.UI.CinematicSkipButton;
            CanvasGroup group = skip.GetComponent<CanvasGroup>();
            skip.Show();
            Assert.True(group.interactable);
            Boot.Frames(25);
            // The fade is midway after 25 frames and complete by 55 while paused, which shows it
            // advances on unscaled time.
            Assert.InRange(group.alpha, 0.45f, 0.55f);
            Boot.Frames(30);
            Assert.Equal(1f, group.alpha);
            skip.Hide();
            Assert.False(group.interactable);
            Boot.Frames(55);
            Assert.Equal(0f, group.alpha);

            GameObject go = new GameObject("Glow");
            go.AddComponent<CanvasRenderer>().SetColor(new Color(1f, 0.5f, 0f, 1f));
            CanvasRendererFadingBehavior fader = go.AddComponent<CanvasRendererFadingBehavior>();
            bool faded = false;
            // The callback runs when the fade ends. The renderer keeps its red, green and blue,
            // and only its alpha falls.
            fader.FadeTo(0f, () => faded = true);
            Boot.Frames(25);
            Assert.InRange(fader.Alpha, 0.45f, 0.55f);
            Boot.Frames(30);
            Assert.True(faded);
            Assert.Equal(new Color(1f, 0.5f, 0f, 0f), go.GetComponent<CanvasRenderer>().GetColor());
        }
    }
}
