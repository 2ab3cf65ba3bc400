/*
 * Locks the leave confirmation button for a remotely configured number of seconds when the room
 * has more than three players. During the lock it shows a countdown beside the localized label.
 */
using System.Collections;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Localize = I2.Loc.Localize;

namespace ElteVan.Mimicry.UI.Menus.Team
{
    public class LeaveConfirmDelay : MonoBehaviour
    {
        [SerializeField] private Button confirmButton;
        [SerializeField] private TMPro.TMP_Text buttonText;
        [SerializeField] private Localize buttonTerm;
        
        private string defaultText;
        
        private void OnEnable()
        {
            // The translated label is cached so the countdown can append to it and later restore
            // it exactly.
            defaultText = LocalizationManager.GetTranslation(buttonTerm.Term);
            var config = SceneSingleton<RemoteConfigManager>.Instance.CurrentConfig;
            if (config.leaveLobbyDelay > 0 && global::Photon.Pun.PhotonNetwork.CurrentRoom.PlayerCount > 3)
            {
                StartCoroutine(StartTimer(config.leaveLobbyDelay));
            }
        }

        /// <summary>
        /// With a delay of 3, the label reads "(3)", "(2)" and "(1)" one second apart. Then the
        /// button is unlocked and the plain label returns.
        /// </summary>
        private IEnumerator StartTimer(int timer)
        {
            confirmButton.interactable = false;
            yield return new WaitForEndOfFrame();
            while (timer > 0)
            {
                buttonText.text = $"{defaultText} ({timer})";
                timer--;
                yield return new WaitForSeconds(1f);
            }

            confirmButton.interactable = true;
            buttonText.text = defaultText;
        }

        private void OnDisable()
        {
            confirmButton.interactable = true;
            buttonText.text = defaultText;
        }
    }
}
