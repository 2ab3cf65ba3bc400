/*
 * Service-level tests for audio, haptics, analytics, localization, the bad-word filter, file
 * storage, room timers, RPC argument encryption, sharing and notifications. Most tests start the
 * host, act through Host.Run or by dispatching events on the EventBus, and then check the visible
 * effect: mixer levels, AudioSource clips, HapticPatterns records, AppMetrica test records, logged
 * lines, screen text or files in the data folder. Some tests build bare GameObjects with a single
 * component, so that component can be checked alone. Tests that change shared settings or the
 * language set them back in a finally block, so later tests start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Crosstales.BWF.Data;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.IO;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Security;
using ElteVan.Mimicry.Utility.Sharing;
using ElteVan.Mimicry.Utility.Timer;
using I2.Loc;
using Io.AppMetrica;
using Lofelt.NiceVibrations;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests run against a live engine host, so each one checks effects after Host.Run, Host.Frame
    /// or a polling Until.
    /// </summary>
    public class ServicesTests : EngineTest
    {
        /// <summary>
        /// A small record that the file manager round-trips in
        /// V6_FileManagerWritesReadsRestoresAndDeletes.
        /// </summary>
        [System.Serializable]
        public class Sample
        {
            public int volume;
            public string name;
        }

        [Fact]
        public void V1_MusicSoundsAndVolumesFollowTheGameAndTheSettings()
        {
            StartHost();
            var gameManager = GameManager.Instance;
            // The mixer is a private field of VolumeManager read by reflection; if that field is
            // renamed, GetField returns null and the test fails with a NullReferenceException.
            var mixer = (AudioMixer)typeof(VolumeManager).GetField("audioMixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(gameManager.VolumeManager);
            Assert.True(mixer.GetFloat("MusicVolume", out var level) && level == -4f, "the stored level reaches the mixer at start");
            // Setting MusicLevel must reach the mixer at once, with no frame in between, because
            // the next line checks right away.
            Host.Run(() => SettingsManager.Instance.MusicLevel = -30f);
            Assert.True(mixer.GetFloat("MusicVolume", out level) && level == -30f);

            Host.Execute("click authMenu/mimicryButton");
            var sounds = gameManager.GetComponentInChildren<SoundManager>().GetComponent<AudioSource>();
            // The click should have played the ButtonBig clip through the sound manager's
            // AudioSource.
            Assert.True(sounds.isPlaying && sounds.clip.name == nameof(Sound.ButtonBig));
            var toggle = new GameObject("toggle").AddComponent<Toggle>();
            toggle.gameObject.AddComponent<SoundOnValueChange>();
            // The wait and Stop clear the click sound, so isPlaying afterwards can only come from
            // the toggle change.
            Host.Wait(0.6f);
            sounds.Stop();
            toggle.isOn = true;
            Assert.True(sounds.isPlaying, "a changed toggle plays its sound");

            var music = MusicManager.Instance.GetComponent<AudioSource>();
            Assert.True(music.isPlaying && music.clip.name == "menuTheme", "the menu theme plays on the manager's own source");
            Host.Run(() => EventBus.Dispatch(new ChaseMusicStarted()));
            // One frame is given for the chase theme to take over before it is checked.
            Host.Frame();
            Assert.True(music.isPlaying && music.clip.name == "chaseTheme");
            Host.Run(() => EventBus.Dispatch(new RoundFinished(FinishReason.MonstersDead)));
            // Polling is used because the return to the menu theme, at full volume, is not
            // expected within one frame.
            Until(() => music.clip.name == "menuTheme" && music.volume == 1f && music.isPlaying);
        }

        [Fact]
        public void V1_InteractSoundsFollowTheInteractableActions()
        {
            var crate = new GameObject("crate");
            // The object stays inactive while the clip fields are set, so SoundOnInteract only
            // runs once its clips are in place.
            crate.SetActive(false);
            var interactable = crate.AddComponent<MasterInteractable>();
            var source = crate.AddComponent<AudioSource>();
            var sound = crate.AddComponent<SoundOnInteract>();
            foreach (var (field, length) in new[] { ("startClip", 0.5f), ("progressClip", 2f), ("finishClip", 1f) })
            {
                // Each clip gets a length: 0.5 for start, 2 for progress, 1 for finish.
                global::Host.Scenes.Set(sound, field, new AudioClip { name = field, length = length });
            }
            crate.SetActive(true);

            Host.Run(() => EventBus.Dispatch(new InteractableActionPerformed(interactable, InteractableAction.Use)));
            Assert.Equal("startClip", source.clip.name);
            // After the start clip, the source should switch to the progress clip and loop it.
            Until(() => source.clip.name == "progressClip" && source.loop && source.isPlaying);
            Host.Run(() => EventBus.Dispatch(new InteractableActionPerformed(interactable, InteractableAction.Complete)));
            // Complete replaces the looping clip with the finish clip and turns looping off.
            Assert.True(source.clip.name == "finishClip" && !source.loop && source.isPlaying);
        }

        [Fact]
        public void V2_VibrationsPlayByPriorityOnlyWhileTheSettingIsOn()
        {
            StartHost();
            var vibration = GameManager.Instance.VibrationManager;
            // The last constant pattern is captured now, to prove later that the light vibration
            // asked for during the medium one never played.
            var constant = HapticPatterns.LastConstant;

            Host.Run(vibration.PlayMediumVibration);
            Until(() => HapticPatterns.LastPreset == HapticPatterns.PresetType.MediumImpact);
            Host.Run(vibration.PlayLightVibration);
            // Light is asked for while medium is still playing; heavy then replaces it, and
            // LastConstant staying unchanged shows that the light request was dropped.
            Host.Run(vibration.PlayHeavyVibration);
            Until(() => HapticPatterns.LastPreset == HapticPatterns.PresetType.HeavyImpact);
            Assert.Equal(constant, HapticPatterns.LastConstant);
            Until(() => !vibration.Playing);
            Host.Run(vibration.PlayLightVibration);
            // Once nothing is playing, light does play, as the constant pattern (0.3, 0.5, 0.1).
            Until(() => HapticPatterns.LastConstant == (0.3f, 0.5f, 0.1f));

            // A delay time set while the delayed flag is off does not delay the vibration.
            Until(() => !vibration.Playing);
            Host.Run(() => vibration.PlayVibration(new ElteVan.Mimicry.Vibration.VibrationData { UsePreset = true, PresetType = HapticPatterns.PresetType.Success, DelayTime = 30 }));
            // The short timeout of 1 shows that the DelayTime of 30 was not applied.
            Until(() => HapticPatterns.LastPreset == HapticPatterns.PresetType.Success, 1);

            Until(() => !vibration.Playing);
            // The setting is switched off only after playback has stopped, so Playing can only
            // come from the new request; finally switches it back on for later tests.
            SettingsManager.Instance.Vibration = false;
            try
            {
                Host.Run(vibration.PlayHeavyVibration);
                Assert.False(vibration.Playing);
            }
            finally
            {
                SettingsManager.Instance.Vibration = true;
            }
        }

        [Fact]
        public void V3_UserEventsAndPropertiesReachAppMetricaAndTheLog()
        {
            StartHost();

            // Log collects the log lines written while the dispatches run, for the
            // LoggerAnalyticsProvider check below.
            var log = Log(() =>
            {
                EventBus.Dispatch(new UserEvent("copy_room_code"));
                EventBus.Dispatch(new UserEvent("map", "School"));
                EventBus.Dispatch(new UserProperty("microphone", "Photon"));
            });

            // An event without a value is recorded with null parameters; one with a value gets a
            // JSON object with item_value.
            Assert.Contains(("copy_room_code", null), AppMetrica.Events);
            Assert.Contains(("map", "{\"item_value\":\"School\"}"), AppMetrica.Events);
            // A UserProperty goes into the AppMetrica app environment, not into the event list.
            Assert.Equal("Photon", AppMetrica.AppEnvironment["microphone"]);
            Assert.Contains("LoggerAnalyticsProvider: map item_value=School", log);
        }

        [Fact]
        public void V4_LanguageChangeChangesTheShownTextsAndTheLocalizedErrors()
        {
            StartHost();
            var label = new GameObject("label");
            label.AddComponent<TextMeshProUGUI>();
            // The label is created in English, before the language switch, so the test checks that
            // Localize updates text that is already on screen.
            label.AddComponent<Localize>().SetTerm("technicalWorks");
            Assert.Equal("Technical works are under way", new TechnicalWorksException().LocalizedMessage);

            try
            {
                LocalizationManager.CurrentLanguage = "Russian";
                Assert.Equal("Идут технические работы", label.GetComponent<TMP_Text>().text);
                Assert.Equal("Идут технические работы", new TechnicalWorksException().LocalizedMessage);
                Assert.Equal("Скопировано в буфер обмена", GameManager.Instance.LocalizedStrings.teamInviteCopied);
                Assert.True(LocalizationHelper.IsCurrentLanguageRussianCompatible());
                // For the GameFull error the test expects the term key itself as the localized
                // message.
                Assert.Equal("gameFull", new ElteVan.Mimicry.Photon.PhotonException(global::Photon.Realtime.ErrorCode.GameFull, "Game full").LocalizedMessage);
            }
            finally
            {
                // The language is reset even if an assertion fails, so later tests see English
                // texts.
                LocalizationManager.CurrentLanguageCode = "en";
            }
            Assert.Equal("Technical works are under way", label.GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void V5_BadWordsAreRefusedInNicknamesAndMaskedInChat()
        {
            StartHost();

            // The match is case-insensitive and the stars match the word's length; stupidity is
            // left alone.
            Assert.Equal("You *****, stupidity is fine", BadTextManager.ReplaceAll("You IDIOT, stupidity is fine"));
            // Wait blocks until the async assertion completes, so a name that is not refused fails
            // this test.
            Assert.ThrowsAsync<PlayFabScriptExecutionException>(() => PlayFabFunctions.SetDisplayName("Big Moron")).Wait();
            // Contains does not flag Moronic Hero, even though Big Moron is refused as a name.
            Assert.False(BadTextManager.Contains("Moronic Hero"));
        }

        [Fact]
        public void V6_SettingsFileIsWrittenAtStartAndReadAgainOnTheNextStart()
        {
            using var host = new HostProcess();

            // The first start writes the settings file; the second start must read it back.
            host.Play("until authMenu/guestButton");
            var output = host.Play("until authMenu/guestButton");

            Assert.Contains("JsonFileManager: read settings", output);
            // launchCount is counted from 1, so after two starts the stored value is 2.
            Assert.Contains("\"launchCount\": 2", host.ReadData("settings.json"));
        }

        [Fact]
        public void V6_FileManagerWritesReadsRestoresAndDeletes()
        {
            var files = FileManager.Default;

            // The test expects no settings file at the start; the read must fail rather than
            // return defaults.
            Assert.False(files.TryRead<Sample>("settings", out _));
            files.Write("settings", new Sample { volume = 7, name = "a" });
            // The name gets a .json extension and the file lands in the test's data folder.
            Assert.True(File.Exists(Path.Combine(DataFolder, "settings.json")));
            Assert.True(files.TryRead<Sample>("settings", out var read));
            Assert.Equal((7, "a"), (read.volume, read.name));

            // Bytes that are not valid JSON are not restored, so the volume stays at 7.
            files.Restore<Sample>("settings", Encoding.UTF8.GetBytes("not json"));
            Assert.Equal(7, Read(files).volume);
            // Valid JSON replaces the stored record, so the volume becomes 3.
            files.Restore<Sample>("settings", Encoding.UTF8.GetBytes("{\"volume\": 3, \"name\": \"b\"}"));
            Assert.Equal(3, Read(files).volume);

            files.Delete("settings");
            Assert.False(files.Exists("settings"));
        }

        [Fact]
        public void V7_TimersCountDownInTheRoomAndRestart()
        {
            var ticks = new List<int>();
            var holder = new GameObject("TimerManager");
            // The holder gets a PhotonView before TimerManager is added, so the timers have a view
            // to work with in the room.
            holder.AddComponent<PhotonView>();
            var timers = holder.AddComponent<TimerManager>();
            timers.OnTick("StartMatch", ticks.Add);
            Host.Run(() => PhotonNetwork.ConnectUsingSettings());
            // The client must reach the master server before it can create a room, and the timers
            // are started only once it is in the room.
            Until(() => PhotonNetwork.NetworkClientState == global::Photon.Realtime.ClientState.ConnectedToMasterServer);
            Host.Run(() => PhotonNetwork.CreateRoom("timers"));
            Until(() => PhotonNetwork.InRoom);

            Host.Run(() => timers.StartTimer("StartMatch", 3));
            Until(() => !timers.IsTimerActive("StartMatch"));
            // A timer started at 3 ticks 3, 2, 1 and then 0, four ticks in all.
            Assert.Equal(new[] { 3, 2, 1, 0 }, ticks);

            ticks.Clear();
            Host.Run(() => timers.RestartTimer("StartMatch", 2));
            Host.Wait(1.5f);
            Host.Run(() => timers.RestartTimer("StartMatch", 2));
            Until(() => !timers.IsTimerActive("StartMatch"));
            // Restarting at 2 after 2 and 1 have ticked starts the count again from 2: 2, 1, then
            // 2, 1, 0.
            Assert.Equal(new[] { 2, 1, 2, 1, 0 }, ticks);
        }

        [Fact]
        public void V7_TimerChangesSurviveTheRpcEncryptionRoundTrip()
        {
            // The key is derived from a name, so data encrypted for TimerManager should not
            // decrypt with the ReportManager key.
            var password = (byte[])CryptoHelper.CreateVersionPassword("TimerManager");
            var changes = new[] { new KeyValuePair<string, ObscuredInt>("StartMatch", 4), new KeyValuePair<string, ObscuredInt>("BotCreation", 0) };

            var encrypted = CryptoHelper.EncryptRPCArgument(changes, password);
            var decrypted = CryptoHelper.DecryptRPCArgument<KeyValuePair<string, ObscuredInt>[]>(encrypted, password);

            // Values are compared as plain ints, because ObscuredInt values are compared by
            // converted value here.
            Assert.Equal(changes.Select(c => (c.Key, (int)c.Value)), decrypted.Select(c => (c.Key, (int)c.Value)));
            var other = (byte[])CryptoHelper.CreateVersionPassword("ReportManager");
            // Decrypting with the other name's key must throw rather than return data.
            Assert.ThrowsAny<System.Exception>(() => CryptoHelper.DecryptRPCArgument<KeyValuePair<string, ObscuredInt>[]>(encrypted, other));
        }

        [Fact]
        public void V8_ShareCopiesToTheClipboardAndShowsTheNoticeAndNotificationsLog()
        {
            StartHost();

            Host.Run(() => ShareManager.Share("join me: 4242"));
            // One frame is given for the copied notice to appear on the screen.
            Host.Frame();
            var log = Log(() => GameManager.Instance.NotificationManager.ScheduleNotification("chest", "Chest", "Open it", DateTime.Now));

            Assert.Equal("join me: 4242", GUIUtility.systemCopyBuffer);
            Assert.Contains("\"Copied to the clipboard\"", Host.Screen());
            // The notification manager here only logs the schedule request, which the test reads
            // back from the log.
            Assert.Contains("EmptyNotificationManager: ScheduleNotification chest", log);
        }

        /// <summary>
        /// Returns null when the file cannot be read, so a caller that reads a field such as volume
        /// fails with a NullReferenceException.
        /// </summary>
        private static Sample Read(FileManager files) => files.TryRead<Sample>("settings", out var read) ? read : null;
    }
}
