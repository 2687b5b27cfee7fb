/*
 * Plays insight 1's video from a list menu and checks several things: the playback overlay and its
 * control labels, the timed fade of the controls, and the refusal to close on the press that
 * opened it. It also checks the fraction of the video saved as watched, whether Back closes it or
 * it runs to its end. PlayInsight1 leaves the video showing, and both tests end with the menu back
 * at full alpha.
 */
using UnityEngine;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class InsightVideoTests
    {
        static void Press(string button, int frames = 1)
        {
            Input.PressButton(button);
            Boot.Frames(frames + 1);
        }

        // The menu's list of insights (insight 1, of 10 seconds, first), on which Enter plays one.
        static MenuPanel PlayInsight1()
        {
            Boot.Start();
            Boot.Frames(2);
            Game.AcquireComponent<SaveLoadManager>().InsightUnlocked("1");
            Overlays();
            MenuPanel.MenuOption list = Option(MenuPanel.MenuOptionAction.Insight, "UI.CulturalInsights", MenuPanel.MenuOptionStyle.List);
            list.m_listType = MenuList.MenuListAction.Insights;
            GamestateManager.Instance.SetPaused(true);
            MenuPanel panel = Open(Panel<MenuPanelRuntimeSetup>("Insights", list));
            // Ten frames let the list fill before Enter plays its first entry.
            Boot.Frames(10);
            Press("UI_ENTER");
            return panel;
        }

        /// <summary>
        /// Reads the saved fraction watched for insight 1, from 0 to 1. The key "1" exists because
        /// PlayInsight1 unlocks that insight.
        /// </summary>
        static float AmountViewed()
        {
            return Game.AcquireComponent<SaveLoadManager>().GetUnlockedInsightsDictionary()["1"].m_amountViewed;
        }

        [Fact]
        public void AnInsightVideoShowsItsControlsForAWhileClosesOnBackAndSavesHowMuchWasWatched()
        {
            MenuPanel panel = PlayInsight1();
            VideoPlayback video = Object.FindObjectOfType<VideoPlayback>();
            Insight insight = Object.FindObjectOfType<Insight>();
            Assert.True(insight.IsShowing);
            Assert.Equal("Insight01.mp4", insight.m_videoFile);
            Assert.Equal("xb1-A Play", video.m_play.text);
            Assert.Equal("xb1-B Back", video.m_back.text);
            // The movie player draws with the playback's own material.
            Assert.Same(video.m_videoMaterial, video.m_moviePlayer.material);

            // Back at once is refused: the press that opened the video must not close it.
            Press("CANCEL");
            Assert.True(insight.IsShowing);

            // The overlay goes after its delay; input shows the controls, which hide again.
            Boot.Frames(100);
            Assert.Null(video.m_moviePlayer.mainTexture);
            Press("UI_ENTER", 10);
            Assert.Equal(1f, video.m_controls.value);
            Boot.Frames(150);
            Assert.Equal(0f, video.m_controls.value);

            // Back closes it: 5.3 of its 10 seconds were watched.
            Press("CANCEL", 10);
            Assert.True(insight == null);
            Assert.True(video == null);
            // The range allows 0.53 ± 0.01, that is 5.3 s of 10 give or take 0.1 s.
            Assert.InRange(AmountViewed(), 0.52f, 0.54f);
            Assert.Equal(1f, panel.GetComponent<UIWidget>().alpha);
        }
            [Fact]
        public void AVideoWatchedToItsEndClosesWatchedWhole()
        {
            MenuPanel panel = PlayInsight1();
            VideoPlayback video = Object.FindObjectOfType<VideoPlayback>();
            // After 480 frames the 10-second video is still open; after 30 more it has closed on
            // its own. A video watched to the end saves exactly 1.
            Boot.Frames(480);
            Assert.True(video != null);
            Boot.Frames(30);
            Assert.True(video == null);
            Assert.Equal(1f, AmountViewed());
            Assert.Equal(1f, panel.GetComponent<UIWidget>().alpha);
        }
    }
}
