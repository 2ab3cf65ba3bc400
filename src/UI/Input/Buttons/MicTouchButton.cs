/*
 * MicButton variant for touch controls that toggles mute as soon as the TouchButton is pressed
 * down, rather than on a completed click.
 */
using Rewired.ComponentControls;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    [RequireComponent(typeof(TouchButton))]
    public class MicTouchButton : MicButton
    {
        protected override void SubscribeOnButtonClick()
        {
            var button = GetComponent<TouchButton>();
            subscription = button.OnButtonDown(OnButtonClicked);
        }

        public override void OnEnable()
        {
           base.OnEnable();
        }
    }
}
