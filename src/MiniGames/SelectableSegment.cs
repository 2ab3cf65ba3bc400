/*
 * Wraps a UI Button so that clicks raise OnSelected only while input is enabled. Selection state
 * and input are linked: selecting a segment disables it, and deselecting re-enables it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class SelectableSegment : MonoBehaviour, ISelectable
    {
        [SerializeField] protected Button Button;
        public bool Selected { get; private set; }
        protected bool Input { get; private set; }

        public event Action OnSelected;


        private void OnEnable()
        {
            Button.onClick.AddListener(ButtonClicked);
        }

        /// <summary>
        /// Removes every listener on the button, not only ButtonClicked, and OnEnable adds
        /// ButtonClicked back.
        /// </summary>
        private void OnDisable()
        {
            Button.onClick.RemoveAllListeners();
        }

        public void SwitchInput(bool value)
        {
            Input = value;
            Button.interactable = value;
        }

        /// <summary>
        /// Input is set to the opposite of value, so a selected segment can't be clicked again.
        /// OnSelection then lets subclasses update visuals.
        /// </summary>
        public void SetSelected(bool value)
        {
            Selected = value;

            SwitchInput(!value);
            OnSelection();
        }

        protected virtual void OnSelection()
        { }

        private void ButtonClicked()
        {
            // Both Input and Button.interactable gate clicks, since SwitchInput sets them
            // together.
            if (!Input)
            {return;}

            OnSelected?.Invoke();
        }
    }
}
