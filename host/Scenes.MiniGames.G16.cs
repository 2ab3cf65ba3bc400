/*
 * Builds the scene data of the drag, scan, spin and swipe mini games at run time. Each ...Data
 * method takes the game's view object and the game component, creates child objects with Item,
 * Child, Own and Box, and hands them by field name to the game and its spawners with Set.
 * Draggable pieces get a target, a Rigidbody2D and a trigger box through Draggable, and prefabs
 * are kept under an inactive holder made by Prefab. Every data method here ends with Mine, which
 * must come after all fields are filled: it only inspects the values those fields hold when it
 * runs.
 */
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
        /// <summary>
        /// Two upper and two lower wires sit at x = -100 and 100 (y = 100 and -100), so each upper
        /// wire is straight above a lower one; two colours are given, one per pair.
        /// </summary>
        private static void PlaceEmbryosData(GameObject view, Component game)
        {
            // The Canvas goes on the view itself, so the wire objects created under it below are
            // children of a canvas.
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
            // Three slots named Slot-200, Slot0 and Slot200 are placed at x = -200, 0 and 200 on
            // the row y = -200, below the lock at y = 200.
            Set(spawner, "positions", new[] { -200, 0, 200 }.Select(x => Item<RectTransform>(view, "Slot" + x, x, -200)).ToArray());
            // Three key and lock sprite pairs, named "key A" / "lock A" through "key C" / "lock
            // C", one for each of the three key slots.
            Set(spawner, "sprites", "ABC".Select(c => new KeysSpawner.KeyLockPair { KeySprite = new Sprite { name = "key " + c }, LockSprite = new Sprite { name = "lock " + c } }).ToArray());
            var lockImage = Item<Image>(view, "Lock", 0, 200);
            Set(game, "lockImage", lockImage);
            // The lock's trigger box is built on the lock image's own object, so it shares the
            // image's position at (0, 200).
            Set(game, "lockCollider", Box(lockImage.gameObject));
            Mine(game);
        }

        private static void DisinfectVentilationData(GameObject view, Component game)
        {
            var spawner = Get<DisinfectVentilationSpawner>(game, "spawner");
            // Draggable returns the wrench prefab, so its move duration can be set in the same
            // statement.
            Set(Draggable(Prefab<Wrench>(spawner, "wrenchPrefab"), "boxCollider"), "defaultMoveDuration", 0.2f);
            Set(spawner, "wrenchesParent", view.transform);
            // Four slots at x = 0, 150, 300 and 450 on y = -200; the screws below use the same x
            // values on y = 200, so each screw is straight above one slot.
            Set(spawner, "wrenchPositions", Enumerable.Range(0, 4).Select(i => Item<RectTransform>(view, "Slot" + i, i * 150, -200)).ToArray());
            Set(spawner, "screws", Enumerable.Range(0, 4).Select(i =>
            {
                var screw = Item<Screw>(view, "Screw" + i, i * 150, 200);
                // Each screw gets its own 100-unit trigger box in its boxCollider field.
                Set(screw, "boxCollider", Box(screw.gameObject));
                return screw;
            }).ToArray());
            // Four sprite pairs, wrench A / screw A through wrench D / screw D, one for each of
            // the four screws and slots.
            Set(spawner, "spritesPairs", "ABCD".Select(c => new DisinfectVentilationSpawner.WrenchSrewPair { WrenchSprite = new Sprite { name = "wrench " + c }, ScrewSprite = new Sprite { name = "screw " + c } }).ToArray());
            Mine(game);
        }

        private static void DynamiteData(GameObject view, Component game)
        {
            var spawner = Get<DynamiteSpawner>(game, "spawner");
            // The game and the spawner share this same Places transform; both places below are
            // created under it.
            var places = Child(view, "Places").transform;
            Set(game, "places", places);
            Set(spawner, "placesParent", places);
            Set(spawner, "parent", view.transform);
            Set(spawner, "spawnAreas", new[] { Item<RectTransform>(view, "Table", 0, -200) });
            Set(spawner, "wrongAngleOffset", 20f);
            var sticks = Item<SticksPlace>(places.gameObject, "Sticks", -150, 200);
            // The sticks place gets two stick points, and the stick data below asks for two valid
            // sticks.
            Set(sticks, "sticksPoints", new[] { Child(sticks.gameObject, "Point1").transform, Child(sticks.gameObject, "Point2").transform });
            var scotch = Item<ScotchPlace>(places.gameObject, "Scotch", 150, 200);
            // Both places get a 100-unit trigger in Collider and the same grab duration of 0.2 s.
            foreach (var place in new DynamitePlace[] { sticks, scotch })
            {
                Set(place, "Collider", Box(place.gameObject));
                Set(place, "grabDuration", 0.2f);
            }
            Set(game, "sticksPlace", sticks);
            Set(game, "scotchPlace", scotch);
            // Two valid sticks plus one or two wrong ones; the scotch below has one valid element
            // and leaves the wrong counts at zero.
            Set(spawner, "stick", new DynamiteSpawner.ElementData { Prefab = Draggable(Prefab<DynamiteElement>(spawner, "Stick")), ValidElements = 2, MinVrongElements = 1, MaxVrongElements = 2 });
            Set(spawner, "scotch", new DynamiteSpawner.ElementData { Prefab = Draggable(Prefab<DynamiteElement>(spawner, "Scotch")), ValidElements = 1 });
            Mine(game);
        }

        private static void CopyDataData(GameObject view, Component game)
        {
            var spawner = Get<FilesSpawner>(game, "spawner");
            Set(game, "startStorage", Item<DataStorage>(view, "Start", -200, 0));
            Set(game, "targetStorage", Item<DataStorage>(view, "Target", 200, 0));
            // The search includes inactive objects, so both storages get their 200 × 400 box even
            // if one is inactive.
            foreach (var storage in view.GetComponentsInChildren<DataStorage>(true))
            {
                Box(storage.gameObject).size = new Vector2(200, 400);
            }
            Draggable(Prefab<FileBehaviour>(spawner, "prefab"));
            // Reads the start storage back from the game, so files are spawned inside the start
            // storage that was just set.
            Set(spawner, "parent", Get<DataStorage>(game, "startStorage").transform);
            // A single filling data set, created empty at run time.
            Set(spawner, "dataSets", new[] { ScriptableObject.CreateInstance<FillingGameData>() });
            // The counter is the text object of the game's view; it gets a localization term and a
            // parameters manager, which the view keeps in its localize field.
            var counter = Get<TMPro.TextMeshProUGUI>(Get<CopyDataGameView>(game, "view"), "text").gameObject;
            counter.AddComponent<I2.Loc.Localize>().mTerm = "MiniGames/CopyData/Counter";
            Set(Get<CopyDataGameView>(game, "view"), "localize", counter.AddComponent<I2.Loc.LocalizationParamsManager>());
            Mine(game);
        }

        /// <summary>
        /// A one-obstacle track of Length 6 s; the character leaves its lane when swiped up.
        /// </summary>
        private static void ContactEarthData(GameObject view, Component game)
        {
            var input = Item<SwipeInput>(view, "Swipe", 0, 0);
            Set(input, "sensetivity", 1f);
            Set(input, "smooth", 10f);
            Set(game, "input", input);
            var character = Item<RunnerCharacter>(view, "Character", 0, 0);
            Set(character, "body", character.gameObject.AddComponent<Rigidbody2D>());
            Box(character.gameObject).size = new Vector2(50, 50);
            // The mask holds only layer 8 (1 << 8 = 256), the same layer given to the obstacle
            // slot below.
            Set(character, "mask", (LayerMask)(1 << 8));
            Set(character, "speed", 3000f);
            Set(game, "character", character);
            Set(game, "startPoint", Child(view, "StartPoint").transform);
            // The game object is switched off right after it is listed here together with the
            // view.
            Set(game, "activate", new[] { view, game.gameObject });
            game.gameObject.SetActive(false);
            var field = Get<RunnerField>(game, "field");
            // Length is written through the property's backing field; 6 matches the 6 s track of
            // the summary.
            Set(field, "<Length>k__BackingField", 6f);
            Set(field, "startTrackkPoint", Item<RectTransform>(view, "TrackStart", 300, 0));
            Set(field, "level", Item<RectTransform>(view, "Level", 300, 0));
            // Equal minimum and maximum keep the space before the single obstacle at exactly 200.
            Set(field, "obstaclesSpaceMin", 200f);
            Set(field, "obstaclesSpaceMax", 200f);
            Set(field, "obstaclesCount", 1);
            var spawner = Get<RunnerObstacleSpawner>(field, "spawner");
            Set(spawner, "parent", Get<RectTransform>(field, "level"));
            var slot = Prefab<RectTransform>(spawner, "Slot");
            // Layer 8 puts the slot inside the character's mask set above.
            slot.gameObject.layer = 8;
            Box(slot.gameObject);
            Set(spawner, "obstacles", new[] { slot });
            var obstacle = Prefab<ObstacleView>(spawner, "Obstacle");
            var sprite = new Sprite { name = "rock" };
            // The sprite is made from nothing, so its rect is written directly to give the
            // obstacle a 100 × 100 size.
            Set(sprite, "<rect>k__BackingField", new Rect(0, 0, 100, 100));
            Get<Image>(obstacle, "image").sprite = sprite;
            Set(obstacle, "rectTransform", obstacle.gameObject.AddComponent<RectTransform>());
            Set(spawner, "obstacleViews", new[] { obstacle });
            Mine(game);
        }

        /// <summary>
        /// Two still infected cells to scan for a second each (CollectTissueSamples, SearchingGame).
        /// </summary>
        private static void ScanData(GameObject view, Component game)
        {
            var glass = Draggable(Item<SearchingGlass>(view, "Glass", 0, -200));
            Box(glass.gameObject).size = new Vector2(50, 50);
            Set(game, "glass", glass);
            Set(game, "startGlassPosition", Child(view, "GlassStart").transform);
            // The start point is moved onto the glass, so the glass's start position is its own
            // spot at (0, -200).
            Get<Transform>(game, "startGlassPosition").position = glass.transform.position;
            var area = Item<RectTransform>(view, "Tissue", 0, 100);
            Set(game, "spawnArea", area);
            // Two cells, Cell1 and Cell2, both at (0, 100) in the middle of the tissue area; speed
            // 0 keeps them still.
            var cells = Enumerable.Range(1, 2).Select(i =>
            {
                var cell = Item<InfectedCell>(view, "Cell" + i, 0, 100);
                Set(cell, "body", cell.gameObject.AddComponent<Rigidbody2D>());
                Set(cell, "speed", 0f);
                Box(cell.gameObject).size = new Vector2(30, 30);
                return cell;
            }).ToArray();
            Set(game, "infectedCells", cells);
            // The same cells are given again as OrganicCell; Cast throws if InfectedCell cannot be
            // cast to OrganicCell.
            Set(game, "cells", cells.Cast<OrganicCell>().ToArray());
            Set(game, "timeToDetect", 1f);
            // Only the game's runtime type chooses the branch: CollectTissueSamples gets a
            // position area and counter images on each cell, any other game gets the searching
            // view's slots, its animations and sound.
            if (game is CollectTissueSamples)
            {
                Set(game, "positionsAreas", new[] { area });
                Set(Get<CollectTissueSamplesView>(game, "view"), "counterImages", cells.Select(x => Child(x.gameObject, "Counter").AddComponent<Image>()).ToArray());
            }
            else
            {
                Set(Get<SearchingGameView>(game, "view"), "collectedImages", cells.Select(x => Own<DetectedCellView>(view, "Slot" + x.name)).ToArray());
                Set(Get<Component>(game, "animations"), "view", Get<SearchingGameView>(game, "view"));
                Set(game, "sound", Own<CollectTissuesSound>(view, "Sound"));
            }
            Mine(game);
        }

        /// <summary>
        /// Each handle turns with its own spin joystick; the input follows the stick at once.
        /// </summary>
        private static void CollectWaterSamplesData(GameObject view, Component game)
        {
            // Left sits at x = -150 and Right at x = 150; each side's input is stored in the
            // game's inputLeft or inputRight field.
            foreach (var side in new[] { "Left", "Right" })
            {
                var input = Item<SpinInput>(view, side, side == "Left" ? -150 : 150, 0);
                var joystick = input.gameObject.AddComponent<SpinJoystick>();
                // A zero-sized handle and a stick distance of 1 make the input follow the stick at
                // once, as the summary says.
                Get<RectTransform>(joystick, "handle").sizeDelta = Vector2.zero;
                Set(joystick, "stickDistance", 1f);
                Set(input, "joystick", joystick);
                Set(input, "smoothInput", 0.01f);
                Set(input, "direction", SpinDirection.Both);
                Set(game, "input" + side, input);
            }
            Set(game, "infelicityAngle", 10);
            Mine(game);
        }

        /// <summary>
        /// The game's component T on a new object at (x, y).
        /// </summary>
        private static T Item<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            // Types from the mini-games assembly come from Own; any other type, such as
            // RectTransform or Image, is added to a new child object.
            var item = typeof(T).Assembly == typeof(BaseMiniGame).Assembly ? Own<T>(parent, name) : Child(parent, name).AddComponent<T>();
            // The world position is set, so for example Item<RectTransform>(view, "Slot0", 0,
            // -200) lands at (0, -200, 0) whatever the parent's position.
            item.transform.position = new Vector3(x, y);
            return item;
        }

        /// <summary>
        /// A draggable that moves itself, with its body and a 100-unit trigger box (also set as
        /// its boxField, if given).
        /// </summary>
        private static T Draggable<T>(T item, string boxField = null) where T : BaseDragging
        {
            // The draggable's target is its own transform, so it moves itself.
            Set(item, "Target", item.transform);
            Set(item, "Body", item.gameObject.AddComponent<Rigidbody2D>());
            var box = Box(item.gameObject);
            // Without a boxField the box is still added; it is just not stored in a field.
            if (boxField != null)
            {
                Set(item, boxField, box);
            }
            return item;
        }

        /// <summary>
        /// Adds a 100 × 100 trigger box to the owner and returns it, so callers can resize it or
        /// store it.
        /// </summary>
        private static BoxCollider2D Box(GameObject owner)
        {
            var box = owner.AddComponent<BoxCollider2D>();
            box.size = new Vector2(100, 100);
            box.isTrigger = true;
            return box;
        }

        /// <summary>
        /// A prefab under the owner's inactive holder: the owner's placeholder in the field of
        /// that name, else a new one.
        /// </summary>
        private static T Prefab<T>(Component owner, string name) where T : Component
        {
            var holder = Child(owner.gameObject, "Prefabs");
            // The holder is kept inactive, so prefabs placed in it stay disabled.
            holder.SetActive(false);
            System.Reflection.FieldInfo field = null;
            // Walks up the base types, as GetField with these flags does not return private fields
            // declared on base classes; the loop stops at the first type that declares the name.
            for (var type = owner.GetType(); type != null && field == null; type = type.BaseType)
            {
                field = type.GetField(name, Any);
            }
            var prefab = field != null ? (T)field.GetValue(owner) : Item<T>(holder, name, 0, 0);
            // Passing false keeps the prefab's local values when it moves under the holder.
            prefab.transform.SetParent(holder.transform, false);
            return prefab;
        }

        /// <summary>
        /// The game's inner components that the placeholder rule pointed at another game's parts
        /// get their own.
        /// </summary>
        private static void Mine(Component game)
        {
            // The true argument takes in inactive children too, such as prefabs under an inactive
            // holder.
            foreach (var component in game.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Stops before MonoBehaviour, so Unity's own base fields are never touched;
                // DeclaredOnly makes each level report only its own fields, so none is visited
                // twice.
                for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        // Only a single Component from the mini-games assembly that lies outside
                        // the game is replaced; arrays, null fields, Unity types and the game's
                        // own parts are left as set.
                        if (field.GetValue(component) is Component value && value.GetType().Assembly == typeof(BaseMiniGame).Assembly && !value.transform.IsChildOf(game.transform))
                        {
                            // The replacement is a child named after the field, for example a
                            // field spawner gets a child object named spawner holding a component
                            // of the field's type.
                            field.SetValue(component, Own(Child(component.gameObject, field.Name), field.FieldType));
                        }
                    }
                }
            }
        }
    }
}
