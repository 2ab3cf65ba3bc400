/*
 * Extends navmesh agent movement for networked bots: movement updates run only on the client that
 * owns the bot's PhotonView. Helpers query the navmesh for sample points, reachability and path
 * length. SetDestination clears the agent's isStopped flag, so a StopMovement holds only until the
 * next destination is set. One NavMeshPath instance is reused by every path query.
 */
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using UnityEngine;
using UnityEngine.AI;

namespace ElteVan.Mimicry.Character.AI
{
    public class PunNavMeshAgentMovement : NavMeshAgentMovement
    {
        private PunBot _punBot;
        private NavMeshPath _path;
        private int _areaMask;

        public override void Awake()
        {
            base.Awake();
            
            _punBot = m_GameObject.GetCachedComponent<PunBot>();
            _path = new NavMeshPath();
            // Shifts the area index into a bit mask so that queries are limited to the Walkable
            // area.
            _areaMask = 1 << NavMesh.GetAreaFromName("Walkable");
        }

        public override void Update()
        {
            if (_punBot.photonView.IsMine)
            {
                base.Update();   
            }
        }

        public override bool SetDestination(Vector3 target)
        {
            m_NavMeshAgent.isStopped = false;
            
            return base.SetDestination(target);
        }

        public void StopMovement()
        {
            m_NavMeshAgent.isStopped = true;
        }

        public Vector3 GetPointInsideCircle(Vector3 targetPoint, float radius)
        {
            // The offset lies in the XZ plane, and the target's height is kept unchanged.
            var randomPointInCircle = Random.insideUnitCircle * radius;

            return new Vector3(
                targetPoint.x + randomPointInCircle.x,
                targetPoint.y,
                targetPoint.z + randomPointInCircle.y);
        }

        public bool NearPoint(Vector3 point, float thresholdDistance)
        {
            return Vector3.Distance(m_Transform.position, point) <= thresholdDistance;
        }
        
        public bool HasPathConnecting(Vector3 targetPosition)
        {
            // Uses the agent's own settings, and only a complete path counts, so a partial path
            // returns false.
            m_NavMeshAgent.CalculatePath(targetPosition, _path);
            
            return _path.status == NavMeshPathStatus.PathComplete;
        }

        public bool TryGetNavMeshPoint(Vector3 targetPosition, out Vector3 point, float radius = 2.5f)
        {
            // Snaps the target to the nearest Walkable navmesh point within radius, which defaults
            // to 2.5 units.
            if (NavMesh.SamplePosition(targetPosition, out var hit, radius, _areaMask))
            {
                point = hit.position;
                
                return true;
            }

            point = Vector3.zero;
            
            return false;
        }

        public bool TryGetPathLength(Vector3 targetPosition, out float length)
        {
            // float.MaxValue stays as the length when the target is unreachable, so such targets
            // compare as farthest.
            length = float.MaxValue;
            bool canReach = false;

            if (TryGetNavMeshPoint(targetPosition, out var point))
            {
                if (NavMesh.CalculatePath(m_Transform.position, point, _areaMask, _path) &&
                    _path.status == NavMeshPathStatus.PathComplete)
                {
                    length = 0.0f;
                    canReach = true;
                    
                    // Sums corner-to-corner distances: corners (0,0,0), (3,0,4) and (3,0,10) give
                    // 5 + 6 = 11.
                    for (int i = 0; i < _path.corners.Length - 1; i++)
                    {
                        length += Vector3.Distance(_path.corners[i], _path.corners[i + 1]);
                    }
                }
            }
            
            return canReach;
        }
    }
}
