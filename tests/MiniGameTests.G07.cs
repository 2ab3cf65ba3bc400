/*
 * Plays the word, code-order, circuit, joystick and drag-and-drop mini games through the host's
 * click, spin and drag commands, checking a failing move and then the winning moves for each. Each
 * test opens its game with Play and gets back the local character's mini game ability, which
 * UntilDone later polls. Scene objects are often renamed after what they show, so the path-based
 * commands can reach the right one. PlayShownOrder serves the two games that show a two-item code.
 * DragTo turns a target component's position into the relative offset that the drag command takes.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.MiniGames;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Utility.Events;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public partial class MiniGameTests
    {
        [Fact]
        public void G07_ActivateComputerTakesTheShownWordsInARowAndAWrongPickStartsAgain()
        {
            var model = Play<ActivateComputer>();
            var view = Object.FindObjectOfType<ActivateComputerView>();
            // The counter reads picks made against picks needed: one right pick shows 1|2, and a
            // wrong pick drops it back to 0|2.
            var attempts = Scenes.Get<TextMeshProUGUI>(view, "currentAttemptsText");
            // A wrong pick is a word not picked before (renamed to its text when picked).
            void Pick(bool right)
            {
                // The asked-for word is read again on every call rather than once before the
                // picks.
                var shown = Scenes.Get<TextMeshProUGUI>(view, "rightText").text;
                // Cells whose text has any non-letter character are never chosen. For a wrong
                // pick, requiring the name to differ from the text keeps a cell used by an earlier
                // pick from being chosen again.
                var cell = GameHost.Find("View/Cells").GetComponentsInChildren<TextCell>().First(x => x.CurrentText.All(char.IsLetter) && (right ? x.CurrentText == shown : x.CurrentText != shown && x.name != x.CurrentText));
                // After renaming, the cell's path names it by its word, and the cell counts as
                // used for later wrong picks.
                cell.name = cell.CurrentText;
                // Click adds the View/ prefix, so the host receives View/Cells/ followed by the
                // word.
                Click("Cells/" + cell.name);
            }
            Pick(true);
            Assert.Equal("1|2", attempts.text);
            Pick(false);
            // The two-second wait gives the failed pick time to reset the counter before it is
            // read.
            Host.Wait(2);
            Assert.Equal("0|2", attempts.text);
            // After the reset, both words have to be picked right again before the game can
            // finish.
            Pick(true);
            Pick(true);
            UntilDone(model);
        }

        [Fact]
        public void G08_ActivateDefenceTakesTheShownTextsInOrderAndAWrongPickStartsAgain()
        {
            // face reads what a key shows, and shown reads what a code slot in the view shows, so
            // keys and slots can be compared by value.
            PlayShownOrder<ActivateDefence, ActivateDefenceSelectable>(x => x.CurrentButtonText, x => GameHost.Find<TextMeshProUGUI>(x).text);
        }

        [Fact]
        public void G09_TurnOnCryocapsulesTakesTheShownImagesInOrderAndAWrongPickStartsAgain()
        {
            PlayShownOrder<TurnOnCryocapsules, CryocapsuleSelectable>(x => x.CurrentButtonSprite, x => GameHost.Find<Image>(x).sprite);
        }

        /// <summary>
        /// The first shown item, then a key showing neither: after the fail the order starts again.
        /// </summary>
        private void PlayShownOrder<TGame, TKey>(Func<TKey, object> face, Func<string, object> shown) where TGame : BaseMiniGame where TKey : SelectableSegment
        {
            var model = Play<TGame>();
            // Key gives the name of the first key of type TKey whose face satisfies match; First
            // throws when no key matches.
            string Key(Func<object, bool> match) => Object.FindObjectsOfType<TKey>().First(x => match(face(x))).name;
            // The first key shows Code1 and so is right. The second key shows neither code, so the
            // second position fails.
            Click(Key(x => Equals(x, shown("View/Code1"))), Key(x => !Equals(x, shown("View/Code1")) && !Equals(x, shown("View/Code2"))));
            Host.Wait(2);
            // Two seconds after the wrong key, the game must still be open.
            Assert.False(model.Completed);
            // With the order started again, Code1 followed by Code2 is the full correct entry.
            Click(Key(x => Equals(x, shown("View/Code1"))), Key(x => Equals(x, shown("View/Code2"))));
            UntilDone(model);
        }

        [Fact]
        public void G10_CloseCircuitLightsTheLampWhenTheTurnedTileJoinsItToTheStart()
        {
            var model = Play<CloseCircuit>();
            // Single throws unless exactly one tile has the Default type. That tile is renamed so
            // its path can be clicked.
            var cells = GameHost.Find("View/Tiles").GetComponentsInChildren<СircuitCell>();
            cells.Single(x => x.Type == СircuitCellType.Default).name = "Middle";
            // At most two turns are made, and the loop stops as soon as the game reports
            // completion.
            for (var i = 0; i < 2 && !model.Completed; i++)
            {
                Click("Tiles/Middle");
            }
            // The finish lamp is checked by its sprite's name once the turned tile has joined it
            // to the start.
            Assert.Equal("greenLamp", cells.Single(x => x.Type == СircuitCellType.Finish).GetComponent<Image>().sprite.name);
            UntilDone(model);
        }

        /// <summary>
        /// Two turns clockwise are asked for; the first turn sets the count going, a turn back
        /// fails the instruction and counting starts again.
        /// </summary>
        [Fact]
        public void G11_CloseMeteoriteCountsTurnsInTheShownDirection()
        {
            var model = Play<CloseMeteoriteGame>();
            // The 750 spin starts the count, and the -90 spin is the turn back that fails it.
            Host.Execute("spin View/Joystick 750 5");
            Host.Execute("spin View/Joystick -90 1");
            Host.Execute("spin View/Joystick 390 3");
            Host.Wait(1);
            // One more spin after the reset is not yet enough, so the game is still open a second
            // later.
            Assert.False(model.Completed);
            Host.Execute("spin View/Joystick 390 3");
            UntilDone(model);
        }

        [Fact]
        public void G12_CloseWaterFillsOnlyWhileTheValveTurnsInTheBand()
        {
            var model = Play<CloseWaterGame>();
            var bar = Scenes.Get<Image>(Object.FindObjectOfType<CloseWaterView>(), "progressBar");
            // This first spin lies outside the band, so the progress bar must not have moved from
            // zero.
            Host.Execute("spin View/Joystick 1080 6");
            Assert.Equal(0f, bar.fillAmount);
            Host.Execute("spin View/Joystick 1440 16");
            UntilDone(model);
            var water = Scenes.Get<AudioSource>(Object.FindObjectOfType<CloseWaterSound>(), "waterSource");
            // The sound is checked only after the ability has closed the game, not just when it
            // completed.
            Until(() => !model.IsActive);
            Assert.False(water.isPlaying, "the closed game's water sound stops");
        }

        [Fact]
        public void SpinInputTurnsOnlyTheAllowedWayAndAtMostMaxAnglePerFrame()
        {
            Play<CloseWaterGame>();
            // The joystick's SpinInput is read from the game's private input field.
            var input = Scenes.Get<SpinInput>(Object.FindObjectOfType<CloseWaterGame>(), "input");
            // A spin the wrong way must leave the speed at zero.
            Host.Execute("spin View/Joystick -360 2");
            Assert.Equal(0f, input.Speed);
            Host.Execute("spin View/Joystick 1440 2");
            // A fast spin the allowed way gives a speed of at least 2, capped at MaxSpeed.
            Assert.InRange(input.Speed, 2f, input.MaxSpeed);
        }

        [Fact]
        public void G13_CollectBloodSamplesPoursTheAmpoulesUpToTheTargetAndReturnRefillsThem()
        {
            var model = Play<CollectBloodSamples>();
            var target = GameHost.Find<Ampoule>("View/Target");
            var samples = GameHost.Find("View/Ampoules").GetComponentsInChildren<Ampoule>();
            // The first two ampoules are renamed so that the name-based DragTo can reach each one.
            samples[0].name = "Sample1";
            samples[1].name = "Sample2";
            DragTo("Sample1", target);
            // One drag pours the sample's whole MaxValue into the target.
            Assert.Equal(samples[0].MaxValue, target.Value);
            // Return empties the target and gives the poured sample back its full MaxValue.
            Click("Return");
            Assert.Equal(0m, target.Value);
            Assert.Equal(samples[0].MaxValue, samples[0].Value);
            DragTo("Sample1", target);
            DragTo("Sample2", target);
            UntilDone(model);
        }

        [Fact]
        public void G14_CollectCrewAnalyzesTakesOnlyTheCardOfThePlacesLabel()
        {
            var model = Play<CollectCrewAnalyzes>();
            var place = Object.FindObjectOfType<AnalyzesPlace>();
            var label = place.GetComponentInChildren<TextMeshProUGUI>().text;
            foreach (var card in Object.FindObjectsOfType<Analyzes>())
            {
                // Every card whose text equals the label is named RightCard. If there are several,
                // the host acts on whichever it finds first.
                card.name = card.AnalyzesText == label ? "RightCard" : "WrongCard";
            }
            DragTo("WrongCard", place);
            Host.Wait(1);
            Assert.False(model.Completed);
            DragTo("RightCard", place);
            UntilDone(model);
        }

        [Fact]
        public void G15_CollectExperimentalPlantsTakesEachPlantOfThePlacesIcon()
        {
            var model = Play<CollectExperimentalPlants>();
            var place = Object.FindObjectOfType<PlantsPlace>();
            var icon = place.GetComponentInChildren<Image>().sprite;
            var plants = Object.FindObjectsOfType<Plant>();
            for (var i = 0; i < plants.Length; i++)
            {
                // The index suffix keeps each plant's name unique, so each one can be dragged
                // separately.
                plants[i].name = (plants[i].PlantSprite == icon ? "RightPlant" : "WrongPlant") + i;
            }
            var right = plants.Where(x => x.name.StartsWith("Right")).Select(x => x.name).ToArray();
            // Single throws unless exactly one plant's sprite differs from the place's icon.
            DragTo(plants.Single(x => x.name.StartsWith("Wrong")).name, place);
            DragTo(right[0], place);
            Host.Wait(1);
            // One right plant alone must not finish the game, because every plant with the icon is
            // needed.
            Assert.False(model.Completed);
            DragTo(right[1], place);
            UntilDone(model);
        }

        /// <summary>
        /// Drags the view's object onto the other and holds it there a second before letting go.
        /// </summary>
        private void DragTo(string name, Component to)
        {
            // Both positions are read at call time, so the offset is from where the object is now.
            var offset = to.transform.position - GameHost.Find(name).transform.position;
            // Invariant formatting keeps a dot as the decimal separator whatever the current
            // culture is. The trailing 0 1 give no drag time and a one-second hold.
            Host.Execute(FormattableString.Invariant($"drag {name} {offset.x} {offset.y} 0 1"));
        }
    }
}
