/*
 * Lazily finds and caches the one component of type T, inactive ones included, when Instance is
 * read. None found logs a warning and leaves it null, so later reads search again; several found
 * logs an error naming them and keeps the first.
 */
using System.Linq;
using UnityEngine;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;

namespace ElteVan.Mimicry.Utility
{
	public class SceneSingleton<T>: MonoBehaviourPunCallbacks where T : Component
	{
		protected static readonly Logger logger = Logger.Create<T>();

		private static T instance;

		public static T Instance
		{
			get
			{
				CreateInstance();

				return instance;
			}
		}

		public static bool HasInstance => instance != null;

		private static void CreateInstance()
		{
			if (instance != null)
			{
				return;
			}

			T[] instances = FindObjectsOfType<T>(true);

			switch (instances.Length)
			{
				case 0:
					logger.Warn("Can't find instance");
					break;
				case 1:
					instance = instances[0];
					break;
				default:
					logger.Error("Found", instances.Length, "instances:", instances.Select(x => x.name).ToString(", "));
					instance = instances[0];
					break;
			}
		}

		protected virtual void OnDestroy()
		{
			// Clears the cache only when the destroyed object is the cached one.
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
