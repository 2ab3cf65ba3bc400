/*
 * Holds the scene's AI destination points: fixed gate points set in the inspector, plus patrol and
 * flee points gathered in Awake from the children of two container objects. AI code reads them
 * through the properties. GetFreePoints filters the patrol points by the IsBusy flag that callers
 * set on each point. PatrolPoints and FleePoints stay null until Awake has run, and GatePanelPoint
 * makes a new pick through the Random extension on each read.
 */
using System.Linq;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.AI
{
    public class AIMovePointManager : SceneSingleton<AIMovePointManager>
    {
        [SerializeField]
        protected PatrolPoint[] gatePanelPoints;

        [SerializeField]
        protected PatrolPoint beforeGatePoint;

        [SerializeField]
        protected PatrolPoint gatePoint;

        [SerializeField]
        protected GameObject patrolPoints;

        [SerializeField]
        protected GameObject fleePoints;

        private PatrolPoint[] _patrolPoints;
        private PatrolPoint[] _fleePoints;

        public PatrolPoint GatePanelPoint => gatePanelPoints.Random();

        public PatrolPoint BeforeGatePoint => beforeGatePoint;

        public PatrolPoint GatePoint => gatePoint;

        public PatrolPoint[] PatrolPoints => _patrolPoints;

        public PatrolPoint[] FleePoints => _fleePoints;

        private void Awake()
        {
            // GetComponentsInChildren also returns a PatrolPoint on the container object itself,
            // and by default it skips inactive children.
            _patrolPoints = patrolPoints.GetComponentsInChildren<PatrolPoint>();
            _fleePoints = fleePoints.GetComponentsInChildren<PatrolPoint>();
        }

        public PatrolPoint[] GetFreePoints()
        {
            // Builds a new array on every call. If every patrol point is busy, the result is an
            // empty array, not null.
            return _patrolPoints.Where(x => !x.IsBusy).ToArray();
        }
    }
}
