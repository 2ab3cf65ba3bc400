/*
 * Records which floor each Marker is on. Each floor owns a FloorMarkers list, and AddFloorMarker
 * removes the marker from any list before adding it, which keeps it in at most one list. Markers
 * that are in no list are reported as being on floor 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Utility;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Floor
{
	public class FloorManager : SceneSingleton<FloorManager>
	{
		[SerializeField] private FloorMarkers[] floorMarkers;

		private int defaultFloor = 1;

		public int CurrentPlayerFloor { get; set; }

		public void AddFloorMarker(int floor, Marker marker)
		{
			RemoveMarker(marker);
			// Single throws if no entry, or more than one entry, exists for the requested floor.
			var floorMarker = floorMarkers.Single(x => x.floor == floor);
			floorMarker.markers.Add(marker);
		}

		public void RemoveMarker(Marker marker)
		{
			if (TryGetFloorMarker(marker, out var floorMarker)) {
				floorMarker.markers.Remove(marker);
			}
		}

		public int GetMarkerFloor(Marker marker)
		{
			// A marker that was never placed, or was removed, reads as defaultFloor, which is 1.
			return TryGetFloorMarker(marker, out var floorMarker) ? floorMarker.floor : defaultFloor;
		}

		private bool TryGetFloorMarker(Marker marker, out FloorMarkers floorMarker)
		{
			floorMarker = null;

			// Linear scan over the floors; the first list that contains the marker wins.
			foreach (var marker1 in floorMarkers) {
				if (marker1.markers.Contains(marker)) {
					floorMarker = marker1;
					break;
				}
			}

			return floorMarker != null;
		}
	}

	[Serializable]
	public class FloorMarkers
	{
		public int floor;
		public List<Marker> markers;

		public FloorMarkers(int floor)
		{
			this.floor = floor;
			this.markers = new List<Marker>();
		}
	}
}
