/*
 * Serializable pair that keeps a JSON string and its signature side by side.
 */
using System;

namespace ElteVan.Mimicry.Analytics
{
	[Serializable]
	public struct PayloadAndroid
	{
		public string Json;

		public string Signature;
	}
}
