/*
 * Serializable snapshot of one element's layout, mirroring IMapElement's members, plus an
 * AlphaOverrided flag stored alongside Alpha.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
	[Serializable]
	public struct MapElementData
	{
		public string Id;

		public Vector3 Position;

		public Vector3 AnchorMin;

		public Vector3 AnchorMax;

		public Vector3 OffsetMin;

		public Vector3 OffsetMax;

		public Vector2 Size;

		public Vector2 Scale;

		public float Alpha;

		public bool AlphaOverrided;
	}
}
