/*
 * Stops a non-null coroutine and nulls the caller's reference so it isn't stopped twice.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Utility
{
	public static class CoroutineUtils
	{
		public static void StopCoroutine(ref Coroutine routine, MonoBehaviour coroutineParent)
		{
			if (routine != null)
			{
				coroutineParent.StopCoroutine(routine);
				routine = null;
			}
		} 
	}
}
