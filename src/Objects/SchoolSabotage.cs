/*
 * Ties a gas effect to sabotage events. SabotageActivated turns on particle emission, plays the
 * gas sound and activates the damage zone, and SabotageDeactivated reverses all three. The effect
 * starts off in Awake and is switched off again by Reset. Subscriptions are released in OnDestroy.
 */
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;


namespace ElteVan.Mimicry.Objects
{
    public class SchoolSabotage : MonoBehaviour, IResettable
    {
        [SerializeField] private ParticleSystem gas;

        [SerializeField] private AudioSource gasSource;

        [SerializeField] private GameObject damageZone;

        private readonly Subscriptions subscriptions = new();
        
        private void Awake()
        {
            subscriptions
                .Add(EventBus.Subscribe((SabotageActivated args) =>
                {
                    SetActiveGas(true);
                }))
                .Add(EventBus.Subscribe((SabotageDeactivated args) =>
                {
                    SetActiveGas(false);
                }));
            
            // Starts switched off, whatever state the scene was saved in.
            SetActiveGas(false);
        }
        
        private void SetActiveGas(bool active)
        {
            // The emission module is a struct, yet setting enabled on the copy changes the
            // particle system itself.
            var emission = gas.emission;
            emission.enabled = active;

            if (active)
            {
                gasSource.Play();
            }
            else
            {
                gasSource.Stop();
            }
            
            damageZone.SetActive(active);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            SetActiveGas(false);
        }
    }
}
