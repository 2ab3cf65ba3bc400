// Opsive UCC camera, layers, math, UI monitor and networking hooks stand-in — plain stand-in: values kept, no rendering or
// networking of its own; the camera follows its character's look source, and the UI monitors attach to the character it follows.
using System;
using System.Linq;
using Opsive.Shared.Game;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Camera
{
    public class CameraController : MonoBehaviour
    {
        private GameObject character;

        // As the library's camera, a new character is announced to the monitors through "OnCameraAttachCharacter".
        public GameObject Character
        {
            get => character;
            set
            {
                if (character == value)
                {
                    return;
                }
                character = value;
                Opsive.Shared.Events.EventHandler.ExecuteEvent(gameObject, "OnCameraAttachCharacter", value);
            }
        }

        // Looks from the followed character's look source; with none given, the local player's character.
        private void LateUpdate()
        {
            if (Character == null)
            {
                Character = FindObjectsOfType<Opsive.UltimateCharacterController.Character.UltimateCharacterLocomotion>()
                    .FirstOrDefault(x => x.LookSource != null && x.GetComponent<Photon.Pun.PhotonView>() is { Owner.IsLocal: true })?.gameObject;
            }
            var look = Character != null ? Character.GetComponent<Opsive.UltimateCharacterController.Character.UltimateCharacterLocomotion>().LookSource : null;
            if (look != null)
            {
                // The camera takes the look source's pose exactly, with no view types, smoothing
                // or collision handling. The library's camera controller moves by its active view
                // type instead.
                transform.SetPositionAndRotation(look.LookPosition(), Quaternion.LookRotation(look.LookDirection(false)));
            }
        }
    }

    public class AimAssist : MonoBehaviour
    {
        /// <summary>
        /// Only the flag is kept here. This stub turns nothing toward a target, unlike the
        /// library's aim assist, which steers the aim toward targets.
        /// </summary>
        [SerializeField] protected bool m_AssistAim = true;

        public bool AssistAim { get => m_AssistAim; set => m_AssistAim = value; }
    }

    public class AimAssistOffset : MonoBehaviour
    {
        [SerializeField] protected Vector3 m_Offset;

        public Vector3 Offset { get => m_Offset; set => m_Offset = value; }
    }
}

namespace Opsive.UltimateCharacterController.Game
{
    public static class LayerManager
    {
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int IgnoreRaycast = 2;
        public const int UI = 5;
        // The game's own layer for characters of other players.
        public const int RemoteCharacter = 25;
        public const int Character = 31;
    }
}

namespace Opsive.UltimateCharacterController.Utility
{
    [Serializable]
    public struct MinMaxVector3
    {
        [SerializeField] private Vector3 m_MinValue;
        [SerializeField] private Vector3 m_MaxValue;

        public MinMaxVector3(Vector3 minValue, Vector3 maxValue)
        {
            m_MinValue = minValue;
            m_MaxValue = maxValue;
        }

        public Vector3 MinValue { get => m_MinValue; set => m_MinValue = value; }
        public Vector3 MaxValue { get => m_MaxValue; set => m_MaxValue = value; }
    }

    public static class MathUtility
    {
        public static bool InLayerMask(int layer, int layerMask) => (layerMask & (1 << layer)) != 0;

        public static float ClampInnerAngle(float angle)
        {
            angle %= 360;
            if (angle > 180)
            {
                angle -= 360;
            }
            else if (angle <= -180)
            {
                angle += 360;
            }
            return angle;
        }

        public static Quaternion InverseTransformQuaternion(Quaternion rotation, Quaternion worldRotation) => Quaternion.Inverse(rotation) * worldRotation;
    }
}

namespace Opsive.UltimateCharacterController.UI
{
    public class CharacterMonitor : MonoBehaviour
    {
        [NonSerialized] protected GameObject m_Character;

        private Opsive.UltimateCharacterController.Camera.CameraController cameraController;

        // As the library's monitor: it follows the character that the main camera's controller attaches.
        protected virtual void Awake()
        {
            var character = m_Character;
            cameraController = UnityEngine.Camera.main != null ? UnityEngine.Camera.main.GetComponent<Opsive.UltimateCharacterController.Camera.CameraController>() : null;
            if (cameraController != null)
            {
                Opsive.Shared.Events.EventHandler.RegisterEvent<GameObject>(cameraController.gameObject, "OnCameraAttachCharacter", OnAttachCharacter);
                character = character != null ? character : cameraController.Character;
            }
            if (character != null)
            {
                OnAttachCharacter(character);
            }
        }

        protected virtual void OnAttachCharacter(GameObject character)
        {
            m_Character = character;
            gameObject.SetActive(m_Character != null && CanShowUI());
        }

        protected virtual bool CanShowUI() => true;

        protected virtual void OnDestroy()
        {
            if (cameraController != null)
            {
                Opsive.Shared.Events.EventHandler.UnregisterEvent<GameObject>(cameraController.gameObject, "OnCameraAttachCharacter", OnAttachCharacter);
            }
        }
    }
}

namespace Opsive.UltimateCharacterController.Networking
{
    public interface INetworkInfo
    {
    }
}

namespace Opsive.UltimateCharacterController.Networking.Traits
{
    public interface INetworkRespawnerMonitor
    {
        void Respawn(Vector3 position, Quaternion rotation, bool transformChange);
    }
}

namespace Opsive.UltimateCharacterController.Networking.Game
{
    public static class NetworkObjectPool
    {
        // The instance already exists in this one process; there are no other peers to spawn it on.
        public static void NetworkSpawn(GameObject original, GameObject instanceObject, bool sceneObject)
        {
        }
    }
}

namespace Opsive.UltimateCharacterController.Traits.Damage
{
}
