/*
 * Runs the single escape gate. It stays disabled after Awake, so nothing can use it until other
 * code enables it. Enabling lights every panel. Interacting is allowed only while it is enabled
 * and every switch is closed; it opens all switches, reports the opening to PlayFab and starts the
 * "EscapePhase" timer. Disabling it, directly or through Reset, closes the switches silently and
 * turns the panels off.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Timer;
using Opsive.UltimateCharacterController.Objects;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive
{
    public class Gate : MonoBehaviour, IInteractableTarget, IResettable
    {
        [SerializeField] private Switch[] switches;
        [SerializeField] private GatePanel[] panels;

        /// <summary>
        /// Awake assigns this, so with several gates in a scene the one that wakes last is the one
        /// returned.
        /// </summary>
        public static Gate Instance { get; private set; }
        /// <summary>
        /// Reads only the first switch, so the array must hold at least one entry or this throws.
        /// </summary>
        public SwitchState State => switches[0].state;
        public GatePanel[] Panels => panels;

        private void Awake()
        {
            Instance = this;
            // Starting disabled keeps CanInteract false and the panels unlit until something sets
            // enabled to true.
            enabled = false;
        }

        private void OnEnable()
        {
            panels.ForEach(panel => panel.SetState(true));
        }

        private void OnDisable()
        {
            switches.ForEach(x => x.CloseSilently());
            panels.ForEach(panel => panel.SetState(false));
        }

        bool IInteractableTarget.CanInteract(GameObject character) =>
            enabled && switches.All(x => x.state == SwitchState.CLOSED);

        void IInteractableTarget.Interact(GameObject character)
        {
            switches.ForEach(x => x.Open());
            PlayFabGameEventHandler.OnPlayerGateOpen(SpawnManager.Instance.GetCharacter(character));
            // The timer length comes from Configuration.escapePhaseTime, and it starts only after
            // the switches have been told to open.
            TimerManager.Instance.StartTimer("EscapePhase", Configuration.escapePhaseTime);
        }

        public void Reset()
        {
            enabled = false;
        }
    }
}
