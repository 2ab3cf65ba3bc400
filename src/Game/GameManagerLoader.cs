using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Game
{

    /// <summary>
    /// Activates the game manager in the bootstrap scene if none exists yet.
    /// </summary>
    public class GameManagerLoader : MonoBehaviour
    {

        [SerializeField]
        private GameManager gameManager;

        private void Awake()
        {
            // Enables the inactive manager only when no instance exists yet, so returning to the
            // bootstrap scene does not create a second one.
            if (Singleton<GameManager>.Instance == null)
                gameManager.gameObject.SetActive(true);
        }
    }

}
