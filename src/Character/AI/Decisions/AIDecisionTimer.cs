/*
 * Turns true a random time after the state is entered.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionTimer : AIDecision
    {
        [SerializeField]
        private float minTime;
        [SerializeField]
        private float maxTime;

        private float _startTime;
        private float _time;

        public override bool Decide()
        {
            // With minTime 2 and maxTime 5, a draw of 3.2 at entry time 10 s makes this true after
            // 13.2 s.
            return _startTime + _time < Time.time;
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            _startTime = Time.time;
            _time = Random.Range(minTime, maxTime);
        }
    }
}
