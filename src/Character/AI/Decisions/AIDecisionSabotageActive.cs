/*
 * Decides to react to an active sabotage after a random delay, and only while the remote config's
 * botSabotage flag is set.
 */
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionSabotageActive : AIDecision
    {
        [SerializeField]
        private float minDelay;
        [SerializeField]
        private float maxDelay;

        /// <summary>
        /// When an active sabotage was first seen; 0 means none is active, and it resets whenever
        /// the sabotage ends.
        /// </summary>
        private float _timeStart;
        private float _delay;

        private RemoteConfigManager RemoteConfig => SceneSingleton<RemoteConfigManager>.Instance;

        public override bool Decide()
        {
            if (!RemoteConfig.CurrentConfig.botSabotage)
            {
                return false;
            }

            if (SceneSingleton<SabotageManager>.Instance.State == SabotageState.Active)
            {
                if (_timeStart == 0.0f)
                {
                    _timeStart = Time.time;
                }
            }
            else
            {
                _timeStart = 0.0f;
            }

            // With _timeStart 30 and _delay 4, Decide turns true once Time.time passes 34.
            return _timeStart != 0.0f && _timeStart + _delay < Time.time;
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // A fresh delay between minDelay and maxDelay is drawn on every state entry.
            _delay = Random.Range(minDelay, maxDelay);
        }
    }
}
