using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(ActionSubtaskLocation))]
    public class FanController : BaseActionSubtask
    {
        [SerializeField]
        Rotation fanBlade;

        /// <summary>
        /// Becomes the Y component of the speed given to the blade's Rotation, once in Awake, so
        /// changing it at runtime has no effect.
        /// </summary>
        [SerializeField]
        float fanSpeed = 1000f;

        [SerializeField]
        AudioSource fanAudioSource;

        [SerializeField]
        MaterialSetter lampSetter;

        /// <summary>
        /// Awake runs before OnEnable, so the speed is set before the first SetState call.
        /// </summary>
        void Awake()
        {
            fanBlade.SetSpeed(new Vector3(0, fanSpeed, 0));
        }

        protected override void SetState(ActionSubtaskState state)
        {
            switch (state)
            {
                case ActionSubtaskState.Disabled:
                {
                    lampSetter.SetMaterial(MaterialManager.offLight);
                    fanBlade.enabled = true;
                    fanAudioSource.enabled = true;
                    break;
                }
                case ActionSubtaskState.ToDo:
                {
                    lampSetter.SetMaterial(MaterialManager.redLight);
                    fanBlade.enabled = false;
                    fanAudioSource.enabled = false;
                    break;
                }
                case ActionSubtaskState.Done:
                {
                    lampSetter.SetMaterial(MaterialManager.greenLight);
                    fanBlade.enabled = true;
                    fanAudioSource.enabled = true;
                    break;
                }
                case ActionSubtaskState.InProgress:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
