using System.Linq;
using ElteVan.Mimicry.MiniGames;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Data of the drag, scan, spin and swipe mini games (G16–G26).
    /// </summary>
    public static partial class Scenes
    {
        private static void PlaceEmbryosData(GameObject view, Component game)
        {
            view.AddComponent<Canvas>();
            Set(game, "wiresUp", new[] { Item<HibernatorWire>(view, "Up1", -100, 100), Item<HibernatorWire>(view, "Up2", 100, 100) });
            Set(game, "wiresDown", new[] { Item<HibernatorWire>(view, "Down1", -100, -100), Item<HibernatorWire>(view, "Down2", 100, -100) });
            Set(game, "colors", new[] { Color.red, Color.white });
            Mine(game);
        }

        private static void KeysData(GameObject view, Component game)
        {
            var spawner = Get<KeysSpawner>(game, "spawner");
            Draggable(Prefab<LockerKey>(spawner, "keyPrefab"), "boxCollider");
            Set(spawner, "keysParent", view.transform);
            Set(spawner, "positions", new[] { -200, 0, 200 }.Select(x => Item<RectTransform>(view, "Slot" + x, x, -200)).ToArray());
            Set(spawner, "sprites", "ABC".Select(c => new KeysSpawner.KeyLockPair { KeySprite = new Sprite { name = "key " + c }, LockSprite = new Sprite { name = "lock " + c } }).ToArray());
            var lockImage = Item<Image>(view, "Lock", 0, 200);
            Set(game, "lockImage", lockImage);
            Set(game, "lockCollider", Box(lockImage.gameObject));
            Mine(game);
        }

        private static void DisinfectVentilationData(GameObject view, Component game)
        {
            var spawner = Get<DisinfectVentilationSpawner>(game, "spawner");
            Set(Draggable(Prefab<Wrench>(spawner, "wrenchPrefab"), "boxCollider"), "defaultMoveDuration", 0.2f);
            Set(spawner, "wrenchesParent", view.transform);
            Set(spawner, "wrenchPositions", Enumerable.Range(0, 4).Select(i => Item<RectTransform>(view, "Slot" + i, i * 150, -200)).ToArray());
            Set(spawner, "screws", Enumerable.Range(0, 4).Select(i =>
            {
                var screw = Item<Screw>(view, "Screw" + i, i * 150, 200);
                Set(screw, "boxCollider", Box(screw.gameObject));
                return screw;
            }).ToArray());
            Set(spawner, "spritesPairs", "ABCD".Select(c => new DisinfectVentilationSpawner.WrenchSrewPair { WrenchSprite = new Sprite { name = "wrench " + c }, ScrewSprite = new Sprite { name = "screw " + c } }).ToArray());
            Mine(game);
        }

        /// <summary>
        /// The game's component T on a new object at (x, y).
        /// </summary>
        private static T Item<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            var item = typeof(T).Assembly == typeof(BaseMiniGame).Assembly ? Own<T>(parent, name) : Child(parent, name).AddComponent<T>();
            item.transform.position = new Vector3(x, y);
            return item;
        }

        /// <summary>
        /// A draggable that moves itself, with its body and a 100-unit trigger box (also set as
        /// its boxField, if given).
        /// </summary>
        private static T Draggable<T>(T item, string boxField = null) where T : BaseDragging
        {
            Set(item, "Target", item.transform);
            Set(item, "Body", item.gameObject.AddComponent<Rigidbody2D>());
            var box = Box(item.gameObject);
            if (boxField != null)
            {
                Set(item, boxField, box);
            }
            return item;
        }

        private static BoxCollider2D Box(GameObject owner)
        {
            var box = owner.AddComponent<BoxCollider2D>();
            box.size = new Vector2(100, 100);
            box.isTrigger = true;
            return box;
        }

        /// <summary>
        /// The owner's placeholder in the field, kept as a prefab under an inactive holder.
        /// </summary>
        private static T Prefab<T>(Component owner, string field) where T : Component
        {
            var holder = Child(owner.gameObject, "Prefabs");
            holder.SetActive(false);
            var prefab = Get<T>(owner, field);
            prefab.transform.SetParent(holder.transform, false);
            return prefab;
        }

        /// <summary>
        /// The game's inner components that the placeholder rule pointed at another game's parts
        /// get their own.
        /// </summary>
        private static void Mine(Component game)
        {
            foreach (var component in game.GetComponentsInChildren<MonoBehaviour>(true))
            {
                for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Component value && value.GetType().Assembly == typeof(BaseMiniGame).Assembly && !value.transform.IsChildOf(game.transform))
                        {
                            field.SetValue(component, Own(Child(component.gameObject, field.Name), field.FieldType));
                        }
                    }
                }
            }
        }
    }
}
