/*
 * Thin wrapper over a LineRenderer that appends corners and moves the last one, storing each point
 * as its X/Y offset from this object's world position.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class Line : MonoBehaviour
    {
        [SerializeField] private LineRenderer line;

        public void UpdateLast(Vector2 point) //в мировых координатах
        {
            // An empty line has no last point, so the call then does nothing.
            if (line.positionCount > 0)
            {
                line.SetPosition(line.positionCount - 1, point - (Vector2)(transform.position));
            }
        }

        public void AddCorner(Vector2 point)
        {
            line.positionCount += 1;
            line.SetPosition(line.positionCount - 1, point - (Vector2)(transform.position));
        }

        public void Clear()
        {
            line.positionCount = 0;
        }
    }
}
