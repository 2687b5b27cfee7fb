/*
 * Tests that a scripted stop-music task fades the music out over its set duration while a
 * stop-sound task silences only the item it names. PlayLooping registers a looping item in a named
 * category of the scene's AudioController and plays it. The test links the two actions, runs
 * frames, and checks which items are still playing.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesAudioTaskTests
    {
        // Puts a looping item into one of the scene's audio categories and plays it.
        internal static void PlayLooping(string category, string item)
        {
            // The item goes into every category whose name matches. The assert then requires Play
            // to return a non-null result for it.
            foreach (AudioCategory c in Object.FindObjectOfType<AudioController>().AudioCategories)
                if (c.Name == category)
                    c.AudioItems.Add(new AudioItem { Name = item, Loop = true });
            Assert.NotNull(AudioController.Play(item));
        }

        [Fact]
        public void AScriptFadesOutTheMusicAndStopsASound()
        {
            Boot.Start();
            PlayLooping("Master/Game/Music", "Music_Forest");
            PlayLooping("Master/Game/Sound", "Sfx_Wind");
            PlayLooping("Master/Game/Sound", "Sfx_Birds");
            CesScript script = new CesScript();
            CES2ActionTaskStopMusic music = script.Task<CES2ActionTaskStopMusic>();
            music.m_fadeoutDuration = 0.5f;
            CES2ActionTaskStopSound sound = script.Task<CES2ActionTaskStopSound>();
            sound.m_audioItemId = "Sfx_Wind";
            // The sound action takes the music action as its second argument. Two frames in, the
            // wind has already stopped while the music is still fading.
            script.Action(sound, script.Action(music));

            Boot.Frames(2);
            Assert.False(AudioController.IsPlaying("Sfx_Wind"));
            Assert.True(AudioController.IsPlaying("Sfx_Birds"));
            Assert.True(AudioController.IsPlaying("Music_Forest"));
            // Half a second of engine time matches the music task's 0.5 s fade. After it the music
            // has stopped, and the birds, which no task names, keep playing.
            Engine.Run(0.5f, Boot.Dt);
            Assert.False(AudioController.IsPlaying("Music_Forest"));
            Assert.True(AudioController.IsPlaying("Sfx_Birds"));
        }
    }
}
