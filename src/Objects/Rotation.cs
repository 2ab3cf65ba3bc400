/*
 * Spins the object on every physics step by speed degrees per second around each local axis.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects
{
    public class Rotation : MonoBehaviour
    {
        [SerializeField] private Vector3 speed = new(0, -1000, 0);

        public void SetSpeed(Vector3 value)
        {
            speed = value;
        }

        private void FixedUpdate()
        {
            transform.Rotate(speed * Time.fixedDeltaTime);
        }
    }
}
