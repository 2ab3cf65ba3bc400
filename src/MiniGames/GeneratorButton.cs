/*
 * Wraps a Unity button as one numbered switch of the generator puzzle: clicks are forwarded as
 * OnClicked with this component, and SetActive swaps the lamp sprite. The click subscription is
 * made on enable and released on disable through a Subscriptions collection.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System;
using UnityEngine;
using UnityEngine.UI;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using static ElteVan.Mimicry.Utility.Extensions.UnityEventExtension;

namespace ElteVan.Mimicry.MiniGames
{
    public class GeneratorButton : MonoBehaviour
    {
        [SerializeField] private Button clickButton;
        [SerializeField] private Image lamp;
        [SerializeField] private Sprite activeSprite;
        [SerializeField] private Sprite inactiveSprite;

        private Subscriptions subscriptions = new Subscriptions();

        public event Action<GeneratorButton> OnClicked;
        /// <summary>
        /// Compared against the entries of a GeneratorConfig sequence to decide whether this click
        /// is the next expected one.
        /// </summary>
        [field: SerializeField] public int Index { get; private set; }

        private void OnEnable()
        {
            subscriptions.Add(clickButton.onClick.Subscribe(() => OnClicked?.Invoke(this)));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public void SetActive(bool active)
        {
            lamp.sprite = active ? activeSprite : inactiveSprite;
        }
    }
}
