/*
 * Switches the scene camera between the local character's controller-driven view and a view that
 * follows a remote character. CharacterAdded records the local player as the current character.
 * SetRemoteCharacter turns off the CameraController and hands the target to CameraRemotePlayer,
 * and Reset undoes both. Each frame the separate audio listener is placed around the current
 * character and given the camera's rotation.
 */
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.UltimateCharacterController.Camera;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Camera
{
    public class CharacterCamera : MonoBehaviour, IResettable
    {
        [SerializeField] private AudioListener audioListener;
        
        private readonly Subscriptions subscriptions = new();

        private CameraController cameraController;
        private CameraRemotePlayer cameraRemote;
        private UnityEngine.Camera cam;
        private Transform cameraTransform;
        private GameObject currentCharacter;
        
        private Transform audioListenerTransform;

        public UnityEngine.Camera Camera => cam;
        public Transform CameraTransform => cameraTransform;

        private void Awake()
        {
            cameraController = GetComponent<CameraController>();
            cameraRemote = GetComponent<CameraRemotePlayer>();
            cam = GetComponent<UnityEngine.Camera>();
            cameraTransform = cam.transform;
            audioListenerTransform = audioListener.gameObject.transform;
            
            // Only the local player's arrival sets the listener target here. Remote targets come
            // through SetRemoteCharacter.
            subscriptions.Add(EventBus.Subscribe<CharacterAdded>(args =>
            {
                if (args.character.IsLocalPlayer)
                {
                    currentCharacter = args.character.GameObject;
                }
            }));
            
        }

        private void Update()
        {
            if (currentCharacter != null)
            {
                // Example: a character at the origin facing +Z with up +Y puts the listener at (0,
                // 1, -0.5), which is half a unit behind and one unit above.
                audioListenerTransform.position =
                    currentCharacter.transform.position - 0.5f * currentCharacter.transform.forward +
                    currentCharacter.transform.up;
                audioListenerTransform.rotation = cam.transform.rotation;
            }
        }

        public void SetRemoteCharacter(GameObject character)
        {
            cameraRemote.SetCharacter(character);
            currentCharacter = character;
            
            // The CameraController is disabled so it stops driving the same transform that
            // CameraRemotePlayer now moves.
            cameraController.enabled = false;
        }

        public void Reset()
        {
            cameraController.enabled = true;
            // Clearing the remote target makes CameraRemotePlayer.Update return early. With
            // currentCharacter null, the listener also stops moving until a local CharacterAdded
            // event or another SetRemoteCharacter call.
            cameraRemote.SetCharacter(null);
            
            currentCharacter = null;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
