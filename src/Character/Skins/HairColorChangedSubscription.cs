/*
 * Keeps one handler attached to a SkinController's hair-color event while the subscription is
 * held; the constructor adds it immediately, and the stored controller and action let Unsubscribe
 * remove that exact delegate.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins
{
    /// <summary>
    /// Adds the handler to SkinController.onHairColorChanged; Unsubscribe removes it.
    /// </summary>
    public class HairColorChangedSubscription : ISubscription
    {
        private readonly SkinController skinController;
        private readonly Action<Color> action;

        public HairColorChangedSubscription(SkinController skinController, Action<Color> action)
        {
            this.skinController = skinController;
            this.action = action;
            skinController.onHairColorChanged += action;
        }

        public void Unsubscribe() => skinController.onHairColorChanged -= action;
    }
}
