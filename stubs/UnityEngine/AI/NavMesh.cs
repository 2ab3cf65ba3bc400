// Stand-in for UnityEngine.AI (plain stand-in: the whole world counts as open, walkable ground, so a
// sampled point is the point itself, a path is the straight line, and an agent walks straight to its
// destination at its speed, moved at the end of each frame).
using System;

namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Only "Walkable" maps to an area (0); every other name, including Unity's other built-in
        /// areas, gives -1.
        /// </summary>
        public static int GetAreaFromName(string areaName) => areaName == "Walkable" ? 0 : -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = Array.Empty<Vector3>();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshAgent : Behaviour
    {
        private static bool hooked;
        private Vector3 target;

        public NavMeshAgent()
        {
            if (!hooked)
            {
                hooked = true;
                FrameLoop.FrameEnded += () =>
                {
                    foreach (var agent in FindObjectsOfType<NavMeshAgent>())
                    {
                        agent.Move();
                    }
                };
            }
        }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity => hasPath && !isStopped && remainingDistance > stoppingDistance ? (target - transform.position).normalized * speed : Vector3.zero;
        public Vector3 nextPosition { get; set; }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;
        public NavMeshPathStatus pathStatus => hasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set => SetDestination(value);
        }

        /// <summary>
        /// Always succeeds and sets the target at once, even when the agent is disabled; Unity
        /// returns false when the agent is not on a NavMesh.
        /// </summary>
        public bool SetDestination(Vector3 value)
        {
            target = value;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);

        public void ResetPath() => hasPath = false;

        public bool Warp(Vector3 position)
        {
            transform.position = position;
            nextPosition = position;
            return true;
        }

        /// <summary>
        /// Walks straight onto the target, ignoring stoppingDistance, angularSpeed and
        /// updateRotation, unlike Unity, which halts within stoppingDistance and turns the agent.
        /// </summary>
        private void Move()
        {
            if (!isActiveAndEnabled || !hasPath || isStopped || !updatePosition)
            {
                velocity = Vector3.zero;
                return;
            }
            var position = transform.position;
            var next = Vector3.MoveTowards(position, target, speed * Time.deltaTime);
            velocity = Time.deltaTime > 0f ? (next - position) / Time.deltaTime : Vector3.zero;
            transform.position = next;
            nextPosition = next;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
