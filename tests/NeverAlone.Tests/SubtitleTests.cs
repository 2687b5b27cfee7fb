/*
 * Plays a three-second story clip through the dialog manager with subtitles parsed from SRT or
 * DFXP text, and watches the subtitle label frame by frame. Story adds the clip to the scene's
 * audio controller under a voice category and plays it; SetAudio pairs the playing audio with the
 * parsed lines. The tests check line timing, the finish event, the language chosen for DFXP, and
 * how the subtitle setting, pausing and stopping clear the label.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class SubtitleTests
    {
        // Two lines said over three seconds; the text is a localisation key.
        const string Srt = "1\n00:00:00,500 --> 00:00:01,500\nUI.Yes\n\n2\n00:00:02,000 --> 00:00:02,800\nUI.No\n\n";

        const string Dfxp = "<tt xmlns=\"http://www.w3.org/ns/ttml\"><body>"
            + "<div xml:lang=\"en\"><p begin=\"00:00:00.500\" end=\"00:00:01.500\">Listen.</p></div>"
            + "<div xml:lang=\"fr\"><p begin=\"00:00:00.500\" end=\"00:00:01.500\">Écoute.</p></div>"
            + "</body></tt>";

        // The grandmother's story, three seconds long, as the level's audio controller holds it.
        static AudioObject Story()
        {
            AudioController audio = Object.FindObjectOfType<AudioController>();
            var voice = new AudioCategory { Name = "Master/Game/Voice/Story" };
            var item = new AudioItem { Name = "VO_Story" };
            // 3 × 44100 samples at 44100 a second on one channel make a clip of three seconds.
            item.subItems.Add(new AudioSubItem { Clip = AudioClip.Create("Story", 3 * 44100, 1, 44100, false) });
            voice.AudioItems.Add(item);
            audio.AudioCategories.Add(voice);
            return AudioController.Play("VO_Story");
        }

        [Fact]
        public void WhileTheStoryPlaysTheLineThatCoversItsTimeShowsAndItsEndIsTold()
        {
            Boot.Start();
            Boot.Frames(1);
            DialogManager dialog = Game.Acquire<DialogManager>();
            UILabel label = Game.AcquireComponent<UIManager>().m_subtitle;
            Assert.Same(label, dialog.SubtitleLabel);
            int ended = 0;
            // Counts finish events; the clip should report its end once.
            dialog.AudioClipFinished += (m, a) => ++ended;

            dialog.SetAudio(Story(), DialogManager.ParseSubtitlesSrt(Srt));
            var shown = new List<string>();
            for (int i = 0; i < 160; ++i)
            {
                Boot.Frames(1);
                // Only changes of the label are recorded, so the five entries are silence, the
                // first line from 0.5 to 1.5 seconds, silence, the second from 2.0 to 2.8, then
                // silence to the end.
                if (shown.Count == 0 || shown[shown.Count - 1] != label.text)
                    shown.Add(label.text);
            }
            Assert.Equal(new[] { "", "Yes", "", "No", "" }, shown);
            Assert.Equal(1, ended);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void SubtitlesFollowTheSettingsThePauseAndTheLanguage()
        {
            Boot.Start();
            Boot.Frames(1);
            DialogManager dialog = Game.Acquire<DialogManager>();
            UILabel label = dialog.SubtitleLabel;
            GameSettingsService settings = Game.Acquire<GameSettingsService>();

            // In the player's language, English unless another is chosen.
            DialogManager.Subtitle[] english = DialogManager.ParseSubtitlesDfxp(Dfxp);
            Assert.Equal("Listen.", english[0].m_text);
            Assert.Equal(500, english[0].m_startMs);
            // Parsing reads the saved language code, so after saving fr the French div is taken
            // from the same text.
            Game.AcquireComponent<SaveLoadManager>().GetSerializer().Save(LanguageSettings.LANGUAGE_SHORTCODE, "fr");
            DialogManager.Subtitle[] french = DialogManager.ParseSubtitlesDfxp(Dfxp);
            Assert.Equal("Écoute.", french[0].m_text);

            // With subtitles off nothing shows; turned on, the line comes; paused, it goes.
            settings.ApplyGameSubtitlesSetting(false);
            dialog.SetAudio(Story(), english);
            // A second of play puts the clip inside the first line's 0.5 to 1.5 second window, yet
            // the label stays empty while subtitles are off.
            Engine.Run(1f, Boot.Dt);
            Assert.Equal("", label.text);
            settings.ApplyGameSubtitlesSetting(true);
            Boot.Frames(1);
            Assert.Equal("Listen.", label.text);
            GamestateManager.Instance.SetPaused(true);
            Boot.Frames(1);
            Assert.Equal("", label.text);
            GamestateManager.Instance.SetPaused(false);
            Boot.Frames(1);
            Assert.Equal("Listen.", label.text);

            // Stopping the dialog clears the line at once, with no frame stepped.
            dialog.Stop();
            Assert.Equal("", label.text);
        }
    }
}
