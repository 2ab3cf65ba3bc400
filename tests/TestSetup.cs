using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ExitGames.Client.Photon;
using Host;
using Photon.Pun;
using Photon.Realtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts each test on a fresh engine with an empty data folder, stepping the clock without
    /// waiting. The folder's path stays the same in the process, as the engine's does.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "host-test-" + Environment.ProcessId);
        protected readonly GameHost Host;

        protected EngineTest()
        {
            Empty();
            Host = new GameHost(DataFolder) { FixedStep = true };
        }

        public void Dispose()
        {
            UnityEngine.FrameLoop.Reset();
            Empty();
        }

        /// <summary>
        /// Runs frames until the condition holds, for up to the given seconds of game time; work that
        /// waits on the real clock (Task.Delay) gets as many real seconds.
        /// </summary>
        protected void Until(Func<bool> condition, double seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            for (var frames = 0; !condition(); frames++)
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds || frames < seconds / GameHost.FrameSeconds, "timed out; screen:\n" + Host.Screen());
                Host.Frame();
                Thread.Sleep(1);
            }
        }

        protected void UntilShown(string text, double seconds = 60) => Until(() => Host.Screen().Contains(text), seconds);

        protected string Log(Action action)
        {
            var previous = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Host.Run(action);
            }
            finally
            {
                Console.SetOut(previous);
            }
            return log.ToString();
        }

        /// <summary>
        /// Runs the call on the frame loop and runs frames until its task ends.
        /// </summary>
        protected T Await<T>(Func<Task<T>> call)
        {
            Task<T> task = null;
            Host.Run(() => task = call());
            Until(() => task.IsCompleted);
            return task.GetAwaiter().GetResult();
        }

        protected void Await(Func<Task> call) => Await(async () =>
        {
            await call();
            return true;
        });

        /// <summary>
        /// Starts the game, connects the Photon stand-in, creates a room as master with the
        /// properties MatchmakingController sets, and starts the match as TeamMenu's master does.
        /// </summary>
        protected void StartMatch(GameMode mode, SceneType map, int roundCount = 3, int bots = 4, params string[] others)
        {
            StartHost();
            OpenMatch(mode, map, roundCount, bots, others);
        }

        /// <summary>
        /// StartMatch's steps after the game's start, for a test that signs in first.
        /// </summary>
        protected void OpenMatch(GameMode mode, SceneType map, int roundCount, int bots, params string[] others)
        {
            // The remote config as the sign-in starts it (AuthCallbacksMenu), for the bots' switches.
            Host.Run(() => SceneSingleton<ElteVan.Mimicry.User.RemoteConfig.RemoteConfigManager>.Instance.Init());
            Host.Run(() => PhotonNetwork.ConnectUsingSettings());
            Until(() => PhotonNetwork.NetworkClientState is ClientState.ConnectedToMasterServer or ClientState.JoinedLobby);
            Host.Run(() => PhotonNetwork.CreateRoom("match", new RoomOptions
            {
                MaxPlayers = 9,
                PlayerTtl = 10_000,
                CustomRoomProperties = new Hashtable().SetVersion(SemVer.currentVersion).SetMode(mode).SetGamePhase(GamePhase.None).SetMap(map).SetRoundCount(roundCount)
            }));
            Until(() => PhotonNetwork.InRoom);
            // The local look always holds a head, as the editor's save and the default look do.
            Host.Run(() => PhotonNetwork.LocalPlayer.SetHumanSkin(new ElteVan.Mimicry.Character.Skins.SkinData { head = "HeadMan", skins = new[] { "HeadMan" } }));
            Host.Run(() => PhotonNetwork.LocalPlayer.SetMonsterSkin(ElteVan.Mimicry.Character.Monsters.MonsterType.Strong));
            Until(() => PhotonNetwork.LocalPlayer.GetHumanSkin() != null);
            foreach (var nickName in others)
            {
                JoinOther(nickName);
            }
            Host.Run(() => new UnityEngine.GameObject("SpawnManager").AddComponent<SpawnManager>());
            var roster = (System.Collections.Generic.Dictionary<string, BotInfo>)typeof(SpawnManager).GetField("m_Bots", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            roster.Clear();
            for (var i = 0; i < bots; i++)
            {
                roster["bot" + i] = new BotInfo { Id = "bot" + i, NickName = "Bot" + i, Flag = "ru", Level = 3, Skin = new ElteVan.Mimicry.Character.Skins.SkinData() };
            }
            Host.Run(() => GameManager.Instance.StartMatch());
        }

        /// <summary>
        /// Puts another client's player in the current room, as the server does when that client
        /// joins, with the skin its team menu sets. The master then spawns its character as a
        /// remote one; what that client sends later, the test sends in its name.
        /// </summary>
        protected void JoinOther(string nickName)
        {
            var room = PhotonNetwork.CurrentRoom;
            var player = new Player(room.Players.Keys.Max() + 1, nickName, false);
            typeof(Player).GetProperty(nameof(Player.UserId)).SetValue(player, nickName);
            room.Players[player.ActorNumber] = player;
            Host.Run(() => player.SetHumanSkin(new ElteVan.Mimicry.Character.Skins.SkinData()));
            Until(() => player.GetHumanSkin() != null);
        }

        /// <summary>
        /// The other clients' part of the match start: each marks its game loaded once the master
        /// has spawned its character, and the last one is the monster (the master's pick then
        /// keeps it). Returns when the tasks phase begins.
        /// </summary>
        protected void OthersLoad()
        {
            var others = PhotonNetwork.PlayerListOthers;
            Until(() => PhotonNetwork.LocalPlayer.IsGameLoaded() && others.All(player => SceneSingleton<SpawnManager>.Instance.GetCharacter(player) != null));
            Host.Run(() =>
            {
                foreach (var player in others)
                {
                    player.SetGameLoaded();
                }
                others.Last().SetMonster();
            });
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks), 60);
        }

        /// <summary>
        /// Marks as many tasks completed as the match needs for victory, as the players' progress reports them.
        /// </summary>
        protected void CompleteVictoryTasks()
        {
            var tasks = SceneSingleton<ElteVan.Mimicry.Game.Tasks.TaskManager>.Instance;
            Host.Run(() =>
            {
                foreach (var task in tasks.Tasks.Take(tasks.CurrentConfig.victoryTaskCount))
                {
                    task.state = ElteVan.Mimicry.Game.Tasks.GameTaskState.Completed;
                    SceneSingleton<ProgressManager>.Instance.OnTaskUpdate(SceneSingleton<SpawnManager>.Instance.GetLocalCharacter(), task);
                }
            });
        }

        /// <summary>
        /// The local player's character steps onto the object and the player presses the interact input.
        /// </summary>
        protected void InteractAt(UnityEngine.Component target)
        {
            Host.Run(() => SceneSingleton<SpawnManager>.Instance.GetLocalCharacter().CharacterLocomotion.SetPosition(target.transform.position));
            Host.Execute("press Action");
            Host.Wait(0.1f);
        }

        /// <summary>
        /// Starts the game in this process and waits for the sign-in screen.
        /// </summary>
        protected void StartHost()
        {
            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
        }

        /// <summary>
        /// Starts the game, signs in and buys levels of a human skill in the upgrade menu, by the console's input.
        /// </summary>
        protected void StartHostWithSkill(string skill, int levels)
        {
            StartHost();
            foreach (var line in MenuTests.SignedIn.Append("click characterMenu/upgradeButton").Concat(Enumerable.Range(1, levels).SelectMany(level => new[]
            {
                $"until HumanSkills/{skill}/price \"{level * 50}\"", $"click HumanSkills/{skill}/buyButton", "until UpgradeConfirmation/positiveButton",
                "click UpgradeConfirmation/positiveButton"
            })).Append($"until HumanSkills/{skill}/price \"{(levels + 1) * 50}\""))
            {
                Host.Execute(line);
            }
        }

        /// <summary>
        /// The scene registry is static game state that a new process starts without; tests that
        /// start the host in this process clear it first.
        /// </summary>
        protected static void ResetScenes()
        {
            var field = typeof(SceneManagerAsync).GetField("loadedScenes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
        }

        private static void Empty()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
            Directory.CreateDirectory(DataFolder);
        }
    }
}
