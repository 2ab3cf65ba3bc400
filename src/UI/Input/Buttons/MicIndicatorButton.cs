/*
 * Reuses MicButton's mute toggle and sprite updates, but drives the toggle from input instead of a
 * UI click. On standalone builds, releasing MicSwitch toggles mute and plays a small button sound,
 * except in monster form.
 */
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Input;
using Photon.Pun;
using Rewired.ComponentControls;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    public class MicIndicatorButton : MicButton
    {
        /// <summary>
        /// Leaves subscription null, which the base OnDestroy tolerates through its
        /// null-conditional call.
        /// </summary>
        protected override void SubscribeOnButtonClick()
        {
            //button sets in update
        }

        private void Update()
        {
            if (Singleton<GameManager>.Instance.Platform == Platform.Standalone &&
                RewiredController.GetButtonUp("MicSwitch") && 
                !PhotonNetwork.LocalPlayer.IsMonsterForm())
            {
                OnButtonClicked();
                EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));
            }
        }
    }
}
