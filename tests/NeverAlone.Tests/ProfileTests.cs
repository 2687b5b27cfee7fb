/*
 * Boots the game against throwaway data folders and checks the master user profile through its
 * file and the system notifications it sends. A Receiver subscribed after boot records
 * notification ids in the order they arrive. Each step of a frame lets pending load, save and
 * delete requests complete. Relaunching against the same folder shows what was written; the
 * desktop test seeds a plain profile and a key bindings file, and the last test seeds unreadable
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class ProfileTests
    {
        // Hears the system notifications, as the game's receivers do.
        class Receiver : ISystemNotifyReceiver
        {
            public readonly List<uint> m_heard = new List<uint>();

            public void OnSystemNotification(uint notification, uint subnotification, EventArgs args)
            {
                // Only the notification id is kept; the subnotification and the arguments are
                // dropped.
                m_heard.Add(notification);
            }
        }

        static UserProfile Master()
        {
            return Game.Acquire<SystemServices>().UserProfileService.GetMasterProfile();
        }

        static Receiver Listen()
        {
            Receiver receiver = new Receiver();
            SystemNotifier.Instance.Subscribe(receiver);
            return receiver;
        }

        [Fact]
        public void TheProfileLoadsFromItsFileSavesResetsAndDeletesAndTheNextRunFindsWhatWasSaved()
        {
            string data = Boot.NewDataFolder();
            Boot.Start(data);
            Receiver receiver = Listen();
            Engine.Step(Boot.Dt);
            // The loaded settings then give the touch pad's stick its sensitivity.
            Assert.Equal(new uint[] { SystemConstants.ProfileLoading, SystemConstants.ProfileLoaded, SystemConstants.JOYSTICK_SENSITIVITY }, receiver.m_heard);
            UserProfile profile = Master();
            Assert.Equal(Path.Combine(data, "profile.dat"), Path.GetFullPath(profile.ProfilePath));
            // The profile's serializer is the same object the save manager uses, so game saves go
            // into this profile.
            Assert.Same(profile.GamestateSerializer, Game.AcquireComponent<SaveLoadManager>().GetSerializer());

            profile.GamestateSerializer.Save("TEST_KEY", 42);
            Assert.True(profile.RequestSave());
            // A delete request made right after a save request is refused.
            Assert.False(profile.RequestDelete());
            Engine.Step(Boot.Dt);
            // The save completes on the next step and arrives as the fourth notification, after
            // loading, loaded and joystick sensitivity.
            Assert.Equal(SystemConstants.ProfileSaved, receiver.m_heard[3]);
            Assert.True(File.Exists(profile.ProfilePath));

            Boot.Start(data);
            Engine.Step(Boot.Dt);
            profile = Master();
            Assert.Equal(42, profile.GamestateSerializer.LoadInt("TEST_KEY"));

            // A new receiver starts an empty list for the second run.
            receiver = Listen();
            Assert.True(profile.RequestDelete());
            Engine.Step(Boot.Dt);
            Assert.False(File.Exists(profile.ProfilePath));
            Assert.False(profile.GamestateSerializer.HasKey("TEST_KEY"));
            profile.GamestateSerializer.Save("TEST_KEY", 1);
            // Reset clears keys saved since the delete, and its notification follows the delete's.
            profile.Reset();
            Assert.False(profile.GamestateSerializer.HasKey("TEST_KEY"));
            Assert.Equal(new uint[] { SystemConstants.ProfileDeleted, SystemConstants.ProfileReset }, receiver.m_heard);
        }

        [Fact]
        public void OnTheDesktopTheKeyBindingsRunAndTheProfileIsLoadedFromItsEncryptedCopy()
        {
            string data = Boot.NewDataFolder();
            Directory.CreateDirectory(data);
            // The profile is plain JSON with the value stored as a string, which the test expects
            // to read back as the integer 7.
            File.WriteAllText(Path.Combine(data, "profile.dat"), "{\"TEST_KEY\":\"7\"}");
            File.WriteAllText(Path.Combine(data, "keybindings.dat"), "bindset 0\nbind F9 Jump\n");
            // The callback sets the platform to the Windows player before startup, so this run
            // takes the desktop path.
            Boot.Start(data, () => Application.platform = RuntimePlatform.WindowsPlayer);
            Engine.Step(Boot.Dt);

            Assert.IsType<LocalOnlineService>(Game.Acquire<SystemServices>().OnlineService);
            InputBindings bindings = Game.Acquire<InputSystem>().InputInterface.Bindings;
            Assert.Equal(InputAction.Action.Jump, bindings.FindBinding(InputPrefs.Bindset.BIND_DEFAULT, KeyCode.F9).Action);
            UserProfile profile = Master();
            // On the desktop the profile lives in cprofile.dat, filled from the plain profile.dat.
            Assert.Equal(Path.Combine(data, "cprofile.dat"), Path.GetFullPath(profile.ProfilePath));
            Assert.Equal(7, profile.GamestateSerializer.LoadInt("TEST_KEY"));
            string stored = Encoding.ASCII.GetString(File.ReadAllBytes(profile.ProfilePath));
            // XORing the stored text with the serializer's key gives back the JSON written above.
            Assert.Equal("{\"TEST_KEY\":\"7\"}", StringUtils.TransformXor(stored, JSONSerializer.s_encryptKey));
        }

        [Fact]
        public void AProfileThatDoesNotReadBackIsReportedCorruptAndCanBeDeleted()
        {
            string data = Boot.NewDataFolder();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "profile.dat"), "not a profile");
            Boot.Start(data);
            Receiver receiver = Listen();
            Engine.Step(Boot.Dt);
            // A failed read still ends in a loaded profile, with the corrupt report coming before
            // it.
            Assert.Equal(new uint[] { SystemConstants.ProfileLoading, SystemConstants.ProfileLoadFailedCorrupt, SystemConstants.ProfileLoaded, SystemConstants.JOYSTICK_SENSITIVITY }, receiver.m_heard);
            // With nothing read from the file, gameplay hints read as on.
            Assert.True(Game.Acquire<NeverAlone.GameSettingsService>().GameplayHintsActive);

            Assert.True(Master().RequestDelete());
            Engine.Step(Boot.Dt);
            Assert.False(File.Exists(Path.Combine(data, "profile.dat")));
        }
    }
}
