/*
 * Map screen that dims the timers CanvasGroup to alphaTimers while open and raises MapMenuOpened
 * and MapMenuClosed events. The back button, Esc and, on standalone, releasing the "Map" input all
 * route back.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus 
{
	public class MapMenu : BaseMenu
	{
		[SerializeField] private Button backButton;
		[SerializeField] private CanvasGroup timers;
		/// <summary>
		/// Alpha is used only while the map is open. OnDisable resets it to fully opaque.
		/// </summary>
		[SerializeField] private float alphaTimers;
		
		private void OnEnable()
		{
			subscriptions.Add(backButton.onClick.Subscribe(router.Back))
				.Add(EscHandler.Instance.Subscribe(router.Back));
			timers.alpha = alphaTimers;
			EventBus.Dispatch(new MapMenuOpened());
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			timers.alpha = 1f;
			EventBus.Dispatch(new MapMenuClosed());
		}

		private void Update()
		{
			// The "Map" input is checked only on standalone. GetButtonUp fires on the frame the
			// button is released, so the same key that opened the map can close it.
			if (GameManager.Instance.Platform == Platform.Standalone &&
			    RewiredController.GetButtonUp("Map"))
			    router.Back();
		}
	}
}
