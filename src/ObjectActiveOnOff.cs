using UnityEngine;

namespace ElteVan.Mimicry
{
    public class ObjectActiveOnOff : MonoBehaviour
    {
        [SerializeField] private GameObject objectToDisable;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Flips the target's own active flag; activeSelf ignores whether its parents are active.
        /// </summary>
        public void Change()
        {
            objectToDisable.SetActive(!objectToDisable.activeSelf);
        }
    }
}
