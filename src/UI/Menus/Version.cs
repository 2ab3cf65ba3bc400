/*
 * Writes a fixed version string into the attached TMP_Text on start.
 */
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
    [RequireComponent(typeof(TMP_Text))]
    public class Version : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<TMP_Text>().text = "1.14.0";
        }
    }
}
