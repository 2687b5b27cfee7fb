using NeverAlone.UI;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CreditsTests
    {
        [Fact]
        public void TheCreditsItemOpensTheCreditsPageWhichAnyKeySkips()
        {
            // The pause menu's options, right to their last page, the credits.
            Pages.ToTitle();
            UIManager ui = Pages.UI;
            OptionsTests.Open();
            for (int i = 0; i < 5; ++i)
            {
                Pages.Press(KeyCode.D);
                Boot.Frames(15);
            }

            Input.PressKey(KeyCode.Space);
            Boot.Frames(2);
            Assert.True(ui.CreditsShowing);
            Assert.IsType<CreditsUIPage>(ui.m_uiStack.Peek());
            CreditsMenu roll = Object.FindObjectOfType<CreditsMenu>();
            Assert.Equal(roll.m_credits.text, roll.m_creditsLabel.text);
            // Credits asked for again while they show are refused.
            Assert.Null(ui.ShowCredits());
            Assert.Single(Object.FindObjectsOfType<CreditsMenu>());

            Input.PressKey(KeyCode.K);
            Boot.Frames(5);
            Assert.False(ui.CreditsShowing);
            Assert.Null(Object.FindObjectOfType<CreditsMenu>());
            Assert.IsType<PauseMenuUIPage>(ui.m_uiStack.Peek());
            // The black screen shows over the skip and fades away.
            Assert.InRange(ui.m_simpleBlack.alpha, 0.01f, 0.99f);
        }
    }
}
