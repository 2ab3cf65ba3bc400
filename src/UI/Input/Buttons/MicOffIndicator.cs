/*
 * Only stores an inspector-assigned OpSystem value and has no behavior.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    public class MicOffIndicator : MonoBehaviour
    {
        [SerializeField] private OpSystem system;

        private void Awake()
        {
        }
    }
}
