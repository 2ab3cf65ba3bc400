/*
 * Tests of the map objects. Each test starts a default match on a chosen scene and waits for the
 * tasks phase with the local player as the monster. It then moves characters with Walk and checks
 * how loot, sabotage panels, the airlock, the radar, rain, room renderers, the hatch and the gate
 * respond. Walk sets a position and then runs a frame, so trigger zones have seen the move before
 * the next assertion. StartTasks returns the first bot for tests that need a second character.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.Objects.Rain;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Interactive.Tasks.Space;
using ElteVan.Mimicry.Objects.SpaceGateway;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using Xunit;

namespace Tests
{
    public class ObjectTests : EngineTest
    {
        /// <summary>
        /// Read on every use, so it follows the SpawnManager of the scene a test has just loaded.
        /// </summary>
        private static SpawnManager Spawn => SceneSingleton<SpawnManager>.Instance;

        [Fact]
        public void G44_LootPlacesTheWeaponsForFiveCharactersAndABotPicksOneUp()
        {
            var bot = StartTasks(SceneType.PolarBase);
            // Only active pickups that sit under a weapon holder are counted, and each is taken as
            // its networked item pickup.
            var pickups = UnityEngine.Object.FindObjectsOfType<PickupInteractable>().Where(x => x.gameObject.activeInHierarchy && x.GetComponentInParent<WeaponHolder>())
                .Select(x => x.GetComponent<PunItemPickup>()).ToArray();
            // The names are sorted before comparing, so the placement order does not matter: one
            // flamethrower, three pistols, one rifle and one shotgun, matching six active weapon
            // holders.
            Assert.Equal(new[] { "flamethrower", "pistol", "pistol", "pistol", "rifle", "shotgun" }, pickups.Select(x => x.name).OrderBy(x => x));
            Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<WeaponHolder>().Count(x => x.IsActiveWeapon));

            var pistol = pickups.First(x => x.name == "pistol");
            // Once the bot takes the pickup, the pickup must hide and the bot must hold the
            // pickup's first item definition.
            Host.Run(() => pistol.GetComponent<PickupInteractable>().Interact(bot.GameObject));
            Until(() => !pistol.gameObject.activeSelf);
            Assert.True(bot.ItemController.HasItem(pistol.GetItemDefinitionAmounts()[0].ItemDefinition));
        }

        [Fact]
        public void G43_APanelNobodyFollowsUpFallsBackAfterItsPendingTime()
        {
            var bot = StartTasks(SceneType.PolarBase);
            var sabotage = SceneSingleton<SabotageManager>.Instance;
            // Nobody follows up: the bots, which switch the panels of an active sabotage, stand still.
            Host.Run(() => Spawn.GetBots().ForEach(other => other.GameObject.GetComponent<ElteVan.Mimicry.Character.AI.AIBrain>().enabled = false));
            // Waiting past the 61 s charge makes the sabotage ready, so the press starts it.
            Host.Wait(61);
            Host.Execute("press Sabotage");
            Until(() => sabotage.State == SabotageState.Active);
            // The start message must play the English start clip through the message speaker.
            Assert.Equal("sabotageStartEn", UnityEngine.Object.FindObjectOfType<MessageSpeaker>().GetComponent<UnityEngine.AudioSource>().clip.name);
            Host.Run(() => ((IInteractableTarget)sabotage.Points[0]).Interact(bot.GameObject));
            Assert.All(sabotage.Points, point => Assert.Equal(SabotageDeactivationPointState.Pending, point.State));
            // At 12 s the second panel is still pending. By 14 s every point has fallen back to
            // disabled, and the sabotage stays active.
            Host.Wait(12);
            Assert.Equal(SabotageDeactivationPointState.Pending, sabotage.Points[1].State);
            Host.Wait(2);
            Assert.All(sabotage.Points, point => Assert.Equal(SabotageDeactivationPointState.Disabled, point.State));
            Assert.Equal(SabotageState.Active, sabotage.State);
        }

        [Fact]
        public void G44_AirlockSuitsTheCharacterInsideOnTheWayOutAndUnsuitsItOnTheWayBack()
        {
            StartTasks(SceneType.Space);
            var me = Spawn.GetLocalCharacter();
            var zone = UnityEngine.Object.FindObjectOfType<SpaceGatewayZone>();
            var spacewalk = me.CharacterLocomotion.GetAbility<Spacewalk>();
            Host.Run(() => me.GameObject.transform.position = zone.transform.position);
            // The doors that share the zone's parent are the airlock's own doors, named DoorSpace
            // and DoorBase below.
            var doors = UnityEngine.Object.FindObjectsOfType<Switch>().Where(x => x.transform.parent == zone.transform.parent).ToArray();
            // Expected order inside the zone: both doors close, then the spacewalk starts, then
            // the space door opens. After that the spacewalk ends and the base door opens.
            Until(() => doors.All(x => x.state == SwitchState.CLOSED), 10);
            Assert.False(spacewalk.IsActive);
            Until(() => spacewalk.IsActive, 10);
            Until(() => doors.Single(x => x.name == "DoorSpace").state == SwitchState.OPENED, 5);
            Until(() => !spacewalk.IsActive, 15);
            Until(() => doors.Single(x => x.name == "DoorBase").state == SwitchState.OPENED, 5);
        }

        [Fact]
        public void G44_RadarShowsTheFloorTheMonsterInItsFormEntered()
        {
            StartTasks(SceneType.Space);
            var monster = Spawn.GetLocalCharacter();
            var radar = UnityEngine.Object.FindObjectOfType<SpaceMonitor>();
            var floor2 = radar.transform.Find("roomNamesFloor2").gameObject;
            var zone = UnityEngine.Object.FindObjectsOfType<FloorZone>().Single(x => x.name == "Floor2");
            // Walking into the Floor2 zone must make FloorManager report floor 2 in the same
            // frame.
            Walk(monster.GameObject.transform, zone.transform.position);
            Assert.Equal(2, SceneSingleton<FloorManager>.Instance.CurrentPlayerFloor);
            Host.Wait(0.2f);
            // In human form the radar's floor 2 names stay hidden, while the minimap has already
            // switched to its floor 2 map.
            Assert.False(floor2.activeSelf);
            Assert.True(UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.Game.Map.MinimapController>().transform.Find("Floor2Map").gameObject.activeSelf);

            Host.Execute("press MonsterForm");
            // Taking the form must show the radar's floor 2 names within 5 s and the monster icon
            // on the minimap.
            Until(() => floor2.activeSelf, 5);
            Assert.True(monster.GameObject.transform.Find("MinimapIcon/monsterIcon").gameObject.activeSelf);
        }

        [Fact]
        public void G44_RainFallsWhileACharacterIsInTheYardAndFadesOutAfter()
        {
            StartTasks(SceneType.School);
            var me = Spawn.GetLocalCharacter().GameObject.transform;
            var yard = UnityEngine.Object.FindObjectOfType<RainActivationZone>().transform;
            var follow = UnityEngine.Object.FindObjectOfType<RainCameraFollow>();
            // Emission is off outside the yard. Inside the yard it must be on in the same frame,
            // with the mixer's RainVolume at 0.
            Assert.False(follow.RainFallParticleSystem.emission.enabled);
            Walk(me, yard.position);
            Assert.True(follow.RainFallParticleSystem.emission.enabled);
            Assert.True(follow.RainSoundAudioMixer.audioMixer.GetFloat("RainVolume", out var volume) && volume == 0);

            Walk(me, UnityEngine.Vector3.zero);
            // After leaving the yard, emission stops at once but the volume fades. It must be
            // between -60 and -20 after 1 s and reach -80 after 2.2 s.
            Assert.False(follow.RainFallParticleSystem.emission.enabled);
            Host.Wait(1);
            follow.RainSoundAudioMixer.audioMixer.GetFloat("RainVolume", out volume);
            Assert.InRange(volume, -60, -20);
            Host.Wait(1.2f);
            follow.RainSoundAudioMixer.audioMixer.GetFloat("RainVolume", out volume);
            Assert.Equal(-80, volume);
        }

        [Fact]
        public void G44_RoomShowsItsInsidesThroughTheDoorItsVisitorOpensOrFromInside()
        {
            StartTasks(SceneType.School);
            var me = Spawn.GetLocalCharacter().GameObject.transform;
            var room = UnityEngine.Object.FindObjectOfType<RenderersEnabledZone>().transform;
            var inside = room.Find("Inside").GetComponent<UnityEngine.Renderer>();
            var door = room.Find("Door").GetComponent<Switch>();
            // After 1.1 s in the match the room's inside renderer must be hidden.
            Host.Wait(1.1f);
            Assert.False(inside.enabled);
            // Standing 5 units off the room's centre keeps the inside hidden. At the door it shows
            // once the door opens. Back at 5 units it is hidden again only after the door closes.
            // At the centre it shows at once.
            Walk(me, room.position + new UnityEngine.Vector3(5, 0, 0));
            Assert.False(inside.enabled);
            Walk(me, door.transform.position);
            Until(() => inside.enabled, 1);
            Walk(me, room.position + new UnityEngine.Vector3(5, 0, 0));
            Until(() => door.state == SwitchState.CLOSED, 5);
            Assert.False(inside.enabled);
            Walk(me, room.position);
            Assert.True(inside.enabled);
        }

        [Fact]
        public void G44_LocalHumanLeftAloneEscapesThroughTheHatchOnlyInTheHatchPhase()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Monster");
            OthersLoad();
            var me = Spawn.GetLocalCharacter();
            var hatch = (IInteractableTarget)UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.Game.Hatches.Hatch>(true);
            // While the bots are alive, the hatch must refuse the local character.
            Assert.False(hatch.CanInteract(me.GameObject));

            // Killing every bot leaves the local human alone, and the round must move to the hatch
            // phase within 10 s.
            Host.Run(() => Spawn.GetBots().ForEach(bot => bot.Health.Damage(10000)));
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Hatch), 10);
            Until(() => hatch.CanInteract(me.GameObject), 5);
            // The hatch is held as the interactable interface, so it is cast back to a component
            // for InteractAt.
            InteractAt((UnityEngine.Component)hatch);
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.End), 10);
            // Escaping must end the round with the local player marked as escaped and the humans'
            // hatch-escape reason.
            Assert.True(PhotonNetwork.LocalPlayer.IsHatchEscaped());
            Assert.Equal(FinishReason.HumansHatchEscaped, PhotonNetwork.CurrentRoom.GetFinishReason());
        }

        [Fact]
        public void G44_LocalHumanOpensTheGateAtItsPanelOnceTheTasksAreDone()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Monster");
            OthersLoad();
            // Finishing the victory tasks must move the round to the gate phase. Its first panel
            // then has to open the gate within 10 s.
            CompleteVictoryTasks();
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Gate), 10);
            InteractAt(Gate.Instance.Panels[0]);
            Until(() => Gate.Instance.State == SwitchState.OPENED, 10);
        }

        /// <summary>
        /// Moves the character there and runs the frame whose physics step sees it arrive.
        /// </summary>
        private void Walk(UnityEngine.Transform character, UnityEngine.Vector3 position)
        {
            Host.Run(() => character.position = position);
            Host.Frame();
        }

        private SpawnedCharacter StartTasks(SceneType map)
        {
            // Runs the same waits as the monster tests' helper, on the given scene. GetBots()[0]
            // fails if no bot was spawned.
            StartMatch(GameMode.Default, map);
            Until(() => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks), 60);
            Until(() => PhotonNetwork.LocalPlayer.IsMonster() && SceneSingleton<TaskManager>.Instance.Tasks.Length > 0);
            return Spawn.GetBots()[0];
        }
    }
}
