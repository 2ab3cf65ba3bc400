/*
 * Every frame, enables the flash image only while the local Photon player is in monster form, so
 * the image follows that state without events.
 */
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Events;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class MonsterFlashMonitor : MonoBehaviour
    {
        private Image flashImage;

        private void Awake()
        {
            flashImage = GetComponent<Image>();
        }

        private void Update()
        {
            flashImage.enabled = PhotonNetwork.LocalPlayer.IsMonsterForm();
        }
    }
}
