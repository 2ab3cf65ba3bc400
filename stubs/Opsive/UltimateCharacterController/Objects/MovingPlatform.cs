// Opsive UCC MovingPlatform stand-in — plain stand-in: waits each waypoint's delay on the scheduler, then moves straight to the next waypoint.
using System;
using Opsive.Shared.Game;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Objects
{
    public class MovingPlatform : MonoBehaviour
    {
        [Serializable]
        public struct Waypoint
        {
            public Transform Transform;
            public float Delay;
        }

        [SerializeField] protected Waypoint[] m_Waypoints = new Waypoint[0];

        [NonSerialized] protected int m_NextWaypoint;
        [NonSerialized] protected ScheduledEventBase m_NextWaypointEvent;

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
            UpdatePath();
        }

        protected virtual void UpdatePath()
        {
            if (m_NextWaypointEvent != null || m_Waypoints.Length == 0)
            {
                return;
            }
            m_NextWaypointEvent = SchedulerBase.Schedule(m_Waypoints[m_NextWaypoint].Delay, MoveToNextWaypoint);
        }

        private void MoveToNextWaypoint()
        {
            m_NextWaypoint = (m_NextWaypoint + 1) % m_Waypoints.Length;
            var target = m_Waypoints[m_NextWaypoint].Transform;
            if (target != null)
            {
                // This stub puts the platform on the waypoint in one step, unlike Opsive's
                // MovingPlatform, which travels toward it over time.
                transform.position = target.position;
                transform.rotation = target.rotation;
            }
            m_NextWaypointEvent = null;
        }
    }
}
