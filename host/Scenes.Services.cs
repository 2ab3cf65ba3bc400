using System.Linq;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The first scene's services on the GameManager (kept across scenes): music and interface
        /// sounds, vibration presets, the localized strings and the bad-word filter's word list.
        /// </summary>
        private static void AddServices(GameManager manager)
        {
            Set(manager, "localizedStrings", Data.LocalizedStrings());
            Set(manager.VibrationManager, "vibrationDatas", Data.VibrationPresets());
            Create<MusicManager>("MusicManager", manager.transform, music =>
            {
                var source = music.GetComponent<AudioSource>();
                var (defaultTrack, chaseTrack) = (Data.Track("menuTheme", 120f, true), Data.Track("chaseTheme", 20f, false));
                Set(music, "defaultTrack", defaultTrack);
                Set(music, "chaseTrack", chaseTrack);
                Set(music, "fadeInTime", 1f);
                Set(music, "fadeOutTime", 1f);
                (source.clip, source.loop) = (defaultTrack.clip, true);
                source.Play();
            });
            Create<SoundManager>("SoundManager", manager.transform, sounds =>
            {
                sounds.gameObject.AddComponent<AudioSource>();
                Set(sounds, "sounds", Data.Sounds());
            });
            if (BadTextManager.Sources.Count == 0)
            {
                BadTextManager.Sources.Add(Data.BadWords());
            }
        }

        /// <summary>
        /// Scene "UI": the networked timers, a click sound on every button of the menus and a sound on
        /// every change of their toggles, sliders and dropdowns.
        /// </summary>
        private static void AddMenuServices(GameObject managers, GameObject canvas)
        {
            var timers = Child(managers, nameof(TimerManager));
            timers.AddComponent<PhotonView>();
            timers.AddComponent<TimerManager>();
            foreach (var button in canvas.GetComponentsInChildren<Button>(true))
            {
                button.gameObject.AddComponent<SoundOnClick>();
            }
            foreach (var widget in canvas.GetComponentsInChildren<Selectable>(true).Where(w => w is Toggle or Slider or Dropdown))
            {
                widget.gameObject.AddComponent<SoundOnValueChange>();
            }
        }
    }
}
