/*
 * Gives each mini game a small fixed data set and the scene objects it needs. Each *Data method
 * receives the game's view object and its game component. It creates children in the view,
 * template objects under the game's inactive "Prefabs" holder, and ScriptableObject configs, then
 * fills the game's fields with them. Draggable gives a template its body, trigger box and drag
 * component, which targets itself. Spawner wires a drag game's spawner and its drop place.
 * SpinInput connects a view joystick to the game's input. The Prefab overload here keys its holder
 * on the game component, not on the canvas.
 */
using System.Linq;
using ElteVan.Mimicry.MiniGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Data of the computer, selection, circuit, spin and drag mini games.
    /// </summary>
    public static partial class Scenes
    {
        private static void ActivateComputerData(GameObject view, Component game)
        {
            // A 1000 by 400 area holds the word and noise cells the game lays out.
            var cells = Child(view, "Cells").AddComponent<RectTransform>();
            cells.sizeDelta = new Vector2(1000, 400);
            Set(game, "cellParent", cells);
            Set(game, "textCellObj", WordCell(game, "Word"));
            Set(game, "noiseCellObj", WordCell(game, "Noise"));
            // Three words, one or two noise symbols, one to three noise characters, and two
            // attempts.
            Set(game, "words", new[] { "ALPHA", "BRAVO", "DELTA" });
            Set(game, "noiseSymbols", new[] { '#', '%' });
            Set(game, "minNoiseCharCount", 1);
            Set(game, "maxNoiseCharCount", 3);
            Set(game, "attemptsCount", 2);
        }

        private static TextCell WordCell(Component game, string name)
        {
            // The word and noise templates sit under the game's inactive holder, each with a
            // RectTransform and a Button.
            var cell = Prefab(game, name);
            cell.AddComponent<RectTransform>();
            var button = cell.AddComponent<Button>();
            var component = (TextCell)Own(cell, typeof(TextCell));
            Set(component, "button", button);
            return component;
        }

        private static void ActivateDefenceData(GameObject view, Component game)
        {
            // Four key buttons, four segment values "A" to "D", and two text views for the code.
            Set(game, "SelectableSegments", Buttons<ActivateDefenceSelectable>(view, "Key", 4));
            Set(game, "SegmentsData", new[] { "A", "B", "C", "D" });
            Set(game, "SegmentsViews", new[] { Child(view, "Code1").AddComponent<TextMeshProUGUI>(), Child(view, "Code2").AddComponent<TextMeshProUGUI>() });
        }

        private static void TurnOnCryocapsulesData(GameObject view, Component game)
        {
            Set(game, "SelectableSegments", Buttons<CryocapsuleSelectable>(view, "Key", 4));
            // The same setup as the defence game, but the segments are four sprites named "A" to
            // "D", shown in two images.
            Set(game, "SegmentsData", "ABCD".Select(x => new Sprite { name = x.ToString() }).ToArray());
            Set(game, "SegmentsViews", new[] { Child(view, "Code1").AddComponent<Image>(), Child(view, "Code2").AddComponent<Image>() });
        }

        /// <summary>
        /// One row: start, a straight tile and the finish lamp.
        /// </summary>
        private static void CloseCircuitData(GameObject view, Component game)
        {
            // The tile template's Button and RectTransform are given to the cell, which the
            // spawner clones into the "Tiles" parent.
            var tile = Prefab(game, "Tile");
            var button = tile.AddComponent<Button>();
            var cell = (СircuitCell)Own(tile, typeof(СircuitCell));
            Set(cell, "rectTransform", tile.AddComponent<RectTransform>());
            Set(cell, "button", button);
            var spawner = Get<СircuitCellsSpawner>(game, "spawner");
            Set(spawner, "cellPrefab", cell);
            Set(spawner, "cellsParent", Child(view, "Tiles").AddComponent<RectTransform>());
            var config = ScriptableObject.CreateInstance<СircuitConfig>();
            // The grid is 3 by 1. The cells at X 0, 1 and 2 are the start opening right, a
            // straight tile open left and right, and the finish opening left, so the row closes as
            // laid out.
            Set(config, "<SizeX>k__BackingField", 3);
            Set(config, "<SizeY>k__BackingField", 1);
            Set(config, "<Cells>k__BackingField", new[]
            {
                new CellSpawnData(new[] { ConnectionDirection.Right }, СircuitCellType.Start, new CellGridPosition { X = 0 }, Quaternion.identity, null),
                new CellSpawnData(new[] { ConnectionDirection.Left, ConnectionDirection.Right }, СircuitCellType.Default, new CellGridPosition { X = 1 }, Quaternion.identity, null),
                new CellSpawnData(new[] { ConnectionDirection.Left }, СircuitCellType.Finish, new CellGridPosition { X = 2 }, Quaternion.identity, null)
            });
            Set(game, "configs", new[] { config });
        }

        /// <summary>
        /// One instruction: two turns clockwise. The game shows with its view: it turns its dial
        /// from the instructions a start gives.
        /// </summary>
        private static void CloseMeteoriteData(GameObject view, Component game)
        {
            // The activate list holds the view and the game's object. The game starts inactive and
            // is shown together with its view.
            Set(game, "activate", new[] { view, game.gameObject });
            game.gameObject.SetActive(false);
            var input = SpinInput(view, game);
            // The input accepts both directions, while the only instruction asks for two clockwise
            // spins.
            Set(input, "direction", SpinDirection.Both);
            var data = ScriptableObject.CreateInstance<CloseMeteoriteDataSet>();
            Set(data, "instructionsData", new[] { new SpinInstructionData { TargetSpins = 2, SpinDirection = SpinDirection.Clockwise } });
            Set(game, "dataSets", new[] { data });
            Set(Get<Component>(game, "view"), "instructionViews", new[] { Own<InstructionView>(view, "Instruction") });
            var sound = Get<Component>(game, "sound");
            // The click clip is the only rotation click.
            Set(sound, "rotationClicks", new[] { Get<AudioClip>(sound, "click") });
        }

        /// <summary>
        /// Without pressure drift: the valve's speed alone must stay in the band. The water sound loops.
        /// </summary>
        private static void CloseWaterData(GameObject view, Component game)
        {
            SpinInput(view, game);
            // All pressure values are zero.
            Set(game, "minPressure", 0f);
            Set(game, "maxPressure", 0f);
            Set(game, "minPressureModule", 0f);
            var water = Get<AudioSource>(Get<Component>(game, "sound"), "waterSource");
            // The water source plays a clip named "Water" and loops it.
            water.clip = new AudioClip { name = "Water" };
            water.loop = true;
        }

        /// <summary>
        /// The game's SpinInput turned by a joystick in the view.
        /// </summary>
        private static SpinInput SpinInput(GameObject view, Component game)
        {
            var joystick = Own<SpinJoystick>(view, "Joystick");
            // The handle is 20 by 20 with a stick distance of 1, and the joystick goes to the
            // input held in the game's input field.
            Get<RectTransform>(joystick, "handle").sizeDelta = new Vector2(20, 20);
            Set(joystick, "stickDistance", 1f);
            var input = Get<SpinInput>(game, "input");
            Set(input, "joystick", joystick);
            return input;
        }

        /// <summary>
        /// Two full ampoules whose volumes add up to the target.
        /// </summary>
        private static void CollectBloodSamplesData(GameObject view, Component game)
        {
            // The ampoule spawner is found through the game's container. It clones the ampoule
            // template into "Ampoules".
            var spawner = Get<Component>(Get<Component>(game, "container"), "spawner");
            Set(spawner, "prefab", Draggable<Ampoule>(Prefab(game, "Ampoule")));
            Set(spawner, "parent", Child(view, "Ampoules").transform);
            var data = ScriptableObject.CreateInstance<FillingGameData>();
            // All four counts are 2, so a round spawns exactly two samples, and both are correct.
            foreach (var field in new[] { "minSamples", "maxSamples", "minCorrectSamples", "maxCorrectSamples" })
            {
                Set(data, field, 2);
            }
            Set(spawner, "dataSets", new[] { data });
            // Two spawn points, Point200 and Point400, at x 200 and 400 with y 300.
            Set(Get<Component>(game, "container"), "spawnPoints", new[] { 200, 400 }.Select(x =>
            {
                var point = Child(view, "Point" + x).transform;
                point.position = new Vector3(x, 300);
                return point;
            }).ToArray());
            var target = Draggable<Ampoule>(Child(view, "Target"));
            // Only the target ampoule has FillPartial set. It is the game's targetAmpoule and not
            // a spawner template.
            Set(target, "<FillPartial>k__BackingField", true);
            Set(game, "targetAmpoule", target);
            Set(game, "returnButton", Child(view, "Return").AddComponent<Button>());
            var sound = Get<Component>(game, "sound");
            // The restart clip is the only dripping sound.
            Set(sound, "waterDripping", new[] { Get<AudioClip>(sound, "restart") });
        }

        private static void CollectCrewAnalyzesData(GameObject view, Component game)
        {
            // One card template. The spawner writes "A" or "B" on the cards and adds one or two
            // wrong ones.
            Spawner(view, game, "analyzesPlace", "analyzesPrefabs", new[] { Draggable<Analyzes>(Prefab(game, "Card")) });
            var spawner = Get<AnalyzesSpawner>(game, "spawner");
            Set(spawner, "analyzesTexts", new[] { "A", "B" });
            Set(spawner, "minWrongElements", 1);
            Set(spawner, "maxWrongElements", 2);
            Set(game, "pushForce", 5f);
        }

        private static void CollectExperimentalPlantsData(GameObject view, Component game)
        {
            // Two plant templates, PlantA and PlantB, each with a sprite named after its letter.
            Spawner(view, game, "plantsPlace", "plantsPrefabs", "AB".Select(x =>
            {
                var plant = Draggable<Plant>(Prefab(game, "Plant" + x));
                Set(plant, "plantSprite", new Sprite { name = x.ToString() });
                return plant;
            }).ToArray());
            var spawner = Get<PlantsSpawner>(game, "spawner");
            Set(spawner, "validElements", 2);
            Set(spawner, "minWrongElements", 1);
            Set(spawner, "maxWrongElements", 2);
            // Two successes match the spawner's two valid plants and the two counter images.
            Set(game, "successCount", 2);
            Set(game, "counterImages", new[] { Child(view, "Count1").AddComponent<Image>(), Child(view, "Count2").AddComponent<Image>() });
            Set(game, "pushForce", 5f);
        }

        /// <summary>
        /// The game's spawner puts the prefabs into an area beside the drop place, which sits at
        /// the view's centre.
        /// </summary>
        private static void Spawner(GameObject view, Component game, string placeField, string prefabs, object value)
        {
            // The spawner clones into "Items" and places items in one area at (300, 0).
            var spawner = Get<Component>(game, "spawner");
            Set(spawner, prefabs, value);
            Set(spawner, "parent", Child(view, "Items").transform);
            var area = Child(view, "Area").AddComponent<RectTransform>();
            area.position = new Vector3(300, 0);
            Set(spawner, "spawnAreas", new[] { area });
            var place = Get<Component>(game, placeField);
            // The drop place is moved under the view, keeping its local position, and gets a 100
            // by 100 box as its collider.
            place.transform.SetParent(view.transform, false);
            Set(place, "collider", Box(place.gameObject, 100));
        }

        /// <summary>
        /// A draggable with its own body and trigger box moving itself.
        /// </summary>
        private static T Draggable<T>(GameObject owner) where T : BaseDragging
        {
            // Each draggable gets a Rigidbody2D and a 50 by 50 trigger box, and its Target is its
            // own transform.
            var body = owner.AddComponent<Rigidbody2D>();
            var box = Box(owner, 50);
            box.isTrigger = true;
            var component = (T)Own(owner, typeof(T));
            Set(component, "Target", owner.transform);
            Set(component, "Body", body);
            // Ampoule is the only type that does not get the box in its collider field.
            if (typeof(T) != typeof(Ampoule))
            {
                Set(component, "collider", box);
            }
            return component;
        }

        private static BoxCollider2D Box(GameObject owner, float size)
        {
            var box = owner.AddComponent<BoxCollider2D>();
            box.size = new Vector2(size, size);
            return box;
        }

        /// <summary>
        /// An object the game clones, kept under an inactive holder as a prefab is outside the scene.
        /// </summary>
        private static GameObject Prefab(Component game, string name)
        {
            // The holder is created and deactivated only once per game. Later calls reuse it as it
            // stands, and templates stay hidden while it is inactive.
            var holder = game.transform.Find("Prefabs")?.gameObject;
            if (holder == null)
            {
                holder = Child(game.gameObject, "Prefabs");
                holder.SetActive(false);
            }
            return Child(holder, name);
        }
    }
}
