/*
 * Writes a debug log message whenever a collider tagged Bullet enters this object's trigger.
 */
using UnityEngine;

namespace ElteVan.Mimicry
{
    public class RadarBreakable : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Bullet"))
            {
                Debug.Log("Попала пуля");
            }
        }
    }
}
