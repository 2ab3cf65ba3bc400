/*
 * Plays the clamp, wire repair, sample shelf, Morse, document, film, trail and antenna mini games
 * by clicking, dragging and pressing scene objects by path through the host. Clamps and documents
 * are renamed on the engine thread after what they show, so the commands can reach them. The
 * string-path DragTo here sends the offset to a position as a half-second drag. Most tests make a
 * failing move first, check that the game stayed open, and then make the winning moves.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.MiniGames;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class MiniGameTests
    {
        [Fact]
        public void G27_PowerOffRoverTakesTheNumberedClampsInOrderAndAnUnnumberedOneRenumbers()
        {
            var model = Play<PowerOffRoverGame>();
            // All clamps come from under Level/parent, in hierarchy order.
            var clamps = GameHost.Find("Level/parent").GetComponentsInChildren<ClampButton>();
            NameClamps(clamps);
            Host.Execute("click Clamp1");
            // Clicking the unnumbered clamp after Clamp1 must leave no clamp image red.
            Host.Execute("click Clamp0");
            Assert.DoesNotContain(clamps, x => Scenes.Get<UnityEngine.UI.Image>(x, "clampImage").color == Color.red);
            // The clamps are named again because the numbers they show may have changed.
            NameClamps(clamps);
            Host.Execute("click Clamp1");
            Host.Execute("click Clamp2");
            Host.Execute("click Clamp3");
            UntilDone(model);
        }

        /// <summary>
        /// Names each clamp after the number it shows (Clamp0: none), as the player picks them by sight.
        /// </summary>
        private void NameClamps(ClampButton[] clamps) => Host.Run(() => Array.ForEach(clamps, x => x.name = "Clamp" + Scenes.Get<TMPro.TextMeshProUGUI>(x, "text").text.PadLeft(1, '0')));

        [Fact]
        public void G29_RepairElectricBoxRepairsEachBrokenWireAndAnIntactOneFails()
        {
            var model = Play<RepairElectricBox>();
            var wires = UnityEngine.Object.FindObjectsOfType<WireBreak>();
            // The first inactive wire is an intact one, and clicking it is the failing move.
            Host.Execute("click " + wires.First(x => !x.IsActive).name);
            Host.Wait(2.5f);
            Assert.True(model.Playing && !model.Completed);
            // After the fail, exactly two broken wires are left unfixed.
            Assert.Equal(2, wires.Count(x => x.IsActive && !x.IsFixed));
            // ToArray captures the broken wires before any click changes their state.
            foreach (var wire in wires.Where(x => x.IsActive).ToArray())
            {
                Host.Execute("click " + wire.name);
                // Each wire is waited on until it is fixed before the next one is clicked.
                Until(() => wire.IsFixed);
            }
            UntilDone(model);
        }

        [Fact]
        public void G30_RetrievePersonalRecordsTakesEverySample() => PlaySamples<RetrievePersonalRecords>();

        [Fact]
        public void G31_TakeSamplesTakesEverySample() => PlaySamples<TakeSamples>();

        /// <summary>
        /// A box slides along its shelf only up to its neighbour; tapping each sample takes it.
        /// </summary>
        private void PlaySamples<T>() where T : BaseMiniGame
        {
            var model = Play<T>();
            // Box1 is dragged 500 to the right but stops at x = 100, where its neighbour blocks
            // it.
            Host.Execute("drag Box1 500 0");
            Assert.Equal(100, GameHost.Find<RectTransform>("Box1").anchoredPosition.x);
            Host.Execute("click Sample1");
            Host.Execute("click Sample2");
            UntilDone(model);
        }

        [Fact]
        public void G32_SendSOSTapsDotsAndHoldsDashesAndTwoMissesStartAgain()
        {
            var model = Play<SendSOS>();
            // Five and a half idle seconds let both symbols pass unplayed.
            Host.Wait(5.5f);
            Assert.False(model.Completed, "both symbols missed: the track starts again");
            Until(() =>
            {
                // The symbol to play is the first unchecked one within 5 units of x = 0 on the
                // track.
                var next = GameHost.Find("Track").GetComponentsInChildren<MorseTrackObject>().FirstOrDefault(x => !x.IsChecked && Math.Abs(x.transform.position.x) < 5);
                if (next != null)
                {
                    // A dot gets a click. A dash gets a one-second drag with no offset, which
                    // holds the tracker.
                    Host.Execute(next.MorseType == MorseTrack.MorseSymbols.Dot ? "click Tracker" : "drag Tracker 0 0 1");
                }
                return model.Completed && !model.Playing;
            });
        }

        [Fact]
        public void G32_SendSOSCancelledDuringTheFailResultStaysStopped()
        {
            var model = Play<SendSOS>();
            var track = GameHost.Find("Track").transform;
            var popUp = Scenes.Get<MiniGamePopUp>(UnityEngine.Object.FindObjectOfType<SendSOS>(), "popUp");
            // The pop-up appearing marks the fail result.
            Until(() => popUp.gameObject.activeInHierarchy);
            Host.Execute("press CancelMiniGame");
            Until(() => !model.Playing);
            Host.Wait(2);
            // Passing true also counts inactive children, so no symbol may be left on the track at
            // all.
            Assert.Empty(track.GetComponentsInChildren<MorseTrackObject>(true));
        }

        [Fact]
        public void G36_TakeDocumentsTakesTheValidPapersIntoTheFolderAndPushesAWrongOneAway()
        {
            var model = Play<TakeDocuments>();
            var folder = GameHost.Find("Folder").transform.position;
            var papers = UnityEngine.Object.FindObjectsOfType<Document>();
            var valid = 0;
            // Papers whose validImage is active are numbered Valid1, Valid2 and so on in the order
            // found, and the rest are named Wrong.
            Host.Run(() => Array.ForEach(papers, x => x.name = x.transform.Find("validImage").gameObject.activeSelf ? "Valid" + ++valid : "Wrong"));
            var wrong = papers.Single(x => x.name == "Wrong");
            DragTo("Wrong", folder);
            Host.Wait(0.5f);
            // The wrong paper stays active but ends up more than 150 units from the folder.
            Assert.True(wrong.gameObject.activeSelf && Vector3.Distance(wrong.transform.position, folder) > 150);
            DragTo("Valid1", folder);
            DragTo("Valid2", folder);
            UntilDone(model);
        }

        private void DragTo(string path, Vector3 position)
        {
            var delta = position - GameHost.Find(path).transform.position;
            // Invariant formatting keeps a dot as the decimal separator. Each drag takes half a
            // second.
            Host.Execute(FormattableString.Invariant($"drag {path} {delta.x} {delta.y} 0.5"));
        }

        [Fact]
        public void G37_TakeFilmsWindsTheFilmOntoTheReelTheArrowShows()
        {
            var model = Play<TakeFilms>();
            var arrow = Scenes.Get<UnityEngine.UI.Image>(UnityEngine.Object.FindObjectOfType<TakeFilmsView>(), "arrow");
            // A negative x scale on the arrow selects a leftward drag, and otherwise the drag goes
            // right.
            Host.Execute(arrow.transform.localScale.x < 0 ? "drag Tape -300 0 0.5" : "drag Tape 300 0 0.5");
            UntilDone(model);
        }

        [Fact]
        public void G38_TrailGameIsDraggedThroughTheNodesToTheFinishAndAReleaseOnTheWayStartsAgain()
        {
            var model = Play<TrailGame>();
            Host.Execute("drag Circle 150 0 0.5");
            // Releasing partway returns the circle to its local origin.
            Assert.Equal(Vector3.zero, GameHost.Find("Circle").transform.localPosition);
            Host.Execute("drag Circle 350 0 1");
            UntilDone(model);
        }

        [Fact]
        public void G39_TurnOnAntennasIsTurnedUntilTheTestShowsASignal()
        {
            var model = Play<TurnOnAntennas>();
            // The stick is turned and tested up to 20 times, stopping once the game completes.
            for (var i = 0; i < 20 && !model.Completed; i++)
            {
                Host.Execute("drag Stick 50 0 0.5");
                Host.Execute("click Test");
            }
            UntilDone(model);
        }
    }
}
