/*
 * Read-write layout contract for a UI element identified by Id: position, anchors, offsets, size,
 * scale and alpha.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
	public interface IMapElement
	{
		string Id { get; }

		Vector3 Position { get; set; }

		Vector3 AnchorMin { get; set; }

		Vector3 OffsetMin { get; set; }

		Vector3 OffsetMax { get; set; }

		Vector3 AnchorMax { get; set; }

		Vector2 Size { get; set; }

		Vector2 Scale { get; set; }

		float Alpha { get; set; }
	}
}
