/*
 * Moves the runner body vertically by setting its velocity from an input value each frame, and
 * raises OnTouchedObstacle when it enters a trigger on any layer in mask.
 */
using System;

using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class RunnerCharacter : MonoBehaviour
    {
        public event Action OnTouchedObstacle;

        [SerializeField]
        private Rigidbody2D body;

        [SerializeField]
        private LayerMask mask;

        [SerializeField]
        private float speed;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // OR-ing the layer's bit into mask leaves the mask unchanged only if that bit was
            // already set, which means the layer is in the mask.
            if((int)mask == ((int)mask | (1 << collision.gameObject.layer)))
            {
                OnTouchedObstacle?.Invoke();
            }
        }

        public void Move(float movement)
        {
            body.linearVelocity = movement * speed * Time.deltaTime * Vector3.up;
        }

        public void SetPosition(Vector3 position)
        {
            body.transform.position = position;
        }
    }
}
