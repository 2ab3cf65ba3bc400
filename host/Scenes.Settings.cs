using System.Linq;
using ElteVan.Mimicry.UI.Mapping;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The settings' quality, fps and microphone dropdowns with the options the scene lists,
        /// in the order of the values the menu indexes them by.
        /// </summary>
        private static void SettingsOptions(GameObject canvas)
        {
            var qualities = QualityHelper.AllValues.Select(quality => quality.ToString()).ToList();
            foreach (var settings in canvas.GetComponentsInChildren<SettingsMenu>(true))
            {
                foreach (var (field, options) in new[]
                {
                    ("qualityDropdown", qualities), ("qualityDropdownSteam", qualities), ("fpsDropdown", QualityHelper.FpsValues.Select(fps => fps.ToString()).ToList()),
                    ("microphoneDropdown", System.Enum.GetNames<Photon.Voice.Unity.Recorder.MicType>().ToList())
                })
                {
                    Get<Dropdown>(settings, field).AddOptions(options);
                }
            }
        }

        private static readonly (string, Vector3)[] MapControls =
        {
            ("joystick", new Vector3(200, 200, 0)), ("useButton", new Vector3(1700, 200, 0)), ("crouchButton", new Vector3(1700, 400, 0))
        };

        /// <summary>
        /// A layout control of type T at its place, by its id.
        /// </summary>
        private static T MapControl<T>(GameObject parent, (string, Vector3) control) where T : MapElement
        {
            var rect = Child(parent, control.Item1).AddComponent<RectTransform>();
            rect.position = control.Item2;
            var element = rect.gameObject.AddComponent<T>();
            element.Id = control.Item1;
            Set(element, "rectTransform", rect);
            return element;
        }

        /// <summary>
        /// The match's controls that a saved layout moves: the match's GameMapLoader loads them from the
        /// mapper's default preset and the saved layouts, and the settings reload it.
        /// </summary>
        private static void GameControls(GameObject canvas)
        {
            var mapper = Get<UIMapper>(Get<UIMapperHandler>(canvas.GetComponentInChildren<UIMapperMenu>(true), "mapperHandler"), "mapper");
            var controls = Child(canvas, "Controls");
            var game = controls.AddComponent<GameMapLoader>();
            var loader = Get<MapLoader>(game, "loader");
            Set(loader, "defaultPreset", Get<MapPreset>(Get<MapLoader>(mapper, "loader"), "defaultPreset"));
            Set(loader, "elements", MapControls.Select(control => (MapElement)MapControl<MapGameElement>(controls, control)).ToArray());
            Set(game, "joystick", controls.transform.Find("joystick").GetComponent<RectTransform>());
            foreach (var settings in canvas.GetComponentsInChildren<SettingsMenu>(true))
            {
                Set(settings, "mapLoader", game);
            }
        }

        /// <summary>
        /// The layout mapper: its controls (each dragged by the pointer through its body's velocity) under the mapper's element
        /// parent, the loader's default preset, and one loader and handler that the settings menu
        /// shares; the discard confirmation stays hidden until asked.
        /// </summary>
        private static void Mapper(GameObject canvas)
        {
            var handler = Get<UIMapperHandler>(canvas.GetComponentInChildren<UIMapperMenu>(true), "mapperHandler");
            Get<Confirmation>(handler, "confirmation").gameObject.SetActive(false);
            var mapper = Get<UIMapper>(handler, "mapper");
            var loader = Get<MapLoader>(mapper, "loader");
            var parent = Get<RectTransform>(mapper, "elementsParent");
            Set(loader, "elements", MapControls.Select(control =>
            {
                var element = MapControl<MapEditorElement>(parent.gameObject, control);
                var dragging = element.gameObject.AddComponent<ElteVan.Mimicry.Assets.Scripts.UI.UIMapper.MapEditor.ElementDrag>();
                Set(dragging, "Target", element.GetComponent<RectTransform>());
                Set(dragging, "Body", element.GetComponent<Rigidbody2D>());
                Set(element, "dragging", dragging);
                return (MapElement)element;
            }).ToArray());
            Set(loader, "defaultPreset", Data.Asset<MapPreset>("MapPreset", preset => Set(preset, "data", MapControls.Select(control => new MapElementData
            {
                Id = control.Item1, Position = control.Item2, AnchorMin = Vector2.one * 0.5f, AnchorMax = Vector2.one * 0.5f, OffsetMin = control.Item2 - new Vector3(50, 50, 0),
                OffsetMax = control.Item2 + new Vector3(50, 50, 0), Size = Vector2.one * 100, Scale = Vector2.one, Alpha = 1
            }).ToArray())));
            foreach (var settings in canvas.GetComponentsInChildren<SettingsMenu>(true))
            {
                Set(settings, "mapperHandler", handler);
                Set(Get<GameMapLoader>(settings, "mapLoader"), "loader", loader);
            }
        }
    }
}
