/*
 * Relays the Unity Button's clicks as the IClickable OnClicked event, listening only while the
 * object is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class SelectionButton : MonoBehaviour, IClickable
    {
        [SerializeField] private Button button;

        public event Action OnClicked;
        
        private void OnEnable()
        {
            // A method group rather than a lambda, so RemoveListener in OnDisable removes this
            // exact listener.
            button.onClick.AddListener(Click);
        }

        private void OnDisable()
        {
            button.onClick.RemoveListener(Click);
        }

        private void Click()
        {
            OnClicked?.Invoke();
        }
    }
}
