using System.Linq;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.Team;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// View ids of the scene objects that send RPCs (owner 0: the room).
        /// </summary>
        private const int TeamChatViewId = 901, TimerManagerViewId = 902;

        /// <summary>
        /// The lobby's part of the menu scene: the map list, the team screen's player cells, chat,
        /// report menu and popups, the play-with-friends alert and the map/mode cells; and the
        /// team-menu scenes each map adds.
        /// </summary>
        private static void BuildLobby(GameObject canvas)
        {
            foreach (var map in Data.Maps())
            {
                SceneManager.RegisterBuilder(map.teamMenuScene.GetPrimarySceneName(), _ => BuildTeamScene());
            }
            var levelManager = GameManager.Instance.LevelManager;
            if (Get<MapInfo[]>(levelManager, "maps").Length == 0)
            {
                Set(levelManager, "maps", Data.Maps());
            }
            var skins = Object.FindObjectOfType<SkinManager>(true);
            if (!skins.Skins.Any())
            {
                skins.Skins.AddRange(Data.BotSkins(skins.SuitCategory));
            }

            Popup<TeamInviteAlert>(canvas, "teamInviteAlert");
            Popup<FriendGiftAlert>(canvas, "friendGiftAlert");

            var team = canvas.GetComponentInChildren<TeamMenu>(true);
            var cells = new PlayerCell[9];
            for (var i = 0; i < cells.Length; i++)
            {
                cells[i] = Child(team.gameObject, "playerCell" + i).AddComponent<PlayerCell>();
            }
            Set(team, "playerCells", cells);
            var chat = Child(team.gameObject, "teamChat");
            chat.AddComponent<PhotonView>().ViewID = TeamChatViewId;
            chat.AddComponent<TeamChat>();
            Child(team.gameObject, "chatPanel").AddComponent<ChatPanel>();
            var report = Get<Alert>(team, "reportAlert");
            report.gameObject.AddComponent<ReportMenu>();
            foreach (var hidden in new Component[] { report, Get<Confirmation>(team, "leaveConfirmation"), Get<StartMatchTimer>(team, "startMatchTimer") })
            {
                hidden.gameObject.SetActive(false);
            }
            Get<GameObject>(team, "firstOpenTraining").SetActive(false);
            Get<GameObject>(chat.GetComponent<TeamChat>(), "window").SetActive(false);

            var character = canvas.GetComponentInChildren<CharacterMenu>(true);
            var friends = Get<Alert>(character, "playWithFriendsAlert");
            friends.gameObject.AddComponent<PlayWithFriendsMenu>();
            friends.gameObject.SetActive(false);

            var selectMap = canvas.GetComponentInChildren<SelectMapMenu>(true);
            foreach (var map in MapExtension.scenes)
            {
                MapModeCell(selectMap.gameObject, map, GameMode.Default);
            }
            MapModeCell(selectMap.gameObject, SceneType.PolarBase, GameMode.Deathmatch);
            Get<Alert>(selectMap, "mapInfoAlert").gameObject.SetActive(false);
        }

        private static void MapModeCell(GameObject parent, SceneType map, GameMode mode)
        {
            var cell = Child(parent, $"{mode}{map}Cell").AddComponent<MapModeCell>();
            (cell.map, cell.mode) = (map, mode);
            cell.toggle = Child(cell.gameObject, "toggle").AddComponent<Toggle>();
            cell.infoButton = Child(cell.gameObject, "infoButton").AddComponent<Button>();
        }

        /// <summary>
        /// A team-menu scene: the lobby's spawn manager (characters side by side at one spot, the
        /// bot prefabs and names) and the networked timers.
        /// </summary>
        private static void BuildTeamScene()
        {
            var managers = Root("TeamManagers");
            var prefabs = Child(managers, "Prefabs");
            prefabs.SetActive(false);
            var timers = Child(managers, "TimerManager");
            timers.AddComponent<PhotonView>().ViewID = TimerManagerViewId;
            timers.AddComponent<TimerManager>();
            var spawn = Child(managers, "SpawnManager").AddComponent<SpawnManager>();
            Set(spawn, "m_Mode", SpawnManager.SpawnMode.FixedLocation);
            Set(spawn, "characters", new[] { LobbyCharacter(prefabs, "Character") });
            Set(spawn, "botCharacter", LobbyCharacter(prefabs, "Bot"));
            Set(spawn, "botCharacterDeathmatch", LobbyCharacter(prefabs, "BotDeathmatch"));
            Set(spawn, "botNicks", "Alex\nSam\nRobin\nKim\nMax\nLee\nJo\nAsh");
            Set(spawn, "botFlags", new[] { new Sprite { name = "us" } });
            managers.SetActive(true);
        }

        private static GameObject LobbyCharacter(GameObject prefabs, string name)
        {
            var character = Child(prefabs, name);
            character.AddComponent<PhotonView>();
            Child(character, "Skin").AddComponent<SkinController>();
            return character;
        }

        private static T Popup<T>(GameObject canvas, string name) where T : Component
        {
            var go = Child(canvas, name);
            go.SetActive(false);
            go.AddComponent<Alert>();
            return go.AddComponent<T>();
        }

        private static T Get<T>(object owner, string field) where T : class
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
            var type = owner.GetType();
            while (type.GetField(field, flags) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(field, flags).GetValue(owner);
        }
    }
}
