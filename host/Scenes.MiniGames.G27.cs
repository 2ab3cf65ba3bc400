/*
 * Builds the data of the clamp, wire, shelf, Morse, paper, film, trail and antenna mini games in
 * the same way as the drag and scan games: child objects are made with Own and Child and handed by
 * field name to the game, its levels, spawners and views. Shared prefabs are kept under an
 * inactive Prefabs object beside the view, made by Prefabs, and components whose animation events
 * must reach them get their own Animator through Animated. None of these data methods ends with
 * Mine.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.MiniGames;
using UnityEngine;
using UnityEngine.UI;
using static ElteVan.Mimicry.MiniGames.MorseTrack;

namespace Host
{
    /// <summary>
    /// Data of the clamp, wire, shelf, Morse, paper, film, trail and antenna mini games.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// A level with two parts, Left and Right, each offering two clamp spawn points, and a
        /// target count of 3.
        /// </summary>
        private static void PowerOffRoverData(GameObject view, Component game)
        {
            var prefabs = Prefabs(view);
            var level = Own<PowerOffRoverLevel>(view, "Level");
            Set(level, "targetCount", 3);
            Set(level, "levels", new[] { "Left", "Right" }.Select(name =>
            {
                var part = Own<PowerOffRoverLevelProvider>(prefabs, name);
                // Point1 and Point2 of the part hold the clamps, while the indicator of each spawn
                // point sits at the part's own transform.
                part.SpawnPoints = Enumerable.Range(1, 2).Select(i => new ClampButtonSpawn { ClampPoint = Child(part.gameObject, "Point" + i).transform, IndicatorPoint = part.transform }).ToArray();
                return part;
            }).ToArray());
            Set(game, "level", level);
            // Buttons is asked for one clamp, and that single clamp becomes the spawner's button
            // prefab.
            var clamp = Buttons<ClampButton>(prefabs, "Clamp", 1)[0];
            Set(clamp, "button", clamp.GetComponent<Button>());
            Set(clamp, "selectedColor", Color.red);
            Set(Get<PowerOffRoverSpawner>(game, "spawner"), "buttonPrefab", clamp);
        }

        private static void RepairElectricBoxData(GameObject view, Component game)
        {
            var level = Own<RepairElectricBoxLevel>(view, "Box");
            // Three wire breaks of which two are active at once, each repaired in 1 s.
            var wires = Buttons<WireBreak>(level.gameObject, "Wire", 3);
            Set(level, "wireBreaks", wires);
            Set(level, "activeWires", 2);
            Set(level, "repairTime", 1f);
            // The level and each wire get an animator on their own object, with a controller built
            // from their clip entries.
            Animated(level, Data.Clips(("PlaySuccessAnimation", null, null, 0.5f, "SetFinalAnimationComplited", null)));
            Array.ForEach(wires, wire => Animated(wire, Data.Clips(("PlayAnimation", null, null, 0.5f, "FailAnimationComplited", null))));
            Set(game, "repairElectricBoxLevels", new[] { level });
        }

        /// <summary>
        /// Two shelves of two boxes each; each of the two samples lies on its own shelf.
        /// </summary>
        private static void SamplesData(GameObject view, Component game)
        {
            var level = Own<TakeSamplesLevel>(view, "Shelves");
            // LevelShelf is looked up by name with the Any flags, and the array is built with that
            // element type so it matches the level's levelShelfs field.
            var shelfType = typeof(TakeSamplesLevel).GetNestedType("LevelShelf", Any);
            var shelves = Array.CreateInstance(shelfType, 2);
            for (var i = 0; i < 2; i++)
            {
                var shelf = Child(level.gameObject, "Shelf" + i);
                shelf.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 100);
                var data = Activator.CreateInstance(shelfType);
                // x is 0 or 200, so the boxes are Box1 and Box2 on shelf 0 and Box3 and Box4 on
                // shelf 1, anchored 200 apart on a 400-wide shelf.
                Set(data, "ShelfBoxex", new[] { 0, 200 }.Select(x =>
                {
                    var box = Own<LevelBox>(shelf, "Box" + (i * 2 + x / 200 + 1));
                    box.gameObject.AddComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
                    return box;
                }).ToArray());
                // One sample point per shelf, so each of the two samples has its own shelf.
                Set(data, "SamplesPoints", new[] { Child(shelf, "Point").transform });
                shelves.SetValue(data, i);
            }
            Set(level, "levelShelfs", shelves);
            Set(level, "levelSamples", new[] { 1, 2 }.Select(i => Own<LevelSample>(level.gameObject, "Sample" + i)).ToArray());
            Set(game, "levels", new[] { level });
            // Two collected slots, Slot1 and Slot2, one for each sample.
            Set(Get<TakeSamplesView>(game, "view"), "collectedImages", new[] { 1, 2 }.Select(i => Own<DetectedCellView>(view, "Slot" + i)).ToArray());
        }

        /// <summary>
        /// The track "A" (dot, dash) scrolls from 100 px right of the tracker past it in 5 s.
        /// </summary>
        private static void SendSOSData(GameObject view, Component game)
        {
            var prefabs = Prefabs(view);
            // A dot is 20 wide with release zone 0; a dash is 60 wide with release zone 60.
            var dot = Symbol(prefabs, MorseSymbols.Dot, 20, 0);
            var dash = Symbol(prefabs, MorseSymbols.Dash, 60, 60);
            var tracker = Own<MorseTracker>(view, "Tracker");
            Set(tracker, "trackerPoint", tracker.gameObject.AddComponent<RectTransform>());
            var track = Own<MorseTrack>(view, "Track");
            // The track starts 100 units right of its parent's origin, and the tracker point lies
            // on the tracker's own object.
            track.gameObject.AddComponent<RectTransform>().localPosition = new Vector3(100, 0, 0);
            Set(track, "morseTracker", tracker);
            Set(track, "dotObject", dot);
            Set(track, "dashObject", dash);
            Set(track, "maxFailCount", 2);
            // The only letter coded is A, as dot then dash, which covers the track text "A" set
            // below.
            Set(track, "morzeLetters", new[] { new MorzeCoding { Letter = 'A', MorseCode = new[] { MorseSymbols.Dot, MorseSymbols.Dash } } });
            Set(game, "morseTrack", track);
            var level = ScriptableObject.CreateInstance<SOSGameData>();
            // The level data is made at run time and its read-only properties are written through
            // their backing fields.
            Set(level, "<TrackText>k__BackingField", "A");
            Set(level, "<TrackDuration>k__BackingField", 5f);
            Set(level, "<SymbolSpaceLength>k__BackingField", 20f);
            Set(game, "levelDatas", new[] { level });
            // Two miss markers, matching the two failures allowed by maxFailCount.
            Set(Get<SendSOSView>(game, "view"), "failMarkers", new[] { 1, 2 }.Select(i => Child(view, "Miss" + i).AddComponent<Image>()).ToArray());
        }

        /// <summary>
        /// A track symbol under the prefab holder, named after its Morse type, 20 high; every
        /// symbol shares a minimum checked zone of 50.
        /// </summary>
        private static MorseTrackObject Symbol(GameObject prefabs, MorseSymbols type, float width, int releaseZone)
        {
            var symbol = Own<MorseTrackObject>(prefabs, type.ToString());
            symbol.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(width, 20);
            Set(symbol, "morseType", type);
            Set(symbol, "minCheckedZone", 50);
            Set(symbol, "maxCheckedZone", releaseZone);
            return symbol;
        }

        /// <summary>
        /// Two valid papers and one wrong one on the desk; the folder lies 400 px to the right.
        /// </summary>
        private static void TakeDocumentsData(GameObject view, Component game)
        {
            var document = Own<Document>(Prefabs(view), "Document");
            // The document is set up by hand as a draggable that moves itself, with its own body
            // and a default-sized box collider.
            Set(document, "Target", document.transform);
            Set(document, "Body", document.gameObject.AddComponent<Rigidbody2D>());
            Set(document, "collider", document.gameObject.AddComponent<BoxCollider2D>());
            Set(document, "Speed", 30f);
            var spawner = Get<DocumentsSpawner>(game, "spawner");
            Set(spawner, "parent", view.transform);
            Set(spawner, "spawnAreas", new[] { Child(view, "Desk").AddComponent<RectTransform>() });
            Set(spawner, "documentPrefabs", new[] { document });
            Set(spawner, "validElements", 2);
            // Equal minimum and maximum give exactly one wrong document beside the two valid ones.
            Set(spawner, "minWrongDocuments", 1);
            Set(spawner, "maxWrongDocuments", 1);
            var folder = Own<DocumentsPlace>(view, "Folder");
            folder.transform.position = new Vector3(400, 0, 0);
            var area = folder.gameObject.AddComponent<BoxCollider2D>();
            area.size = new Vector2(200, 200);
            Set(folder, "collider", area);
            Set(game, "documentsPlace", folder);
            // Two successes are needed, one for each valid document and each counter image.
            Set(game, "successCount", 2);
            Set(game, "counterImages", new[] { Child(view, "Count1").AddComponent<Image>(), Child(view, "Count2").AddComponent<Image>() });
            Set(game, "pushForce", 500f);
        }

        private static void TakeFilmsData(GameObject view, Component game)
        {
            var tape = Own<Tape>(view, "Tape");
            Set(tape, "swipeSpeed", 1f);
            Set(tape, "maxVelocity", 2f);
            Set(tape, "minSwipe", 1f);
            Set(tape, "decreaseVelocity", 1f);
            Set(game, "tape", tape);
        }

        /// <summary>
        /// A board seen by its own camera; the trail runs right from the start through two nodes to
        /// the finish.
        /// </summary>
        private static void TrailGameData(GameObject view, Component game)
        {
            view.AddComponent<Camera>();
            var board = Child(view, "Board");
            board.AddComponent<RectTransform>().sizeDelta = new Vector2(1000, 1000);
            board.AddComponent<Collider>();
            Set(game, "startPosition", Child(view, "Start").transform);
            var circle = Own<TrailGameView>(view, "Circle");
            Set(circle, "circle", circle.gameObject.AddComponent<SpriteRenderer>());
            circle.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10, 10);
            // Kinematic keeps the circle from being pushed by physics while its box can still meet
            // the node triggers.
            circle.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Set(game, "view", circle);
            Set(game, "nodes", new[] { 100, 200, 300 }.Select(x =>
            {
                // x = 100 and 200 give Node1 and Node2 of the default type; x = 300 gives the
                // finish node.
                var node = Own<TrailNode>(view, x < 300 ? "Node" + x / 100 : "Finish");
                node.transform.localPosition = new Vector3(x, 0, 0);
                var area = node.gameObject.AddComponent<BoxCollider2D>();
                (area.isTrigger, area.size) = (true, new Vector2(20, 20));
                Set(node, "<Type>k__BackingField", x < 300 ? TrailNodeType.Default : TrailNodeType.Finish);
                return node;
            }).ToArray());
        }

        /// <summary>
        /// The stick's centre lies 50 px below where a drag starts, so a sideways drag turns it.
        /// </summary>
        private static void TurnOnAntennasData(GameObject view, Component game)
        {
            var stick = Own<SpinJoystick>(view, "Stick");
            var container = Get<RectTransform>(stick, "container");
            container.sizeDelta = new Vector2(300, 300);
            // The container is moved 50 units down, which puts the stick's centre below the point
            // where a drag begins.
            container.localPosition = new Vector3(0, -50, 0);
            Set(stick, "stickDistance", 1f);
            var input = Own<SpinInput>(view, "Spin");
            Set(input, "joystick", stick);
            Set(input, "smoothInput", 0.01f);
            Set(game, "input", input);
            Set(game, "testButton", Child(view, "Test").AddComponent<Button>());
            // A tolerance of 20, and a signal value of at least 0.9 to count as success.
            Set(game, "infelicity", 20);
            Set(game, "minSuccessSignalValue", 0.9f);
        }

        /// <summary>
        /// An inactive holder for the game's prefabs.
        /// </summary>
        private static GameObject Prefabs(GameObject view)
        {
            // The holder sits beside the view under the view's parent, so the view must have a
            // parent; it is kept inactive so prefab components stay disabled.
            var prefabs = Child(view.transform.parent.gameObject, "Prefabs");
            prefabs.SetActive(false);
            return prefabs;
        }

        /// <summary>
        /// The component's animator on its own object, as the clips' events reach the object's components.
        /// </summary>
        private static void Animated(Component owner, RuntimeAnimatorController controller)
        {
            // The animator is added to the owner's own object and also stored in the owner's
            // animator field.
            var animator = owner.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            Set(owner, "animator", animator);
        }
    }
}
