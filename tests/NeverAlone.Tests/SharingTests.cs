/*
 * Drives the insight-sharing popup of the pause menu on an Android boot. The FacebookAndroid and
 * TwitterAndroid classes record the permissions asked, the posts and the login dialogs, and let
 * the test complete or fail a sign-in by hand. OnAndroid boots with the platform set to Android,
 * opens the insights and hands their carousel items to each test. Top reads the page at the head
 * of the UI stack after each step. No share is posted before the test's sign-in call.
 */
using NeverAlone.UI;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NeverAlone.Tests.MenuPrefabs;

namespace NeverAlone.Tests
{
    public class SharingTests
    {
        /// <summary>
        /// Expected in every post; the tweet test also uses its length, since long typed text is
        /// cut to 140 minus this length.
        /// </summary>
        const string Link = "https://youtu.be/Bx2vGgCyT0M";

        // The game started as the Android build, whose social service shares on Twitter and
        // Facebook; the player taps the buttons. The pause menu is open on its insights, whose
        // videos a server of the test's own holds.
        static void OnAndroid(System.Action<CulturalInsightCarouselItem[]> test)
        {
            InsightTests.WithVideoServer(server =>
            {
                // The lambda passed to Boot.Start sets the platform, so services that pick their
                // build by platform take the Android ones; the frames after let the UI settle
                // before the insights open.
                Boot.Start(Boot.NewDataFolder(), () => Application.platform = RuntimePlatform.Android);
                Boot.Frames(2);
                Game.AcquireComponent<UIManager>().ShowInsights(true);
                Boot.Frames(5);
                test(Game.AcquireComponent<UIManager>().m_canvasRoot.GetComponentsInChildren<CulturalInsightCarouselItem>());
            });
        }

        static MIVIRO.UI.IUIPage Top()
        {
            return Game.AcquireComponent<UIManager>().m_uiStack.Peek();
        }

        [Fact]
        public void SharingOnFacebookSignsInThenPostsTheInsightsLink()
        {
            OnAndroid(items =>
            {
                items[1].ShareInsight();
                ShareInsightUIPage share = (ShareInsightUIPage)Top();
                // The popup keeps the index of the carousel item that asked to share, 1 here.
                Assert.Equal(1, share.TargetIndex);

                share.PostToFacebook();
                // Posting asks for both permissions first and shares nothing until the sign-in
                // completes.
                Assert.Equal(new[] { "email", "publish_actions" }, FacebookAndroid.PermissionsAsked);
                Assert.Empty(FacebookAndroid.Shares);
                FacebookAndroid.CompleteLogin();
                Assert.Equal(Link, Assert.Single(FacebookAndroid.Shares)["link"]);
                // The popup closes a couple of frames after the share, leaving the pause menu on
                // top.
                Boot.Frames(2);
                Assert.IsType<PauseMenuUIPage>(Top());
            });
        }

        [Fact]
        public void TheTweetSheetLeavesRoomForTheLinkCountsDownAndPostsAfterSigningIn()
        {
            OnAndroid(items =>
            {
                items[1].ShareInsight();
                ((ShareInsightUIPage)Top()).PostToTwitter();
                TweetSheetUIPage sheet = (TweetSheetUIPage)Top();
                MIVIRO.UI.InputField message = sheet.GetComponentInChildren<MIVIRO.UI.InputField>();
                Text count = sheet.transform.Find("Count").GetComponent<Text>();
                Assert.Equal("I unlocked a new insight.", message.text);
                // The counter reads 140 minus 11 minus the message's length: the 25-character
                // default message gives 104.
                Assert.Equal((140 - 11 - 25).ToString(), count.text);

                // Longer text than the room the link leaves is cut.
                message.text = new string('a', 200);
                // With the 28-character link, the 200 letters are cut to 112, and the counter
                // reads 140 - 11 - 112 = 17.
                Assert.Equal(140 - Link.Length, message.text.Length);
                Assert.Equal((140 - 11 - (140 - Link.Length)).ToString(), count.text);

                // Confirming opens the sign-in dialog; the tweet posted afterwards is the message,
                // a newline and the link.
                sheet.OnConfirmed();
                Boot.Frames(2);
                Assert.True(TwitterAndroid.LoginDialogShown);
                Assert.Empty(TwitterAndroid.Posts);
                TwitterAndroid.CompleteLogin("player");
                Assert.Equal(message.text + "\n" + Link, Assert.Single(TwitterAndroid.Posts));
                Assert.IsType<PauseMenuUIPage>(Top());
            });
        }

        [Fact]
        public void CancelClosesTheSharePopupAndADeclinedSignInPostsNothing()
        {
            OnAndroid(items =>
            {
                items[0].ShareInsight();
                ((ShareInsightUIPage)Top()).Cancel();
                Boot.Frames(2);
                Assert.IsType<PauseMenuUIPage>(Top());

                items[0].ShareInsight();
                ((ShareInsightUIPage)Top()).PostToFacebook();
                // With the sign-in failed as declined, no share is made.
                FacebookAndroid.FailLogin("declined");
                Assert.Empty(FacebookAndroid.Shares);
            });
        }
    }
}
