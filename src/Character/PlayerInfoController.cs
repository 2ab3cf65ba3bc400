/*
 * Shows or hides the info display over a character each frame. For the first delayStartGame
 * seconds it is always shown; after that it is hidden at once for a missing, dead or monster-form
 * character. Otherwise it is shown while the latest LookAtCharacter event names this character's
 * view and hidden after delayHideName when it does not.
 */
namespace ElteVan.Mimicry.Character
{
    using ElteVan.Mimicry.Character.Events;
    using Opsive.Shared.Game;
    using global::Photon.Pun;
    using System.Collections;
    using UI.Game.Character;
    using ElteVan.Mimicry.Utility;
    using UnityEngine;
    using Opsive.UltimateCharacterController.Character;
    using ElteVan.Mimicry.Game.Spawn;
    using ElteVan.Mimicry.Utility.Events;
    using PlayerInfo = ElteVan.Mimicry.UI.Game.Character.PlayerInfo;

    [RequireComponent(typeof (UltimateCharacterLocomotion))]
    public class PlayerInfoController : MonoBehaviour
    {
        [SerializeField] private float delayStartGame = 5;
        [SerializeField] private float delayHideName = 2.5f;

        private PlayerInfo playerInfo;
        private PhotonView photonView;
        private SpawnedCharacter spawnedCharacter;

        /// <summary>
        /// Resolved lazily by view ID; the ??= keeps looking up until a non-null character is
        /// found, then reuses it.
        /// </summary>
        private SpawnedCharacter Character =>
            spawnedCharacter ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(photonView.ViewID);

        /// <summary>
        /// Starts true so the display is shown from the first frame until ShowNameOnStartGame
        /// clears it.
        /// </summary>
        private bool isStartGame = true;
        private bool isLookAtCharacter;

        private void Start()
        {
            playerInfo = gameObject.GetComponentInChildren<PlayerInfo>();
            photonView = gameObject.GetCachedComponent<PhotonView>();
            EventBus.Subscribe<LookAtCharacter>(OnLookAtCharacter);
            StartCoroutine(ShowNameOnStartGame());
        }

        private IEnumerator ShowNameOnStartGame()
        {
            yield return new WaitForSeconds(delayStartGame);
            isStartGame = false;
        }

        private void OnLookAtCharacter(LookAtCharacter args)
        {
            // Any event naming another view clears the flag, so only the last looked-at character
            // counts.
            isLookAtCharacter = args.Character == photonView;
        }

        private void Update()
        {
            if (isStartGame)
            {
                playerInfo.Show();
                return;
            }

            if (Character == null || Character.IsAlive() == false || Character.IsMonsterForm())
            {
                // Hidden with no delay here; delayHideName is passed only when a live character is
                // not being looked at.
                playerInfo.Hide(0);
                return;
            }

            if (isLookAtCharacter)
            {
                playerInfo.Show();
            }
            else
            {
                playerInfo.Hide(delayHideName);
            }
        }

        private void OnDestroy()
        {
            EventBus.Unsubscribe<LookAtCharacter>(OnLookAtCharacter);
        }
    }
}
