/*
 * Plays whole matches through the host and checks the in-match HUD and how matches end: deathmatch
 * arming, burning, kills, reloads and timeout; the kill line for an unarmed killer; the monitor
 * flashes and escape countdown; rating and statistics after a victory; the pause, settings, map
 * and chat screens; and leaving after reports or a failed load. Each test starts a match and waits
 * for a game phase. It then drives the game with press, click, drag and type commands, and reads
 * back either game objects or printed screen lines. Changes to game objects are made inside
 * Host.Run. Shoot is the shared step that arms the player and kills the first bot.
 */
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using Host;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Game.Monitors;
using ElteVan.Mimicry.UI.Game.Screens;
using Lofelt.NiceVibrations;
using Photon.Pun;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class MatchTests
    {
        /// <summary>
        /// The steps share one match, so each one starts from the state the step before it left.
        /// </summary>
        [Fact]
        public void G4_DeathmatchArmsThePlayersShowsTheKillsAndEndsOnItsTimer()
        {
            StartMatch(GameMode.Deathmatch, SceneType.PolarBase, 1);
            // This waits for the spawn manager and the local character rather than for a phase, so
            // the seeding hook below is installed while the deathmatch timer can still report its
            // full duration.
            Until(() => SceneSingleton<ElteVan.Mimicry.Game.Spawn.SpawnManager>.HasInstance && Spawn.GetLocalCharacter() != null);
            // As its timer starts, the deathmatch draws its six weapons' kinds from the engine's generator: seeded then, it draws
            // two flamethrowers, three shotguns and a rifle.
            Host.Run(() => SceneSingleton<ElteVan.Mimicry.Utility.Timer.TimerManager>.Instance.OnTick("DeathmatchPhase", time =>
            {
                // Only the tick equal to the full deathmatch duration reseeds the generator; later
                // ticks leave its sequence alone.
                if (time == ElteVan.Mimicry.Configuration.deathmatchDuration)
                {
                    Random.InitState(2);
                }
            }));
            Host.Wait(0.1f);
            // The character is invincible before the Tasks phase and must lose that once Tasks
            // begins.
            Assert.True(Spawn.GetLocalCharacter().Health.Invincible);
            UntilPhase(GamePhase.Tasks);
            Host.Wait(0.1f);
            var local = Spawn.GetLocalCharacter();
            Assert.False(local.Health.Invincible);
            // Only holders whose weapon is active are counted, so these six are the six kinds that
            // were drawn.
            var holders = Object.FindObjectsOfType<WeaponHolder>().Where(holder => holder.IsActiveWeapon).ToArray();
            Assert.Equal(6, holders.Length);
            Assert.Single(Object.FindObjectsOfType<MonsterTokenInteractable>());
            // The text stops after 4:5 with no closing quote, so a line showing "4:57 still
            // contains it, and any time from 4:50 to 4:59 passes.
            UntilShown("DeathmatchMonitor/timerEndText \"4:5");

            // The flamethrower's shots light its flame, vibrate heavily, as it hits, and set the bot they hit burning; the burn lands
            // half its delay after the last hit, and the death by it is the player's kill.
            InteractAt(holders.Select(holder => holder.GetComponentInChildren<ItemPickupBase>()).First(weapon => weapon.name == "flamethrower"));
            // Bot 1 is the one burned, which keeps bot 0 alive for Shoot, whose kill line later
            // names Bot0.
            var burning = Spawn.GetBots()[1];
            Host.Run(() =>
            {
                // Playing the None preset first replaces the last preset, so the later HeavyImpact
                // check passes only if the flamethrower's hits played it.
                HapticPatterns.PlayPreset(HapticPatterns.PresetType.None);
                // The two stand three units apart along z.
                local.GameObject.transform.position = new Vector3(30, 0, -40);
                burning.GameObject.transform.position = new Vector3(30, 0, -37);
            });
            // Each poll re-aims at the bot, which may have moved, and fires once. Firing stops at
            // 10 health or less, so the bot is still alive and the burn, not a shot, brings the
            // death.
            Until(() =>
            {
                Host.Run(() => local.GameObject.transform.rotation = Quaternion.LookRotation(burning.Position - local.Position));
                Host.Execute("press Fire1");
                return burning.Health.Value <= 10;
            }, 5);
            // The Light sits on the particle system held in the Flamethrower's private flame
            // field; passing true lets an inactive Flamethrower be found.
            var flame = Scenes.Get<ParticleSystem>(local.GameObject.GetComponentInChildren<Flamethrower>(true), "flame").GetComponent<Light>();
            Assert.True(flame.isActiveAndEnabled);
            Assert.Equal(local.GameObject, burning.GameObject.GetComponent<ElteVan.Mimicry.Character.FireEffect>().Attacker);
            Assert.Equal(HapticPatterns.PresetType.HeavyImpact, HapticPatterns.LastPreset);
            // The bot must still be alive 1.8 s after the last hit and must die within the next
            // 0.5 s, which brackets when the burn lands.
            Host.Wait(1.8f);
            Assert.True(burning.IsAlive());
            Until(() => !burning.IsAlive(), 0.5f);
            Assert.Same(local, burning.Killer);

            // The player takes another weapon whose rounds the ammunition manager put out.
            var rounds = Object.FindObjectOfType<AmmoManager>().GetComponentsInChildren<ItemPickupBase>();
            var pickup = holders.Select(holder => holder.GetComponentInChildren<ItemPickupBase>())
                .First(weapon => weapon != null && weapon.name != "flamethrower" && rounds.Any(round => round.name == weapon.name + "Ammo"));
            var bot = Shoot(pickup);
            // The kill line must name Bot0, and the bot must then respawn within one unit of a
            // spawn point.
            UntilShown("DeathmatchPanel/killMessagePrefab(Clone)/victimText \"Bot0\"");
            var points = Object.FindObjectsOfType<ElteVan.Mimicry.Game.Spawn.SpawnPoint>().Select(point => point.transform.position).ToArray();
            Until(() => bot.IsAlive(), 5);
            Assert.Contains(points, point => Vector3.Distance(point, bot.Position) < 1);
            // Its clip and the pickup's rounds, reloaded when the clip emptied, run out; the rounds picked up load it again.
            var gun = local.ItemController.GetActiveWeapon().GetComponent<Opsive.UltimateCharacterController.Items.Actions.ShootableWeapon>();
            // Fire1 is pressed once per poll, with a limit of 10, until the weapon reports no
            // bullets.
            Until(() =>
            {
                Host.Execute("press Fire1");
                return local.ItemController.GetWeaponBullets() == 0;
            }, 10);
            // Only the flamethrower's shots light its flame.
            Assert.False(flame.isActiveAndEnabled);
            InteractAt(rounds.Single(round => round.name == pickup.name + "Ammo"));
            // The amount is 12 after the pickup and 11 after one press, which shows the picked-up
            // rounds feed the gun and a shot spends one.
            Until(() => gun.GetConsumableItemIdentifierAmount() == 12, 2);
            Host.Execute("press Fire1");
            Until(() => gun.GetConsumableItemIdentifierAmount() == 11, 2);
            // The position before death is kept so the rounds dropped where the player fell can be
            // found.
            var fell = local.Position;
            // A boost that ends while its player is dead still takes the flash away.
            var drink = local.CharacterLocomotion.GetAbility<ElteVan.Mimicry.Character.Abilities.UseEnergyDrink>();
            // The energy drink's item definition comes from the ability's private field and is
            // added, so the press below has an item to use.
            Host.Run(() => local.ItemController.AddItem(Scenes.Get<Opsive.Shared.Inventory.ItemDefinitionBase>(drink, "itemDefinition")));
            Host.Execute("press UseEnergyDrink");
            Host.Wait(4);
            // Damage of 10000 kills the player outright with no attacker, which is why the
            // round-end screen shows the suicide text.
            Host.Run(() => local.Health.Damage(10000));
            // The dead player's input fires nothing.
            Host.Execute("press Fire1");
            // The amount is still 11, so the press while dead spent no round.
            Assert.Equal(11, gun.GetConsumableItemIdentifierAmount());
            UntilShown("EndRoundScreen/message \"EndRound/deathTextSuicide\"", 5);
            Assert.Contains(Object.FindObjectsOfType<ItemPickupBase>(), drop => drop.GetItemDefinitionAmounts()[0].Amount == 12 && Vector3.Distance(drop.transform.position, fell) < 2);
            Until(() => local.IsAlive(), 5);
            Assert.Contains(points, point => Vector3.Distance(point, local.Position) < 1);
            Host.Wait(0.1f);
            Assert.False(Object.FindObjectOfType<BoostFlashMonitor>().GetComponent<UnityEngine.UI.Image>().enabled);
            // Up to 90 is allowed for any bot to arm itself, so the bots checked at the end
            // include an armed one.
            Until(() => Spawn.GetBots().Any(other => other.ItemController?.GetActiveWeapon() != null), 90);

            // Restarting the deathmatch timer at 2 brings the end close; the finish expected is
            // HumansDead.
            Host.Run(() => SceneSingleton<ElteVan.Mimicry.Utility.Timer.TimerManager>.Instance.RestartTimer("DeathmatchPhase", 2));
            UntilFinished(FinishReason.HumansDead);
            // Each bot's private _currentState must be null or named Wait. The ?. gives null for a
            // bot with no state, and the null pattern accepts that.
            Until(() => Spawn.GetBots().All(other => Scenes.Get<ElteVan.Mimicry.Character.AI.AIState>(other.GameObject.GetComponent<ElteVan.Mimicry.Character.AI.AIBrain>(), "_currentState")?.StateName is null or "Wait"), 2);
            UntilShown("StatisticsDeathmatchScreen/timerText");
        }

        [Fact]
        public void G4_AKillerWithNoWeaponYetStillGetsTheKillLine()
        {
            StartMatch(GameMode.Deathmatch, SceneType.PolarBase, 1);
            UntilPhase(GamePhase.Tasks);
            Host.Wait(0.1f);
            var local = Spawn.GetLocalCharacter();
            var bot = Spawn.GetBots()[0];
            // This is the premise: the player has never held a weapon when the kill lands.
            Assert.Null(local.ItemController.LastActiveWeapon);
            // The local character is passed as the attacker, and that is the only link to the
            // killer.
            Host.Run(() => bot.Health.Damage(1000, bot.Position, Vector3.forward, 0, local.GameObject));
            UntilShown("DeathmatchPanel/killMessagePrefab(Clone)/victimText \"Bot0\"", 2);
            Assert.Same(local, bot.Killer);
        }
    
        /// <summary>
        /// The local player takes the weapon at its pickup by Action, then fires at the first bot,
        /// placed ahead of it away from the spawn points, until it dies.
        /// </summary>
        private SpawnedCharacter Shoot(Component pickup)
        {
            var local = Spawn.GetLocalCharacter();
            InteractAt(pickup);
            // The player must hold the weapon before it is placed and made to fire.
            Until(() => local.ItemController.GetActiveWeapon() != null, 2);
            var bot = Spawn.GetBots()[0];
            Host.Run(() =>
            {
                // This is the flamethrower layout moved ten units along x, from 30 to 40.
                local.GameObject.transform.position = new Vector3(40, 0, -40);
                bot.GameObject.transform.position = new Vector3(40, 0, -37);
            });
            Until(() =>
            {
                Host.Run(() => local.GameObject.transform.rotation = Quaternion.LookRotation(bot.Position - local.Position));
                Host.Execute("press Fire1");
                return !bot.IsAlive();
            }, 5);
            return bot;
        }

        [Fact]
        public void G46_MonitorsFlashTheMonsterFormAndTheFreezingAndCountDownTheEscape()
        {
            StartTasks();
            var monster = Spawn.GetLocalCharacter();
            var monsterFlash = Object.FindObjectOfType<MonsterFlashMonitor>().GetComponent<UnityEngine.UI.Image>();
            Host.Wait(0.1f);
            // The monster flash stays off until MonsterForm is pressed.
            Assert.False(monsterFlash.enabled);
            Host.Execute("press MonsterForm");
            Until(() => monsterFlash.enabled);

            var escape = Object.FindObjectOfType<EscapeMonitor>();
            Assert.False(Scenes.Get<GameObject>(escape, "panel").activeSelf);
            // Every bot except the first is killed, after which the test waits for the Hatch
            // phase.
            Host.Run(() => Spawn.GetBots().Skip(1).ToList().ForEach(bot => bot.Health.Damage(10000)));
            UntilPhase(GamePhase.Hatch);
            // The escape panel must be open and its timer text must parse as a positive whole
            // number; a blank or 0 keeps the wait going.
            Until(() => Scenes.Get<GameObject>(escape, "panel").activeSelf && int.TryParse(Scenes.Get<TMPro.TMP_Text>(escape, "timerText").text, out var seconds) && seconds > 0, 3);

            var freezingFlash = Scenes.Get<UnityEngine.UI.Image>(Object.FindObjectOfType<FreezingFlashMonitor>(), "flashImage");
            // Alpha is 0 before the freeze and between 0.1 and 0.99 a second after it, so the
            // flash is partly faded in, neither clear nor full.
            Assert.Equal(0f, freezingFlash.color.a);
            Host.Run(() => monster.CharacterLocomotion.GetAbility<ElteVan.Mimicry.Character.Abilities.Freezing>().Freeze());
            Host.Wait(1);
            Assert.InRange(freezingFlash.color.a, 0.1f, 0.99f);
        }

        [Fact]
        public void G47_RatedVictoryThenStatisticsListThePlayersFillTheChestBarAndLoadTheMenu()
        {
            // Signs in with the custom id me and creates the account; both callbacks ignore their
            // results.
            Host.Run(() => PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest { CustomId = "me", CreateAccount = true }, _ => { }, _ => { }));
            StartMatch(GameMode.Default, SceneType.PolarBase, 1);
            UntilPhase(GamePhase.Tasks);
            // The local player must be the monster, so killing it gives the humans the win checked
            // next.
            Until(() => PhotonNetwork.LocalPlayer.IsMonster());
            Host.Run(() => PhotonNetwork.LocalPlayer.Kill(null));
            UntilShown("VictoryScreen/rateMatchText");
            Assert.Contains("VictoryScreen/message \"Victory/winHuman\"", Host.Screen());
            Assert.Contains("VictoryScreen/reasonText \"Victory/monstersDeadString\"", Host.Screen());
            Host.Execute("click VictoryScreen/positiveRateButton");
            // The positive rate button records a rating of 1 on the local player.
            Assert.True(PhotonNetwork.LocalPlayer.TryGetGameRating(out var rating) && rating == 1);

            // The rows wait a second of the real clock: the frames follow it meanwhile.
            UntilShown("StatisticsScreen/timerText");
            Host.FixedStep = false;
            UntilShown("StatisticsScreen/cell4/playerName \"Bot3\"");
            // The last match's reward holds the chest bar, whose top is the Gold chest's XP plus 400.
            var chest = Scenes.Get<NewGameChest>(Object.FindObjectOfType<StatisticsScreen>(), "newChest");
            // The bar's top must reach 1400 while the chest's full panel stays hidden.
            Until(() => chest.slider.maxValue == 1400);
            Assert.False(chest.fullPanel.activeSelf);
            Host.FixedStep = true;
            UntilShown("teamMenu/");
        }
    
        [Fact]
        public void G46_HudCountsTheInventoryPausesMutesReportsOpensTheMapChatsAndLeaves()
        {
            Host.Run(() => PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest { CustomId = "me", CreateAccount = true }, _ => { }, _ => { }));
            StartHost();
            // Eve is the name that the HUD and the chat lines below must show.
            Await(() => ElteVan.Mimicry.User.UserService.SetDisplayName("Eve"));
            OpenMatch(GameMode.Default, SceneType.PolarBase, 1, 4);
            UntilPhase(GamePhase.Tasks);
            UntilShown("PlayerName \"Eve\"");
            var local = Spawn.GetLocalCharacter();
            var pickup = Object.FindObjectsOfType<WeaponHolder>().First(holder => holder.IsActiveWeapon).GetComponentInChildren<ItemPickupBase>();
            // The pickup is done directly into the player's inventory rather than by Action; the
            // first inventory cell must then count 1.
            Host.Run(() => pickup.DoItemPickup(local.GameObject, local.GameObject.GetComponent<InventoryBase>(), 0, true, true));
            UntilShown("Inventory/cell0/countText \"1\"");

            Host.Execute("press Pause");
            // Bot0 is in the second player cell, the one muted, befriended and reported next.
            UntilShown("pauseMenu/playerCell1/playerNameText \"Bot0\"");
            // The pause turns the gameplay input off: the monster form's key does nothing.
            Host.Execute("press MonsterForm");
            // The pause menu is still open here.
            Assert.False(local.CharacterLocomotion.GetAbility<ElteVan.Mimicry.Character.Abilities.MonsterForm>().IsActive);
            Host.Execute("click pauseMenu/playerCell1/muteButton");
            Assert.True(GameManager.Instance.VoiceManager.IsMuted(Spawn.GetBots()[0]));
            Host.Execute("click pauseMenu/playerCell1/addFriendButton");
            Host.Execute("click pauseMenu/playerCell1/reportButton");
            Host.Execute("toggle reportAlert/AbuseOption/toggle");
            Host.Execute("click reportAlert/reportButton");
            UntilShown("Notification/messageText \"userReported\"");
            // After the report, the cell shows 1/3 reports and no longer offers add friend.
            UntilShown("pauseMenu/playerCell1/reportText \"1/3\"");
            Assert.DoesNotContain("playerCell1/addFriendButton", Host.Screen());
            Host.Execute("click pauseMenu/settingsButton");
            UntilShown("settingsMenu/general/mapperButton [button]");
            Host.Execute("click settingsMenu/general/mapperButton");
            UntilShown("mapperHandler/buttonB [button]");
            Host.Execute("click mapperHandler/buttonB");
            Host.Wait(1);
            Host.Execute("drag elementsParent/useButton -300 100 1 2");
            Host.Execute("click mapperHandler/save");
            var use = GameHost.Find("Controls/useButton").transform;
            // The saved layout moves the in-game use button, which must settle within one unit of
            // 1400, 300.
            Until(() => Vector3.Distance(use.position, new Vector3(1400, 300, 0)) < 1, 5);
            Host.Execute("click settingsMenu/mapperBackButton");
            Host.Execute("click settingsMenu/backButton");
            Until(() => !Host.Screen().Contains("settingsMenu/"), 2);

            Host.Execute("click pauseMenu/resumeButton");
            Host.Wait(0.2f);
            Host.Execute("press TaskPanel");
            // The task panel slides until its anchored x is exactly -300.
            Until(() => GameHost.Find("TaskPanelMove").GetComponent<RectTransform>().anchoredPosition.x == -300, 2);
            Host.Execute("press Map");
            UntilShown("mapMenu/backButton");
            var minimap = Object.FindObjectOfType<ElteVan.Mimicry.Game.Map.MinimapController>();
            // The map camera is enabled only while the map menu is open.
            Assert.True(Scenes.Get<Camera>(minimap, "mapCamera").enabled);
            Host.Execute("click mapMenu/backButton");
            Host.Wait(0.2f);
            Assert.False(Scenes.Get<Camera>(minimap, "mapCamera").enabled);
            Host.Execute("press QuickCommands");
            Host.Wait(0.1f);
            Host.Execute("type quickCommandsList/inputField hello all");
            Host.Execute("click quickCommandsList/sendButton");
            // A typed message goes out under the display name.
            UntilShown("quickCommandsPanelSteam/messagePanel \"Eve: hello all\"");
            Host.Execute("press QuickCommands");
            Host.Wait(0.1f);
            Host.Execute("press Alpha2");
            // Alpha2 sends a quick command, shown as Eve: Follow me.
            UntilShown("Eve: Follow me\"");

            Host.Execute("press Pause");
            UntilShown("pauseMenu/leaveButton");
            Host.Execute("click pauseMenu/leaveButton");
            Host.Execute("click pauseMenu/leaveConfirmation/positiveButton");
            Until(() => !PhotonNetwork.InRoom);
        }
    
        [Fact]
        public void G45_GroupDataKicksTheReportedBotAndTheLocalPlayerWhoLeavesForTheMenu()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 1);
            UntilPhase(GamePhase.Tasks);
            var reports = GameManager.Instance.ReportManager;
            var local = PhotonNetwork.LocalPlayer.UserId;
            // Other clients, each signed in, report the bot and the local player, then signal the room as Report does; the third reporter kicks.
            foreach (var other in new[] { "Ann", "Bob", "Cid" })
            {
                Host.Wait(1);
                Assert.True(PhotonNetwork.InRoom);
                // Each login switches the PlayFab identity that the next reports come from.
                Await(() => ElteVan.Mimicry.User.PlayFab.PlayFabClientAPIAsync.LoginWithCustomID(other, true));
                Await(() => ElteVan.Mimicry.User.PlayFab.PlayFabFunctions.ReportUser("bot0", ElteVan.Mimicry.UI.Menus.Components.ReportReason.Cheating, ""));
                Await(() => ElteVan.Mimicry.User.PlayFab.PlayFabFunctions.ReportUser(local, ElteVan.Mimicry.UI.Menus.Components.ReportReason.Abuse, ""));
                Host.Run(() => reports.photonView.RPC("UpdateGroupData", RpcTarget.All));
            }
            Until(() => !PhotonNetwork.InRoom);
            // The kick removes bot0 and marks the match room as kicked, and the player then sees
            // userBlocked.
            Assert.DoesNotContain(Spawn.GetBots(), bot => bot.Id == "bot0");
            Assert.True(reports.IsKickedRoom("match"));
            UntilShown("userBlocked\"");
        }

        [Fact]
        public void G45_PlayerNotLoadedWhenTheLootEndsLeavesForTheMenuWhileTheOthersPlayOn()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 1, 4, "Ann");
            // The room is kept before the player leaves, so the test can check afterwards that the
            // others played on.
            var room = Room;
            Until(() => PhotonNetwork.LocalPlayer.IsGameLoaded());
            Host.Run(() => SceneSingleton<ElteVan.Mimicry.Utility.Timer.TimerManager>.Instance.RestartTimer("LootPhase", 2));
            // The local player is marked not loaded while the loot phase, shortened to 2, runs
            // out.
            Host.Run(() => PhotonNetwork.LocalPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable().SetGameLoaded(false)));
            UntilShown("userBlockedTimeout");
            Assert.False(PhotonNetwork.InRoom);
            Assert.True(room.IsGamePhase(GamePhase.Tasks));
            // Ann must be master once the local player has gone.
            Assert.Equal("Ann", room.GetPlayer(room.MasterClientId).NickName);
        }
    }
}
