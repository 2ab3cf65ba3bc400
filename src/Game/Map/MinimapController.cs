/*
 * Switches the map view as the map menu opens and closes. On open the menu camera renders, the
 * monitor camera stops and the background shows, and the reverse happens on close.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Map
{
	public class MinimapController : MonoBehaviour
	{
		[SerializeField]
		private Camera mapCamera;
		
		[SerializeField]
		private Camera mapCameraForMonitor;
		
		[SerializeField]
		private GameObject mapBackground;
		
		private readonly Subscriptions subscriptions = new Subscriptions();
		
		private void Awake()
		{
			subscriptions
				.Add(EventBus.Subscribe<MapMenuOpened>(_ => MapMenuChanged(true)))
				.Add(EventBus.Subscribe<MapMenuClosed>(_ => MapMenuChanged(false)));
			
			// The background stays hidden until the first MapMenuOpened event arrives.
			mapBackground.SetActive(false);
		}
		
		private void MapMenuChanged(bool opened)
		{
			mapCamera.enabled = opened;
			mapCameraForMonitor.enabled = !opened;
			mapBackground.SetActive(opened);
			// Marker listeners get the menu camera while the menu is open, and null once it
			// closes.
			EventBus.Dispatch(new MarkerCameraChanged(opened ? mapCamera : null));
		}
		
		private void OnDestroy() => subscriptions.UnsubscribeAll();
	}
}
