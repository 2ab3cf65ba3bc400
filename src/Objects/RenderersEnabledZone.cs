/*
 * Switches a set of renderers, GameObjects and audio volumes together, based on how many colliders
 * tagged "RenderController" overlap one or two TriggerZone components and on how many linked doors
 * are open. Each trigger or door event moves a counter. UpdateRenderers runs only when a counter
 * crosses between zero and one, so several overlapping colliders cause one switch. Without an
 * inner trigger, the targets are on exactly while something is in the outer zone. With one, they
 * are on while something is in the inner zone, or while something is in the outer zone and at
 * least one door is between OPENING and CLOSED. Subscriptions last from OnEnable to OnDisable.
 */
using System.Collections;
using System.Linq;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects
{
    [RequireComponent(typeof(Collider))]
    public class RenderersEnabledZone : MonoBehaviour
    {
        /// <summary>
        /// The enabled flag of each renderer follows the computed visibility; null entries are
        /// logged and skipped, and the loop goes on.
        /// </summary>
        [SerializeField] private Renderer[] renderers;

        /// <summary>
        /// Activated or deactivated together with the renderers.
        /// </summary>
        [SerializeField] private GameObject[] objectsToDisable;

        /// <summary>
        /// These sources are never started or stopped here; only their volume changes, to MaxVolume
        /// when visible and MinVolume otherwise.
        /// </summary>
        [SerializeField] private AudioSource[] audioSources;

        [SerializeField] private float MaxVolume;

        [SerializeField] private float MinVolume;

        [Space(10)]
        [SerializeField] private TriggerZone outerTrigger;

        /// <summary>
        /// Optional: its presence selects the two-zone mode, and only then are the door events
        /// subscribed.
        /// </summary>
        [SerializeField] private TriggerZone innerTrigger;

        [SerializeField] private Switch[] doors;

        private Logger logger;

        /// <summary>
        /// Number of tagged colliders now inside the outer trigger, kept by the enter and exit
        /// handlers.
        /// </summary>
        private int outerCollisionCount;

        private int innerCollisionCount;

        /// <summary>
        /// Raised on OPENING and lowered on CLOSED; any other switch state leaves it as it is.
        /// </summary>
        private int openedDoorCount;

        /// <summary>
        /// Collects every subscription made in OnEnable so OnDisable can release them at once.
        /// </summary>
        private readonly Subscriptions subscriptions = new();

        private void Awake()
        {
            logger = Logger.Create(this, LogLevel.Info);
        }

        private void OnEnable()
        {
            subscriptions
                .Add(outerTrigger.onTriggerEnter.Subscribe(OnOuterTriggerEnter))
                .Add(outerTrigger.onTriggerExit.Subscribe(OnOuterTriggerExit));

            if (innerTrigger)
            {
                logger.Trace("OnEnable", name, "Outer + Inner mode");
                subscriptions
                    .Add(innerTrigger.onTriggerEnter.Subscribe(OnInnerTriggerEnter))
                    .Add(innerTrigger.onTriggerExit.Subscribe(OnInnerTriggerExit))
                    .Add(doors.Select(door => door.onStateChange.Subscribe(OnDoorStateChange)));
            }
            else
            {
                logger.Trace("OnEnable", name, "Outer mode");
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// The first evaluation waits one second after Start; until then the targets keep their
        /// authored state, unless an earlier trigger or door event updates them.
        /// </summary>
        private IEnumerator Start()
        {
            yield return new WaitForSeconds(1);
            UpdateRenderers();
        }

        private void OnOuterTriggerEnter(Collider other)
        {
            // Only colliders tagged RenderController count; anything else entering the zone is
            // ignored.
            if (!other.CompareTag("RenderController"))
            {
                return;
            }
                outerCollisionCount++;
                
                // Only the step from 0 to 1 updates: two tagged colliders entering give counts 1
                // then 2 and a single update.
                if (outerCollisionCount == 1)
                {
                    logger.Trace("OnOuterTriggerEnter", name);
                    UpdateRenderers();
                }
            
        }

        private void OnOuterTriggerExit(Collider other)
        {
            if (!other.CompareTag("RenderController"))
            {
                return;
            }
                outerCollisionCount--;
                
                // Example: from a count of 2, one exit gives 1 and nothing changes; the second
                // gives 0 and visibility is recomputed.
                if (outerCollisionCount == 0)
                {
                    logger.Trace("OnOuterTriggerExit", name);
                    UpdateRenderers();
                }
        }
                
        private void OnInnerTriggerEnter(Collider other)
        {
            if (!other.CompareTag("RenderController"))
            {
                return;
            }

            innerCollisionCount++;

            if (innerCollisionCount == 1)
            {
                logger.Trace("OnInnerTriggerEnter", name);
                UpdateRenderers();
            }
        }

        private void OnInnerTriggerExit(Collider other)
        {
            if (!other.CompareTag("RenderController"))
            {
                return;
            }

            innerCollisionCount--;

            if (innerCollisionCount == 0)
            {
                logger.Trace("OnInnerTriggerExit", name);
                UpdateRenderers();
            }
        }

        /// <summary>
        /// The targets are re-evaluated only when the first door starts opening and when the last
        /// one reports CLOSED.
        /// </summary>
        private void OnDoorStateChange(SwitchState state)
        {
            if (state == SwitchState.OPENING)
            {
                openedDoorCount++;
                
                if (openedDoorCount == 1)
                {
                    logger.Trace("OnDoorStateChange", name, SwitchState.OPENING);
                    UpdateRenderers();
                }
            }
            else if (state == SwitchState.CLOSED)
            {
                openedDoorCount--;
                
                if (openedDoorCount == 0)
                {
                    logger.Trace("OnDoorStateChange", name, SwitchState.CLOSED);
                    UpdateRenderers();
                }            }
        }
        
        private void UpdateRenderers()
        {
            // Two-zone cases: outer 1, doors 0, inner 0 gives false; a door opening makes doors 1
            // and the result true; any inner count above zero gives true whatever the doors. In
            // outer-only mode only the outer count matters.
            var value = innerTrigger
                ? (outerCollisionCount > 0 && openedDoorCount > 0) || innerCollisionCount > 0
                : outerCollisionCount > 0;
            
            ToggleRenderers(value);
            ToggleObjects(value);
            ToggleAudioSources(value);
        }
        
        private void ToggleRenderers(bool value)
        {
            logger.Trace("ToggleRenderers", name, value);
            
            for (int i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer != null)
                {
                    renderer.enabled = value;
                }
                else
                {
                    logger.Warn("Renderer with index", i, "is null for", name);
                }
            }
        }

        private void ToggleObjects(bool value)
        {
            for (int i = 0; i < objectsToDisable.Length; i++)
            {
                var gameObject = objectsToDisable[i];
                if (gameObject != null)
                {
                    gameObject.SetActive(value);
                }
                else
                {
                    logger.Warn("GameObject with index", i, "is null for", name);
                }
            }
        }

        private void ToggleAudioSources(bool value)
        {
            for (int i = 0; i < audioSources.Length; i++)
            {
                var source = audioSources[i];
                if (source != null)
                {
                    source.volume = value ? MaxVolume : MinVolume;
                }
                else
                {
                    logger.Warn("AudioSource with index", i, "is null for", name);
                }
            }
        }
    }
}
