using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Camera;
using ElteVan.Mimicry.UI.Input.State;
using ElteVan.Mimicry.UI.Input.State.Handlers;
using ElteVan.Mimicry.UI.Menus.Popups;
using Opsive.UltimateCharacterController.Camera;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What other players' characters need on a map scene: the player character's execution
    /// handler and spectator camera switch, the camera's remote view, the confirmation panels,
    /// looking at a remote character, and the player's shots.
    /// </summary>
    public static partial class Scenes
    {
        private static void BuildExecution(GameObject player, GameObject camera, GameObject canvas)
        {
            camera.AddComponent<CameraController>();
            camera.AddComponent<CameraRemotePlayer>();
            var execution = player.AddComponent<ExecutionHandler>();
            Set(execution, "effectDelay", 2f);
            Get<ParticleSystem>(execution, "executionEffect").gameObject.SetActive(false);
            var cameraSwitch = player.AddComponent<CameraSwitch>();
            Set(cameraSwitch, "fadeDuration", 1f);
            Set(cameraSwitch, "switchDelay", 1f);
            var handler = Child(canvas, nameof(ExecuteConfirmationHandler)).AddComponent<ExecuteConfirmationHandler>();
            var cameraSwitchButton = Child(canvas, "CameraSwitchButton").AddComponent<ObjectUIHandler>();
            Set(cameraSwitchButton, "activeStates", new[] { StateUI.EndRound });
            foreach (var field in new[] { "confirmation", "confirmationSteam" })
            {
                var panel = Get<ExecuteConfirmation>(handler, field);
                Set(panel, "cameraSwitch", cameraSwitchButton);
                panel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A character's name over its head and its capsule on the remote layer for others; the
        /// player looks from eye height along its forward direction for them and shoots there.
        /// </summary>
        private static void LookAtOthers(GameObject character, bool bot)
        {
            character.transform.Find("Capsule").gameObject.AddComponent<RemoteCharacter>();
            character.AddComponent<PlayerInfoController>();
            Set(character.GetComponentInChildren<ElteVan.Mimicry.UI.Game.Character.PlayerInfo>(true), "speaker", character.GetComponentInChildren<Photon.Voice.Unity.Speaker>(true));
            if (!bot)
            {
                var look = Child(character, "LookSource");
                look.transform.localPosition = new Vector3(0, 1.6f, 0);
                look.AddComponent<LocalLookSource>();
                var use = new Opsive.UltimateCharacterController.Character.Abilities.Items.Use { StartType = Ability.AbilityStartType.ButtonDown, InputName = "Fire1" };
                var lookAt = new LookAtRemoteCharacter();
                Set(lookAt, "m_DetectLayers", (LayerMask)(1 << Opsive.UltimateCharacterController.Game.LayerManager.RemoteCharacter));
                Set(lookAt, "m_CastDistance", 15f);
                var locomotion = character.GetComponent<UltimateCharacterLocomotion>();
                locomotion.Abilities = locomotion.Abilities.Append(lookAt).Append(use).ToArray();
            }
        }
    }
}
