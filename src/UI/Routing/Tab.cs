/*
 * Pairs a tab button with its content object and two sprites that TabMenu swaps between when the
 * tab is selected or deselected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Routing
{
    [RequireComponent(typeof(Button))]
    [ExecuteInEditMode]
    public class Tab : MonoBehaviour
    {
        public Button button;

        public Sprite normalSprite;
        public Sprite selectedSprite;

        public GameObject content;

        protected virtual void Awake()
        {
            button = GetComponent<Button>();
        }
    }
}
