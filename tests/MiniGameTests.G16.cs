/*
 * Plays the wire, key, wrench, dynamite, file, runner, scanning and water-handle mini games, and
 * tests the file spawner and the swipe input on their own. Objects are found by type, usually
 * filtered to active ones, and renamed on the engine thread through Host.Run so the host's
 * path-based commands can reach them. DragTo then sends the difference between an object's
 * position and a target position as a timed drag. Scan serves both glass-scanning games.
 */
using System.Globalization;
using System.Linq;
using ElteVan.Mimicry.MiniGames;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public partial class MiniGameTests
    {
        [Fact]
        public void G26_PlaceEmbryosJoinsEachWireToTheSameColour()
        {
            var model = Play<PlaceEmbryosInHibernators>();
            var wires = Object.FindObjectsOfType<HibernatorWire>();
            // A wire's colour is taken from its private lamp image.
            Color ColorOf(HibernatorWire wire) => Scenes.Get<Image>(wire, "lampImage").color;
            // A partner is the first wire whose name starts with another letter, meaning the other
            // side, and whose colour matches or differs as asked.
            HibernatorWire Partner(HibernatorWire wire, bool same) => wires.First(x => x.name[0] != wire.name[0] && (ColorOf(x) == ColorOf(wire)) == same);
            var up = wires.First(x => x.name == "Up1");
            // Dragging Up1 to a wrong colour must leave its line with zero width.
            DragTo(up, Partner(up, false).AnchorPoint.position);
            Assert.Equal(0f, Scenes.Get<RectTransform>(up, "wireLine").sizeDelta.x);
            // Only the Up wires are dragged, each one to the partner of its own colour.
            foreach (var wire in wires.Where(x => x.name.StartsWith("Up")))
            {
                DragTo(wire, Partner(wire, true).AnchorPoint.position);
            }
            UntilDone(model);
        }

        [Fact]
        public void G24_KeysGameOpensWithTheKeyOfTheLocksPair()
        {
            var model = Play<KeysGame>();
            var lockImage = GameHost.Find<Image>("View/Lock");
            var keys = Object.FindObjectsOfType<LockerKey>().Where(x => x.gameObject.activeInHierarchy).ToArray();
            // Keys are renamed after the last character of their sprite's name, and the right key
            // is the one whose character matches the lock sprite's last character.
            Host.Run(() => keys.ToList().ForEach(x => x.name = "Key" + Scenes.Get<Image>(x, "image").sprite.name[^1]));
            var right = keys.First(x => x.name[^1] == lockImage.sprite.name[^1]);
            DragTo(keys.First(x => x != right), lockImage.transform.position, 0.5f);
            // The wrong key is given seven seconds to fail before the game is checked as still
            // open.
            Host.Wait(7);
            Assert.False(model.Completed);
            DragTo(right, lockImage.transform.position, 0.5f);
            UntilDone(model);
        }

        [Fact]
        public void G22_DisinfectVentilationTakesEachWrenchToItsScrew()
        {
            var model = Play<DisinfectVentilation>();
            var wrenches = Object.FindObjectsOfType<Wrench>().Where(x => x.gameObject.activeInHierarchy).ToArray();
            var screws = Object.FindObjectsOfType<Screw>();
            Host.Run(() => wrenches.ToList().ForEach(x => x.name = "Wrench" + Scenes.Get<Image>(x, "image").sprite.name[^1]));
            // A screw belongs to the wrench whose name ends in the same character as the screw
            // sprite's name.
            Screw ScrewOf(Wrench wrench) => screws.First(x => Scenes.Get<Image>(x, "image").sprite.name[^1] == wrench.name[^1]);
            var first = wrenches[0];
            // The first wrench is dragged to the second wrench's screw. Afterwards both must still
            // be active, meaning neither was taken.
            DragTo(first, ScrewOf(wrenches[1]).transform.position, 0.5f);
            Host.Wait(1);
            Assert.True(first.gameObject.activeSelf && ScrewOf(wrenches[1]).gameObject.activeSelf);
            foreach (var wrench in wrenches)
            {
                DragTo(wrench, ScrewOf(wrench).transform.position, 0.5f);
            }
            UntilDone(model);
        }

        [Fact]
        public void G23_DynamiteTakesOnlyPiecesTurnedLikeThePlaces()
        {
            var model = Play<DynamiteGame>();
            var places = GameHost.Find("View/Places").transform;
            var pieces = Object.FindObjectsOfType<DynamiteElement>().Where(x => x.gameObject.activeInHierarchy).ToArray();
            // Replacing (Clone) with the index makes the names unique. ToList forces the lazy
            // Select to run, so the renaming happens inside Run.
            Host.Run(() => pieces.Select((x, i) => x.name = x.name.Replace("(Clone)", i.ToString())).ToList());
            // A piece counts as turned wrong when its rotation is more than one degree from the
            // places' rotation.
            var wrong = pieces.First(x => Quaternion.Angle(x.transform.rotation, places.rotation) > 1);
            DragTo(wrong, GameHost.Find("View/Places/Sticks").transform.position, 0.5f);
            Host.Wait(1);
            // A wrong piece is not put under the places; its parent stays unchanged.
            Assert.False(wrong.transform.IsChildOf(places));
            foreach (var piece in pieces.Where(x => x != wrong && Quaternion.Angle(x.transform.rotation, places.rotation) < 1))
            {
                // Each aligned piece goes to Sticks if its name starts with Stick, and otherwise
                // to Scotch.
                DragTo(piece, GameHost.Find(piece.name.StartsWith("Stick") ? "View/Places/Sticks" : "View/Places/Scotch").transform.position, 0.5f);
                Host.Wait(0.5f);
            }
            UntilDone(model);
        }

        [Fact]
        public void G20_CopyDataTakesFilesThatAddUpToTheTargetExactly()
        {
            var model = Play<CopyDataGame>();
            var target = Scenes.Get<decimal>(Object.FindObjectOfType<CopyDataGame>(), "targetMemory");
            var files = Object.FindObjectsOfType<FileBehaviour>().Where(x => x.gameObject.activeInHierarchy).ToArray();
            Host.Run(() => files.Select((x, i) => x.name = "File" + i).ToList());
            // Every nonzero bitmask picks the files whose bit is set, and the first pick whose
            // Memory adds up to the target wins. For example, mask 5 (binary 101) picks File0 and
            // File2. First throws when no pick adds up.
            var subset = Enumerable.Range(1, (1 << files.Length) - 1).Select(mask => files.Where((_, i) => (mask & (1 << i)) != 0).ToArray()).First(x => x.Sum(f => f.Memory) == target);
            // The wrong file is outside the subset and does not equal the target on its own, so
            // dropping it cannot finish the game.
            var wrong = files.First(x => !subset.Contains(x) && x.Memory != target);
            DragTo(wrong, GameHost.Find("View/Target").transform.position, 0.5f);
            Assert.False(model.Completed);
            // After the wrong drop, the screen shows the file's memory over the target.
            Assert.Contains($"/text \"{wrong.Memory}/{target}\"", Host.Screen());
            foreach (var file in subset)
            {
                DragTo(file, GameHost.Find("View/Target").transform.position, 0.5f);
            }
            // Dragging the wrong file back onto Start takes it off the target, so only the subset
            // is counted.
            DragTo(wrong, GameHost.Find("View/Start").transform.position, 0.5f);
            UntilDone(model);
        }

        [Fact]
        public void FillingGameSpawnerTargetIsTheSumOfSomeOfTheSpawnedValues()
        {
            Host.Run(() =>
            {
                var data = ScriptableObject.CreateInstance<FillingGameData>();
                Scenes.Set(data, "changeEndingAfterRound", true);
                Scenes.Set(data, "endingForAll", true);
                Scenes.Set(data, "endingNumber", 5);
                var spawner = new GameObject("Spawner").AddComponent<FilesSpawner>();
                var prefab = new GameObject("File").AddComponent<FileBehaviour>();
                Scenes.Set(spawner, "prefab", prefab);
                Scenes.Set(spawner, "dataSets", new[] { data });
                Scenes.Set(spawner, "maxSamples", 5);
                // Spawn returns the spawned files and gives out the target sum.
                var values = spawner.Spawn(out var sum).Select(x => x.Memory).ToArray();
                Assert.Equal(5, values.Length);
                // Every spawned value has a fractional part of exactly 0.5.
                Assert.All(values, x => Assert.Equal(0.5m, x % 1));
                // The values come back in descending order.
                Assert.Equal(values.OrderByDescending(x => x), values);
                // Of the 32 masks over five values, at least one picking three or four values must
                // add up to the returned sum.
                Assert.Contains(Enumerable.Range(0, 1 << 5), mask => Enumerable.Range(0, 5).Count(i => (mask & (1 << i)) != 0) is 3 or 4 && values.Where((_, i) => (mask & (1 << i)) != 0).Sum() == sum);
            });
        }

        [Fact]
        public void G19_ContactEarthRunnerSurvivesTheTrackWhenSwipedOutOfTheObstaclesLane()
        {
            var model = Play<ContactEarthGame>();
            // Seven idle seconds let the obstacle hit the runner.
            Host.Wait(7);
            Assert.False(model.Completed, "the obstacle hit the runner: the track started again");
            // An upward drag of 200 over half a second must lift the character above y = 100.
            Host.Execute("drag View/Swipe 0 200 0.5 0.25");
            Assert.True(GameHost.Find("View/Character").transform.position.y > 100);
            UntilDone(model);
        }

        [Fact]
        public void G16_CollectTissueSamplesScansEachCellUnderTheGlass() => Scan<CollectTissueSamples>();

        [Fact]
        public void G17_SearchingGameScansEachCellUnderTheGlass() => Scan<SearchingGame>();

        /// <summary>
        /// A cell left before its scan ends stays unscanned; each one held under the glass for
        /// the scan time is scanned.
        /// </summary>
        private void Scan<T>() where T : BaseMiniGame
        {
            var model = Play<T>();
            var glass = GameHost.Find<SearchingGlass>("View/Glass");
            var cells = Object.FindObjectsOfType<InfectedCell>();
            var start = glass.transform.position;
            // Going to the first cell and straight back, 0.3 s each way, leaves the cell too
            // briefly to be scanned.
            DragTo(glass, cells[0].transform.position, 0.3f);
            DragTo(glass, start, 0.3f);
            Host.Wait(1.5f);
            // Active marks an unscanned cell, so every cell must still be active after that pass.
            Assert.All(cells, x => Assert.True(x.Active));
            // Each remaining active cell gets the glass held on it for two seconds, until none is
            // active.
            while (cells.FirstOrDefault(x => x.Active) is { } cell)
            {
                DragTo(glass, cell.transform.position, 0.3f);
                Host.Wait(2);
            }
            UntilDone(model);
        }

        [Fact]
        public void G18_CollectWaterSamplesDripsWithOneHandleRightAndFlowsWithBoth()
        {
            var model = Play<CollectWaterSamples>();
            var drops = Scenes.Get<ParticleSystem>(Object.FindObjectOfType<CollectWaterSamplesView>(), "waterDropParticles");
            // The left handle is turned in 18-unit steps, at most 40 times, until the drops start.
            for (var i = 0; i < 40 && !drops.isPlaying; i++)
            {
                Host.Execute("spin View/Left 18 0.2");
            }
            // Dripping alone does not complete the game.
            Assert.True(drops.isPlaying && !model.Completed);
            for (var i = 0; i < 40 && !model.Completed; i++)
            {
                // The right handle turns the other way, in the same steps, until the game
                // completes.
                Host.Execute("spin View/Right -18 0.2");
            }
            UntilDone(model);
        }

        [Fact]
        public void SwipeInputFollowsTheDragEasesBackWhenHeldStillAndStopsOnRelease()
        {
            SwipeInput swipe = null;
            Host.Run(() => swipe = new GameObject("Swipe").AddComponent<SwipeInput>());
            // The private field names are used as they are spelled in the component.
            Scenes.Set(swipe, "sensetivity", 1f);
            Scenes.Set(swipe, "smooth", 10f);
            // A frame is run so the new component is running before it receives drag events.
            Host.Frame();
            var pointer = new UnityEngine.EventSystems.PointerEventData(null) { position = Vector2.zero };
            swipe.OnBeginDrag(pointer);
            pointer.position = new Vector2(0, 12);
            swipe.OnDrag(pointer);
            // With sensitivity 1 and smoothing 10, a 12-unit move gives a y direction of 2, to two
            // decimals.
            Assert.Equal(2f, swipe.Direction.y, 2);
            Host.Wait(0.5f);
            // Held still for half a second, the direction eases back to nearly zero.
            Assert.InRange(swipe.Direction.y, 0f, 0.05f);
            pointer.position = new Vector2(0, 24);
            swipe.OnDrag(pointer);
            swipe.OnEndDrag(pointer);
            // Releasing the drag sets the direction to exactly zero, even right after a further
            // move.
            Assert.Equal(Vector2.zero, swipe.Direction);
        }

        /// <summary>
        /// Drags the object from where it is to the position, over the seconds.
        /// </summary>
        private void DragTo(Component item, Vector3 position, float seconds = 0)
        {
            var delta = position - item.transform.position;
            // The host path comes from the item's transform. The formatted seconds set the drag
            // time, followed by a fixed 0.25.
            Host.Execute(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 0.25", GameHost.Path(item.transform), delta.x, delta.y, seconds));
        }
    }
}
