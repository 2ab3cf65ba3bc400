/*
 * Moves a 2D rigidbody in a wandering pattern while Updating is set. Update eases the heading
 * toward a target that is re-picked roughly once per second, and FixedUpdate writes heading times
 * speed into the velocity.
 */
using UnityEngine;


namespace ElteVan.Mimicry.MiniGames
{
    public class OrganicCell : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D body;
        [SerializeField] private float changeDirectionSpeed = 2f;
        [SerializeField] private float speed = 200f;
        
        private Vector2 direction;
        private Vector2 targetDirection;
        private float timer;

        public bool Updating { get; private set; }

        private void Update()
        {
            if (Updating)
            {
                timer += Time.deltaTime;
                if (timer > 1f)
                {
                    RecalculateDirection();
                }

                // The easing rate is frame time times changeDirectionSpeed; at 60 fps with the
                // default of 2, the heading closes about 3% of the remaining gap per frame.
                direction = Vector2.Lerp(direction, targetDirection, Time.deltaTime * changeDirectionSpeed);
            }
        }

        private void FixedUpdate()
        {
            if (Updating)
            {
                body.linearVelocity = direction * speed;
            }
        }

        public void SetUpdating(bool updating)
        {
            Updating = updating;
        }

        protected void DropVelocity()
        {
            body.linearVelocity = Vector2.zero;
        }

        protected void RecalculateDirection()
        {
            // Integer Random.Range excludes its upper bound, so each axis is -1, 0 or 1. The
            // target can therefore be zero, and a diagonal has length about 1.41, which gives
            // about 283 units at the default speed.
            targetDirection.x = Random.Range(-1, 2);
            targetDirection.y = Random.Range(-1, 2);

            timer = 0f;
        }
    }
}
