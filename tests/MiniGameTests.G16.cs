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
            Color ColorOf(HibernatorWire wire) => Scenes.Get<Image>(wire, "lampImage").color;
            HibernatorWire Partner(HibernatorWire wire, bool same) => wires.First(x => x.name[0] != wire.name[0] && (ColorOf(x) == ColorOf(wire)) == same);
            var up = wires.First(x => x.name == "Up1");
            DragTo(up, Partner(up, false).AnchorPoint.position);
            Assert.Equal(0f, Scenes.Get<RectTransform>(up, "wireLine").sizeDelta.x);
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
            Host.Run(() => keys.ToList().ForEach(x => x.name = "Key" + Scenes.Get<Image>(x, "image").sprite.name[^1]));
            var right = keys.First(x => x.name[^1] == lockImage.sprite.name[^1]);
            DragTo(keys.First(x => x != right), lockImage.transform.position, 0.5f);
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
            Screw ScrewOf(Wrench wrench) => screws.First(x => Scenes.Get<Image>(x, "image").sprite.name[^1] == wrench.name[^1]);
            var first = wrenches[0];
            DragTo(first, ScrewOf(wrenches[1]).transform.position, 0.5f);
            Host.Wait(1);
            Assert.True(first.gameObject.activeSelf && ScrewOf(wrenches[1]).gameObject.activeSelf);
            foreach (var wrench in wrenches)
            {
                DragTo(wrench, ScrewOf(wrench).transform.position, 0.5f);
            }
            UntilDone(model);
        }

        /// <summary>
        /// Drags the object from where it is to the position, over the seconds.
        /// </summary>
        private void DragTo(Component item, Vector3 position, float seconds = 0)
        {
            var delta = position - item.transform.position;
            Host.Execute(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", GameHost.Path(item.transform), delta.x, delta.y, seconds));
        }
    }
}
