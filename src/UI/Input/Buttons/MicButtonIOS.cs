/*
 * Holds a speech icon and a set of event subscriptions that are released on destroy. Each time the
 * component is enabled, it deactivates its own GameObject and hides the speech icon.
 */
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    public class MicButtonIOS : MonoBehaviourPunCallbacks
    {
        [SerializeField] private GameObject speechIcon;

        private VolumeManager VolumeManager => Singleton<GameManager>.Instance.VolumeManager;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private void Awake()
        {

        }

        public override void OnEnable()
        {
            base.OnEnable();
            // base.OnEnable runs first. Deactivating right after makes Unity call OnDisable, so
            // the object does not stay active through this path.
            gameObject.SetActive(false);
            speechIcon.SetActive(false);
        }

        private void SetActiveMic(bool isActive)
        {
            PhotonNetwork.LocalPlayer.SetMuted(!isActive);
            speechIcon.SetActive(isActive);
            VolumeManager.SetSoundVolume(isActive ? -80f : SettingsManager.Instance.SoundsLevel);
        }

        protected void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
