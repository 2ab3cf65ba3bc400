/*
 * One layout of the repair puzzle. StartLevel resets every wire, then marks activeWires distinct
 * random WireBreaks as broken. Clicking a wire starts a timed repair shown in the popup: repairing
 * a broken wire fixes it, while choosing an intact one fails the level. OnLevelEnd fires false on
 * that mistake and true once the fix count reaches activeWires. The owner then calls
 * PlayFailAnimation or PlaySuccessAnimation. Only one repair runs at a time.
 */
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class RepairElectricBoxLevel : MonoBehaviour, IResettable
    {
        [SerializeField] private Animator animator;
        [SerializeField] private WireBreak[] wireBreaks;
        /// <summary>
        /// Number of wires broken per round. RandomLevel picks this many distinct wires from
        /// wireBreaks.
        /// </summary>
        [SerializeField] private int activeWires;
        /// <summary>
        /// Seconds the popup progress runs before a repair resolves.
        /// </summary>
        [SerializeField] private float repairTime;
        [SerializeField] private LightSource finalLightSource;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private Image activeLamp;
        [SerializeField] private LocalizedString successLevelString;
        [SerializeField] private LocalizedString repairingLevelString;
        [SerializeField] private LocalizedString failRepair;
        [Header("Sound")]
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successRepair;
        [SerializeField] private AudioClip success;
        [SerializeField] private AudioClip failClip;

        private Subscriptions subscriptions = new Subscriptions();

        private const string PLAY_SUCCESS_ANIMATION_TRIGGER = "PlaySuccessAnimation";

        /// <summary>
        /// True from a click until EndRepairing, and it ignores other clicks meanwhile.
        /// </summary>
        private bool isFixing;
        /// <summary>
        /// Cleared only by SetFinalAnimationComplited; PlaySuccessAnimation waits on it.
        /// </summary>
        private bool isFinalAnimationPlay;
        private float currentRepairTime;
        private int currentFixes;
        /// <summary>
        /// Wire of the latest repair, which PlayFailAnimation animates.
        /// </summary>
        private WireBreak selectedWireBreak;

        public event System.Action<bool> OnLevelEnd;

        public bool IsSuccess { get; private set; }

        private void OnEnable()
        {
            // Wire click handlers exist only while this level object is active. Reset's
            // deactivation drops them and StartLevel's SetActive(true) adds them back.
            subscriptions.Add(new WireBreaksSubscription(wireBreaks, OnWireBreakSelected));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            StopAllCoroutines();

            IsSuccess = false;
            isFixing = false;

            finalLightSource.Reset();
            ResetWires();

            gameObject.SetActive(false);
        }

        public void StartLevel()
        {
            // Reset deactivates the object, so the SetActive(true) below must follow it for the
            // level to be visible and receive clicks.
            Reset();
            popUp.Hide();

            activeLamp.gameObject.SetActive(false);
            // The lamp stays hidden and fully transparent until PlaySuccessAnimation shows it.
            activeLamp.color = activeLamp.color.SetAlphaChannel(0);

            gameObject.SetActive(true);

            RandomLevel();
        }

        public void StopLevel()
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        private void RandomLevel()
        {
            var i = 0;

            // Picking from a copy and removing each pick keeps the choices distinct without
            // touching wireBreaks. Example: with five wires and activeWires 2, two different wires
            // become broken.
            var newWireBreaks = wireBreaks.ToList();

            for (; i < activeWires; i++)
            {
                var wireBreak = newWireBreaks.Random();
                newWireBreaks.Remove(wireBreak);

                wireBreak.SetActive(true);
            }
        }

        private void OnWireBreakSelected(WireBreak wire)
        {
            if (isFixing)
                return;

            // Wires already fixed ignore clicks. Intact wires still start a repair, which then
            // fails.
            if (wire.IsFixed)
                return;

            StartRepairing(wire);
        }

        private void StartRepairing(WireBreak wire)
        {
            isFixing = true;
            selectedWireBreak = wire;

            StartCoroutine(Repairing(wire));
        }

        private void ResetWires()
        {
            foreach (var wire in wireBreaks)
            {
                wire.Reset();
            }

            currentFixes = 0;
        }

        private IEnumerator Repairing(WireBreak wire)
        {
            popUp.ClearProgress();
            popUp.SetLocalize(repairingLevelString);

            yield return popUp.FadeIn();
            yield return popUp.StartProgress(repairTime);

            // The outcome is judged only after the progress finishes. IsActive true means the wire
            // really was broken.
            if (!wire.IsActive)
            {
                audioSource.PlayOneShot(failClip);
                popUp.SetLocalize(failRepair);
            }
            else
            {
                audioSource.PlayOneShot(successRepair);
            }

            // The complete animation receives the outcome flag, so it shows either a pass or a
            // fail.
            yield return popUp.StartCompleteAnimation(wire.IsActive);
            yield return popUp.FadeOut();

            EndRepairing(wire);
        }

        private void EndRepairing(WireBreak wire)
        {
            isFixing = false;

            // Choosing an intact wire ends the level as failed and leaves the fix count unchanged.
            if (!wire.IsActive)
            {
                OnLevelEnd?.Invoke(false);
            }
            else
            {
                wire.FixWire();
                currentFixes++;

                // Example: with activeWires 3, the third fix makes currentFixes 3 and the level
                // succeeds.
                if (currentFixes >= activeWires)
                {
                    IsSuccess = true;
                    OnLevelEnd?.Invoke(true);
                }
            }
        }

        public IEnumerator PlayFailAnimation()
        {
            // A failed round restarts with a zero fix count and freshly chosen broken wires before
            // the fail animation plays on the clicked wire.
            ResetWires();
            RandomLevel();

            yield return selectedWireBreak.PlayFailAnimation();
        }

        public IEnumerator PlaySuccessAnimation()
        {
            isFinalAnimationPlay = true;
            animator.SetTrigger(PLAY_SUCCESS_ANIMATION_TRIGGER);

            // Polls on each fixed update until SetFinalAnimationComplited clears the flag.
            while (isFinalAnimationPlay)
            {
                yield return new WaitForFixedUpdate();
            }

            activeLamp.gameObject.SetActive(true);
            activeLamp.color = activeLamp.color.SetAlphaChannel(1f);

            audioSource.PlayOneShot(success);
            popUp.SetLocalize(successLevelString);

            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }

        public void SetFinalAnimationComplited()
        {
            isFinalAnimationPlay = false;
        }
    }
}
