using System.Threading.Tasks;
using ElteVan.Mimicry;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class LobbyTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public LobbyTests(ITestOutputHelper output) => this.output = output;

        [Fact]
        public void Explore()
        {
            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            Task login = null;
            Host.Run(() => login = UserService.LoginGuest());
            Until(() => login.IsCompleted);
            Host.Run(() => SceneSingleton<RemoteConfigManager>.Instance.Init());
            Host.Run(() => ElteVan.Mimicry.Character.Skins.SkinManager.Instance.CurrentSkin = ElteVan.Mimicry.Character.Skins.SkinManager.Instance.GetRandomSkinData());
            PhotonNetwork.ConnectUsingSettings();
            Until(() => PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer);
            PhotonNetwork.LocalPlayer.NickName = "Me";
            PhotonNetwork.CreateRoom("abcde", new RoomOptions { MaxPlayers = 9, CustomRoomProperties = new Hashtable().SetMap(SceneType.School).SetMode(GameMode.Default).SetVersion(SemVer.currentVersion) });
            Until(() => PhotonNetwork.InRoom);
            Host.Run(() => Object.FindObjectOfType<Router>().Clear("/team"));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 25) { Host.Frame(); System.Threading.Thread.Sleep(1); }
            output.WriteLine(Host.Screen());
        }

        private static void ResetScenes()
        {
            var field = typeof(SceneManagerAsync).GetField("loadedScenes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
        }
    }
}
