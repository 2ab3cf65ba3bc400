/*
 * Displays a message for timeout seconds (default 2), then hides the object, skipping that if the
 * component was destroyed meanwhile, which Unity's null check on this detects.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI {
    public class Notification : SceneSingleton<Notification> {
        [SerializeField] TMP_Text messageText;

        public async Task Show(string message, float timeout = 2f) {
            messageText.text = message;
            gameObject.SetActive(true);
            await Task.Delay(TimeSpan.FromSeconds(timeout));
            if (this) gameObject.SetActive(false);
        }
    }
}
