using System.Linq;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.Team;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// View id of the team chat's scene view (owner 0: the room).
        /// </summary>
        private const int TeamChatViewId = 901;

        /// <summary>
        /// The lobby's part of the menu scene: the map list, its spawn manager, the team screen's player cells, chat,
        /// report menu and popups, leave delay, region labels, map info and background, the play-with-friends
        /// alert and the map/mode cells; and the team-menu scene each map adds (its 3D room: nothing the code reads).
        /// </summary>
        private static void BuildLobby(GameObject canvas)
        {
            foreach (var map in Data.Maps())
            {
                SceneManager.RegisterBuilder(map.teamMenuScene.GetPrimarySceneName(), _ => new GameObject(map.teamMenuScene.ToString()));
            }
            BuildLobbyManagers(Object.FindObjectOfType<MatchmakingController>(true).transform.parent.gameObject, SkinManager.Instance);

            var prefabs = Object.FindObjectOfType<MatchmakingController>(true).transform.parent.Find("Prefabs");
            Get<Component>(Popup<TeamInviteAlert>(canvas, "teamInviteAlert"), "friendCellPrefab").transform.SetParent(prefabs, false);
            Get<Component>(canvas.GetComponentInChildren<FriendListMenu>(true), "cellPrefab").transform.SetParent(prefabs, false);
            Popup<FriendGiftAlert>(canvas, "friendGiftAlert");
            if (!canvas.GetComponentInChildren<AdRewardsAlert>(true))
            {
                Popup<AdRewardsAlert>(canvas, "AdRewardsAlert");
            }

            if (!canvas.GetComponent<Canvas>())
            {
                canvas.AddComponent<Canvas>();
            }
            var team = canvas.GetComponentInChildren<TeamMenu>(true);
            var cells = new PlayerCell[9];
            for (var i = 0; i < cells.Length; i++)
            {
                cells[i] = Child(team.gameObject, "playerCell" + i).AddComponent<PlayerCell>();
                Get<Button>(cells[i], "soundButton").gameObject.AddComponent<Image>();
            }
            Set(team, "playerCells", cells);
            var chat = Child(team.gameObject, "teamChat");
            chat.AddComponent<PhotonView>().ViewID = TeamChatViewId;
            chat.AddComponent<TeamChat>();
            Child(team.gameObject, "chatPanel").AddComponent<ChatPanel>();
            var report = Popup<ReportMenu>(team.gameObject, "reportAlert");
            Set(team, "reportAlert", report.GetComponent<Alert>());
            Get<Component>(report, "playerItemPrefab").transform.SetParent(prefabs, false);
            Set(report, "reasonOptions", new[] { ReportReason.Inactivity, ReportReason.Abuse }.Select(reason =>
            {
                var option = Child(report.gameObject, reason + "Option").AddComponent<ReportReasonOption>();
                option.reason = reason;
                return option;
            }).ToArray());
            var leave = Child(team.gameObject, "leaveConfirmation");
            leave.SetActive(false);
            Set(team, "leaveConfirmation", leave.AddComponent<Confirmation>());
            // The leave button waits out the remote config's delay in a fuller room.
            var confirmLeave = Get<Button>(leave.GetComponent<Confirmation>(), "positiveButton");
            var leaveText = Child(confirmLeave.gameObject, "text");
            var leaveDelay = leave.AddComponent<LeaveConfirmDelay>();
            Set(leaveDelay, "confirmButton", confirmLeave);
            Set(leaveDelay, "buttonText", leaveText.AddComponent<TMPro.TextMeshProUGUI>());
            Set(leaveDelay, "buttonTerm", leaveText.AddComponent<I2.Loc.Localize>().Also(term => term.mTerm = "leave"));
            MenuBar(team);
            var mapInfo = Child(team.gameObject, "mapInfoButton").AddComponent<MapInfoButton>();
            Set(mapInfo, "mapInfoAlert", Popup<Alert>(team.gameObject, "mapInfoAlert"));
            Get<I2.Loc.Localize>(mapInfo, "mapNameText").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            Get<I2.Loc.Localize>(mapInfo, "modeNameText").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            Set(Get<GameObject>(team, "backgroundTeamMenu").AddComponent<MapBackgroundController>(), "images",
                MapExtension.scenes.Select(map => new MapBackgroundImage { map = map, image = new Sprite { name = map.ToString() } }).ToArray());
            Get<StartMatchTimer>(team, "startMatchTimer").gameObject.SetActive(false);
            var training = Get<GameObject>(team, "firstOpenTraining");
            Get<Button>(team, "firstOpenReadyButton").transform.SetParent(training.transform, false);
            training.SetActive(false);
            var window = Get<GameObject>(chat.GetComponent<TeamChat>(), "window");
            foreach (var part in new[] { "inputField", "content", "sendButton", "closeButton", "overlayButton" })
            {
                Get<Component>(chat.GetComponent<TeamChat>(), part).transform.SetParent(window.transform, false);
            }
            window.SetActive(false);

            var character = canvas.GetComponentInChildren<CharacterMenu>(true);
            var age = Popup<AgeConfirmation>(character.gameObject, "ageSelectAlert");
            (Get<Slider>(age, "ageSlider").minValue, Get<Slider>(age, "ageSlider").maxValue) = (6, 18);
            Set(character, "ageSelectAlert", age.GetComponent<Alert>());
            Set(character, "playWithFriendsAlert", Popup<PlayWithFriendsMenu>(character.gameObject, "playWithFriendsAlert").GetComponent<Alert>());

            var selectMap = canvas.GetComponentInChildren<SelectMapMenu>(true);
            foreach (var map in MapExtension.scenes)
            {
                MapModeCell(selectMap.gameObject, map, GameMode.Default);
            }
            MapModeCell(selectMap.gameObject, SceneType.PolarBase, GameMode.Deathmatch);
            Set(selectMap, "mapInfoAlert", Popup<Alert>(selectMap.gameObject, "mapInfoAlert"));
        }

        private static void MapModeCell(GameObject parent, SceneType map, GameMode mode)
        {
            var cell = Child(parent, $"{mode}{map}Cell").AddComponent<MapModeCell>();
            (cell.map, cell.mode) = (map, mode);
        }

        /// <summary>
        /// The lobby's spawn manager (characters side by side at one spot, the bot prefabs and
        /// names, its character camera), beside the menu scene's other managers.
        /// </summary>
        private static void BuildLobbyManagers(GameObject managers, SkinManager skins)
        {
            var prefabs = Child(managers, "Prefabs");
            prefabs.SetActive(false);
            var camera = Child(managers, "CharacterCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<ElteVan.Mimicry.Character.Camera.CharacterCamera>();
            var spawn = Child(managers, "SpawnManager").AddComponent<SpawnManager>();
            Set(spawn, "m_Mode", SpawnManager.SpawnMode.FixedLocation);
            Set(spawn, "characters", new[] { LobbyCharacter(prefabs, "Character", skins) });
            Set(spawn, "botCharacter", LobbyCharacter(prefabs, "Bot", skins));
            Set(spawn, "botCharacterDeathmatch", LobbyCharacter(prefabs, "BotDeathmatch", skins));
            Set(spawn, "botNicks", "Alex\nSam\nRobin\nKim\nMax\nLee\nJo\nAsh");
            Set(spawn, "botFlags", new[] { new Sprite { name = "us" } });
            Set(Child(managers, "GameModeManager").AddComponent<GameModeManager>(), "infos", Data.Modes());
        }

        /// <summary>
        /// A character for the lobby's cells: its view, its voice and a skin controller with a slot for each
        /// category of the wardrobe.
        /// </summary>
        private static GameObject LobbyCharacter(GameObject prefabs, string name, SkinManager skins)
        {
            var character = Child(prefabs, name);
            character.AddComponent<PhotonView>();
            var voice = Child(character, "Voice");
            voice.AddComponent<AudioSource>();
            voice.AddComponent<Photon.Voice.Unity.Speaker>();
            SkinSlots(character, skins);
            return character;
        }

        /// <summary>
        /// The character's skin controller with a slot for each category of the wardrobe (its default item the
        /// wardrobe's default of that category; the head and what a suit replaces required) and a piece for each item.
        /// </summary>
        private static SkinController SkinSlots(GameObject character, SkinManager skins)
        {
            var controller = Child(character, "Skin").AddComponent<SkinController>();
            Get<SkinHandler>(controller, "skinHandler").skinConfigs = Data.ClothingCategories(skins).Append(skins.HeadCategory).Append(skins.HairCategory)
                .Distinct().Select(category => new SkinConfig
                {
                    category = category, defaultItem = skins.DefaultSkins.FirstOrDefault(item => item.category == category),
                    isRequired = new[] { skins.HeadCategory, skins.BodyCategory, skins.LegsCategory, skins.FootCategory }.Contains(category),
                    skins = new ElteVan.Mimicry.Character.Skins.Items.SkinBase[0]
                }).ToArray();
            Pieces(controller, skins);
            return controller;
        }

        /// <summary>
        /// A hidden popup of its own: an Alert with the given component beside it.
        /// </summary>
        private static T Popup<T>(GameObject parent, string name) where T : Component
        {
            var go = Child(parent, name);
            go.SetActive(false);
            var alert = go.AddComponent<Alert>();
            return alert as T ?? go.AddComponent<T>();
        }
    }
}
