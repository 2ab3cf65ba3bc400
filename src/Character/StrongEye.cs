/*
 * Makes an object's local rotation drift between random offsets from its starting pose while the
 * component is enabled. Each cycle picks a target tilt around the local X and forward axes within
 * the configured ranges. It interpolates there over a random duration, snaps to the exact target,
 * then waits a random timeout before the next cycle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace ElteVan.Mimicry.Character
{
	public class StrongEye : MonoBehaviour
	{
		[SerializeField] private float minX;
		[SerializeField] private float maxX;
		[SerializeField] private float minY;
		[SerializeField] private float maxY;
		[SerializeField] private float durationMin;
		[SerializeField] private float durationMax;
		[SerializeField] private float timeoutMin;
		[SerializeField] private float timeoutMax;

		private Quaternion originalRotation;
		private Quaternion startRotation;
		private Quaternion endRotation;

		private void Awake()
		{
			originalRotation = transform.localRotation;
		}

		private void OnEnable()
		{
			StartCoroutine(RotateEye());
		}

		private IEnumerator RotateEye()
		{
			while (true)
			{
				float counter = 0;
				float duration = Random.Range(durationMin, durationMax);
				
				Quaternion rotX = Quaternion.AngleAxis(Random.Range(minX, maxX), Vector3.right);
				Quaternion rotZ = Quaternion.AngleAxis(-Random.Range(minY, maxY), Vector3.forward);
			
				// Starting from the current rotation keeps the motion continuous across cycles,
				// while targets stay relative to originalRotation so offsets never accumulate.
				startRotation = transform.localRotation;
				endRotation = originalRotation * rotX * rotZ;
			
				while (counter < duration)
				{
					counter += Time.deltaTime;
					transform.localRotation = Quaternion.Lerp(startRotation, endRotation, counter/duration);
					yield return null;
				}

				transform.localRotation = endRotation;
				yield return new WaitForSeconds(Random.Range(timeoutMin, timeoutMax));
			}
		}
	}
}
