/*
 * Keeps one handler attached to a SkinController's body-material event for as long as the
 * subscription is held: the constructor adds it at once, and the stored controller and action let
 * Unsubscribe remove that same delegate.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Skins
{
    /// <summary>
    /// Adds the handler to SkinController.onBodyMaterialChanged; Unsubscribe removes it.
    /// </summary>
    public class BodyMaterialChangedSubscription : ISubscription
    {
        private readonly SkinController skinController;
        private readonly Action<Material> action;

        public BodyMaterialChangedSubscription(SkinController skinController, Action<Material> action)
        {
            this.skinController = skinController;
            this.action = action;
            skinController.onBodyMaterialChanged += action;
        }

        public void Unsubscribe() => skinController.onBodyMaterialChanged -= action;
    }
}
