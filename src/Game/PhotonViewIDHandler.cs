using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Game {
    /// <summary>
    /// The [MonoBehaviour] script for handling the naming of [PhotonView] component.
    /// </summary>
    public class PhotonViewIdHandler : MonoBehaviour
    {
        /// <summary>
        /// These int fields only hold the inspector buttons; their values are not used.
        /// </summary>
        [InspectorButton("FillViewId", "Fill ViewID")]
        public int buttonFill;

        [InspectorButton("CheckViewId", "Check ViewID")]
        public int buttonCheck;

        /// <summary>
        /// The first view id that the fill button works from.
        /// </summary>
        [SerializeField] int startId = default;
    }
}
