/*
 * Applies the saved UI map to the in-game controls. Awake initializes the MapLoader before the
 * first Load runs in OnEnable. Each Load detaches the joystick, loads the current map's data and
 * then reattaches the joystick. While the component is enabled, UIMapChanged reloads at once, but
 * UITransparencyChanged only sets the flag that Reload checks.
 */
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class GameMapLoader : MonoBehaviour
    {
        [SerializeField]
        private MapLoader loader;
        [SerializeField]
        private RectTransform joystick;
        [SerializeField]
        private RectTransform joystickStartPoint;
        [SerializeField]
        private RectTransform joystickParent;
        [SerializeField]
        private RectTransform joystickDefaultParent;

        private readonly Subscriptions subscriptions = new Subscriptions();
        private bool isDirty;
        private SettingsManager SettingsManager => SettingsManager.Instance;

        private void Awake() => loader.Initialize();

        private void OnEnable()
        {
            Load();

            subscriptions.Add(EventBus.Subscribe<UIMapChanged>(Load))
                .Add(EventBus.Subscribe<UITransparencyChanged>(UpdateUITransparency));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        [ContextMenu(nameof(Load))]
        public void Load()
        {
            // The joystick goes back to its default parent before the map loads, undoing the
            // reparenting done by the previous LoadJoystick.
            joystick.SetParent(joystickDefaultParent);

            var mapData = SettingsManager.GetMapData(SettingsManager.MapId);
            loader.LoadMap(mapData, out _);

            LoadJoystick();
        }

        public void Reload()
        {
            if (isDirty)
            {
                Load();
                isDirty = false;
            }
        }

        private void LoadJoystick()
        {
            var joystickDefaultAnchor = Vector2.one * 0.5f;
            var isDefaultJoystick = joystick.anchorMin == joystickDefaultAnchor &&
                                    joystick.anchorMax == joystickDefaultAnchor;
            // A joystick whose anchors are not both at the centre goes to sibling index 0, so it
            // is drawn before its siblings, and it stays where the map put it.
            if (isDefaultJoystick == false)
            {
                joystick.SetSiblingIndex(0);
                return;
            }

            // Offsets joystickParent by the joystick's offset from the start point. For example, a
            // joystick at (200, 100) and a start point at (50, 20) put the parent at (150, 80);
            // SetParent then keeps the joystick's world position.
            joystickParent.anchoredPosition = joystick.anchoredPosition - joystickStartPoint.anchoredPosition;
            joystick.SetParent(joystickParent);
        }

        private void UpdateUITransparency() => isDirty = true;
    }
}
