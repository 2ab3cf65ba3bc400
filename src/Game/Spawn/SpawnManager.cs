/*
 * Places, creates and tracks player and bot characters for a Photon room, with the master client
 * as the only one that chooses positions and allocates view IDs. The master instantiates
 * characters locally, then packs their pose, view ID and identity into flat object arrays. It
 * sends these with RaiseEvent to clients that report a loaded menu or game scene, and those
 * clients rebuild the characters in InstantiatePlayers and InstantiateBots. State is shared across
 * these methods: the compact m_Players array with its count and actor-number index, the
 * spawnedCharacters list used by every lookup, and the static m_Bots dictionary of bot records.
 * Player property changes start coroutines that wait for scene loading before spawning. Leaving
 * players are destroyed and compacted out, and inactive ones keep their last pose until a timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Character.Camera;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Addressables;
using ElteVan.Mimicry.Utility.Extensions;
using ExitGames.Client.Photon;
using JetBrains.Annotations;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.AI;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Object = UnityEngine.Object;
using EventHandler = Opsive.Shared.Events.EventHandler;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Opsive.UltimateCharacterController.Character.Abilities;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Character.PhotonSync;
using UnityEngine.Serialization;

namespace ElteVan.Mimicry.Game.Spawn
{
  /// <summary>
  /// Scene singleton that receives raw Photon events through IOnEventCallback and overrides PUN
  /// room callbacks; Reset from IResettable clears local tracking and destroys characters but
  /// leaves m_Bots and m_InactivePlayers as they are.
  /// </summary>
  public class SpawnManager : SceneSingleton<SpawnManager>, IOnEventCallback, IResettable
  {
    /// <summary>
    /// FixedLocation places characters at m_SpawnLocation plus m_SpawnLocationOffset times the
    /// current character count; SpawnPoint asks SpawnPointManager for a placement in
    /// m_SpawnPointGrouping.
    /// </summary>
    public enum SpawnMode
    {
      FixedLocation,
      SpawnPoint
    }

    private LevelManager LevelManager => Singleton<GameManager>.Instance.LevelManager;

    private RemoteConfigManager RemoteConfig => SceneSingleton<RemoteConfigManager>.Instance;

    /// <summary>
    /// Chooses between the menu and game flags when marking instantiation, and selects the bot
    /// prefab in InstantiateBots.
    /// </summary>
    private bool IsMenuScene => LevelManager.CurrentScene == SceneType.Menu;

    /// <summary>
    /// The offset to apply to the spawn position multiplied by the number of characters within the room.
    /// </summary>
    [Tooltip("The offset to apply to the spawn position multiplied by the number of characters within the room.")]
    [SerializeField] protected Vector3 m_SpawnLocationOffset = new Vector3(2, 0, 0);

    /// <summary>
    /// The grouping index to use when spawning to a spawn point. A value of -1 will ignore the grouping value.
    /// </summary>
    [Tooltip("The grouping index to use when spawning to a spawn point. A value of -1 will ignore the grouping value.")]
    [SerializeField] protected int m_SpawnPointGrouping = -1;

    /// <summary>
    /// A reference to the characters that PUN can spawn.
    /// </summary>
    [Tooltip("A reference to the characters that PUN can spawn.")]
    [SerializeField] private GameObject[] characters;

    /// <summary>
    /// Main camera for a local character.
    /// </summary>
    [Tooltip("Main camera for a local character.")]
    [SerializeField] private CharacterCamera characterCamera;

    public CharacterCamera CharacterCamera => characterCamera;

    /// <summary>
    /// Specifies the location that the character should spawn.
    /// </summary>
    [Tooltip("Specifies the location that the character should spawn.")]
    [SerializeField] protected SpawnMode m_Mode;

    /// <summary>
    /// The position the character should spawn if the SpawnMode is set to FixedLocation.
    /// </summary>
    [Tooltip("The position the character should spawn if the SpawnMode is set to FixedLocation.")]
    [SerializeField] protected Transform m_SpawnLocation;

    /// <summary>
    /// The amount of time it takes until an inactive player is removed from the room.
    /// </summary>
    [Tooltip("The amount of time it takes until an inactive player is removed from the room.")]
    [SerializeField] protected float m_InactiveTimeout = 60f;

    [Header("Bot settings")]
    [SerializeField] private GameObject botCharacter;
    [SerializeField] private GameObject botCharacterDeathmatch;
    [SerializeField, TextArea(10, 10)] private string botNicks;
    [SerializeField] private Sprite[] botFlags;

    /// <summary>
    /// Filled in Awake from botNicks, one entry per non-blank line; CreateBot draws nicknames from
    /// it that no known bot already uses.
    /// </summary>
    private string[] m_BotNicks;

    /// <summary>
    /// Only the first m_PlayerCount entries are valid, kept without gaps; each entry's position is
    /// recorded in m_ActorNumberByPhotonViewIndex under its owner's actor number.
    /// </summary>
    private global::Photon.Pun.PhotonView[] m_Players;
    private int m_PlayerCount = 0;
    /// <summary>
    /// Incremented for each bot instantiated here and decremented in RemoveBot, so it counts local
    /// bot objects, while BotCount counts records in m_Bots.
    /// </summary>
    private int m_BotCount;

    /// <summary>
    /// Both option objects are reused for every send; TargetActors is overwritten before each
    /// RaiseEvent.
    /// </summary>
    private SendOptions m_ReliableSendOption;
    private RaiseEventOptions m_RaiseEventOptions;
    /// <summary>
    /// Actor number to index in m_Players; AddPhotonView adds entries and OnPlayerLeftRoom rewrites
    /// them while shifting the array.
    /// </summary>
    private Dictionary<int, int> m_ActorNumberByPhotonViewIndex;
    /// <summary>
    /// Created on the first inactive leave; an entry is dropped when the player is spawned again or
    /// when its scheduled removal fires after m_InactiveTimeout.
    /// </summary>
    private Dictionary<Player, InactivePlayer> m_InactivePlayers;
    /// <summary>
    /// Objects per bot in packed payloads: position, rotation, view ID, id, nickname, flag, level
    /// and skin JSON; SpawnBot, SendBotInstantiation and InstantiateBots must all use this layout.
    /// </summary>
    private int m_BotDataCount = 8;

    private readonly Logger logger = Logger.Create<SpawnManager>(LogLevel.Trace);
    /// <summary>
    /// Every player and bot known locally; the GetCharacter lookups use SingleOrDefault, which
    /// throws if two entries match.
    /// </summary>
    private readonly List<SpawnedCharacter> spawnedCharacters = new();


    /// <summary>
    /// Last pose of a player who went inactive plus the handle of the scheduled removal, so
    /// SpawnPlayer can respawn them where they were and cancel the removal.
    /// </summary>
    private struct InactivePlayer
    {
      public int PlayerIndex;
      public Vector3 Position;
      public Quaternion Rotation;
      public ScheduledEventBase RemoveEvent;

      public InactivePlayer(int index, Vector3 position, Quaternion rotation, ScheduledEventBase removeEvent)
      {
        PlayerIndex = index;
        Position = position;
        Rotation = rotation;
        RemoveEvent = removeEvent;
      }
    }

    /// <summary>
    /// Sizes m_Players for the configured maximum; AddPhotonView grows it by one slot when more
    /// players arrive.
    /// </summary>
    private void Awake()
    {
      m_Players = new global::Photon.Pun.PhotonView[(int) Configuration.maxCharacterCount];
      m_ActorNumberByPhotonViewIndex = new Dictionary<int, int>();

      m_ReliableSendOption = new SendOptions { Reliability = true, };
      // Others is used because the sender has already instantiated its own copy; events are not
      // cached, so late clients get state through the targeted sends in SpawnPlayerInGame.
      m_RaiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.DoNotCache, Receivers = ReceiverGroup.Others };

      // RemoveEmptyEntries drops blank lines so they never become bot nicknames.
      m_BotNicks = botNicks.Split(new[]
              {
                      "\r\n", "\n"
              },
              StringSplitOptions.RemoveEmptyEntries);

    }

    /// <summary>
    /// Player entries get a new PlayerInfo wrapper and bot entries reuse their BotInfo; player must
    /// be non-null for SpawnType.Player and botInfo for bots, since each is dereferenced.
    /// CharacterAdded is dispatched after the list add, so listeners already see the character in
    /// GetCharacters.
    /// </summary>
    private void AddSpawnedCharacter(SpawnType type, GameObject character, [CanBeNull] Player player, [CanBeNull] BotInfo botInfo)
    {
      ICharacterInfo info;
      if (type == SpawnType.Player)
      {
        character.name = $"Player ({player.NickName})";
        info = new PlayerInfo(player);
      }
      else
      {
        character.name = $"Bot ({botInfo.NickName})";
        info = botInfo;
      }

      var spawnedCharacter = new SpawnedCharacter(info, character, player);
      spawnedCharacters.Add(spawnedCharacter);
      EventBus.Dispatch(new CharacterAdded(spawnedCharacter));
    }

    /// <summary>
    /// A null player finds nothing, because GetCharacter(Player) returns null for it; events are
    /// unregistered before the entry leaves the list.
    /// </summary>
    private void RemoveSpawnedCharacter([CanBeNull] global::Photon.Realtime.Player player)
    {
      if (spawnedCharacters.Any())
      {
        var spawnedCharacter = GetCharacter(player);
        if (spawnedCharacter != null)
        {
          spawnedCharacter.UnregisterEvents();
          spawnedCharacters.Remove(spawnedCharacter);
          EventBus.Dispatch(new CharacterRemoved(spawnedCharacter));
        }
      }
    }

    /// <summary>
    /// Master-side spawn pass: the local player first, then other active players, then bots. After
    /// that it broadcasts the full player list and then the bot list. Players already in
    /// spawnedCharacters are skipped, so repeated passes only add missing ones.
    /// </summary>
    private void SpawnPlayers(bool isMenu = false)
    {
      if (!isMenu)
      {
        // One grouping is drawn per pass, so every character spawned in this pass uses the same
        // set of spawn points.
        m_SpawnPointGrouping = SpawnPointManager.GetRandomGrouping();
      }

      // Ensure the local player is spawned first so that this client has the first actor number.
      if (!PlayerAlreadyExists(PhotonNetwork.LocalPlayer))
      {
        SpawnPlayer(PhotonNetwork.LocalPlayer);
      }

      foreach (Player player in PhotonNetworkExtension.ActivePlayersOthers)
      {
        if (!PlayerAlreadyExists(player))
        {
          SpawnPlayer(player);
        }
      }

      // Bots come after players so the trimming in SpawnBots sees the final m_PlayerCount.
      SpawnBots();

      // The whole current roster is sent, not just new characters; receivers skip view IDs they
      // already have.
      SendPlayerInstantiation(isMenu);
      SendBotInstantiation(isMenu);

      if (!isMenu)
      {
        // Clears busy marks only after all placements of the pass, so characters in one pass don't
        // take the same point.
        SpawnPointManager.ResetBusySpawnPoints();
      }
    }

    private bool PlayerAlreadyExists(Player player)
    {
      return GetCharacter(player) != null;
    }

    /// <summary>
    /// Returns at once on non-master clients. A player found in m_InactivePlayers gets back their
    /// stored pose and their removal timer is cancelled. Otherwise, in FixedLocation mode with
    /// offset (2,0,0), one player and two bots already present, the position becomes the location
    /// plus (6,0,0).
    /// </summary>
    private void SpawnPlayer(Player newPlayer)
    {
      if (!PhotonNetwork.IsMasterClient)
      {
        return;
      }

      var newPlayerInstantiation = true;
      var position = Vector3.zero;
      var rotation = Quaternion.identity;

      if (m_InactivePlayers != null && m_InactivePlayers.TryGetValue(newPlayer, out var inactive))
      {
        SchedulerBase.Cancel(inactive.RemoveEvent);
        m_InactivePlayers.Remove(newPlayer);
        position = inactive.Position;
        rotation = inactive.Rotation;
        newPlayerInstantiation = false;
      }

      if (newPlayerInstantiation)
      {
        if (m_Mode == SpawnMode.SpawnPoint)
        {
          GetSpawnPoint(ref position, ref rotation);
        }
        else
        {
          if (m_SpawnLocation != null)
          {
            position = m_SpawnLocation.position;
            rotation = m_SpawnLocation.rotation;
          }

          position += (m_PlayerCount + m_BotCount) * m_SpawnLocationOffset;
        }
      }

      // A stored view ID lets a returning player keep the same ID; -1 means none was stored yet.
      var viewId = newPlayer.GetCharacterViewID();
      if (viewId == -1)
      {
        //instantiated with the AllocateViewID i.e. PhotonNetwork.Instantiate is false.
        viewId = PhotonNetwork.AllocateViewID(newPlayer.ActorNumber);
        newPlayer.SetCharacterViewID(viewId);
      }

      // Only positive IDs are instantiated; the four-entry array matches the layout
      // InstantiatePlayers reads.
      if (viewId > 0)
      {
        object[] playerData =
            {position, rotation, viewId, newPlayer.ActorNumber};
        InstantiatePlayers(playerData);
      }
    }

    /// <summary>
    /// Trims m_Bots so players plus bots fit the maximum, then spawns recorded bots that have no
    /// character yet. With a maximum of 10, 7 players and 5 bots, newCount is 2 and the last two
    /// bots after ordering by Id are dropped. No per-bot event is sent, since SpawnPlayers
    /// broadcasts all bots afterwards.
    /// </summary>
    private void SpawnBots()
    {
      var newCount = m_PlayerCount + BotCount - (int) Configuration.maxCharacterCount;
      if (newCount > 0)
      {
        var toRemove = m_Bots.Values.OrderBy(info => info.Id).TakeLast(newCount).ToArray();
        foreach (var botInfo in toRemove)
        {
          m_Bots.Remove(botInfo.Id);
        }
      }

      foreach (var botInfo in m_Bots)
      {
        if (GetCharacter(botInfo.Key) == null)
        {
          SpawnBot(botInfo.Value, false);
        }
      }
    }

    public int BotCount => m_Bots.Count;

    /// <summary>
    /// Checks CanSpawnBot both before and after the awaited id request, because other players may
    /// fill slots meanwhile. Level comes from the integer Random.Range, so it falls between 3 and
    /// 19. The nickname is picked from those not used by any bot in m_Bots.
    /// </summary>
    public async Task CreateBot()
    {
      if (!CanSpawnBot() || !PhotonNetwork.CurrentRoom.IsVisible)
      {
        return;
      }

      var botId = await CreateBotId();

      var alreadyUsedNicks = m_Bots.Any() ? m_Bots.Select(x => x.Value.NickName).ToArray() : Array.Empty<string>();

      var botInfo = new BotInfo()
      {
        Id = botId,
        NickName = m_BotNicks.Except(alreadyUsedNicks).ToArray().Random(),
        Flag = botFlags.Random().name,
        Level = UnityEngine.Random.Range(3, 20),
        Skin = SkinManager.Instance.GetRandomSkinData()
      };

      //all slots may have been taken while waiting for create bot response
      if (CanSpawnBot())
      {
        SpawnBot(botInfo, true);
      }
    }

    /// <summary>
    /// The bot limit comes from remote config, chosen by mode; total characters must also stay
    /// below the maximum. With a maximum of 10, 6 active players and 3 bots, 9 &lt; 10, so one more
    /// is allowed if the config limit is above 3.
    /// </summary>
    private bool CanSpawnBot()
    {
      var maxBotCount = IsClassicMode() ? RemoteConfig.CurrentConfig.maxBotCount : RemoteConfig.CurrentConfig.maxBotDeathmatchCount;
      return PhotonNetwork.IsMasterClient && PhotonNetwork.InRoom &&
             BotCount < maxBotCount && (PhotonNetworkExtension.ActivePlayers.Length + BotCount) < (int) Configuration.maxCharacterCount;
    }

    /// <summary>
    /// When the caught error code comes back, it falls back to the first id from
    /// PlayFabFunctions.GetBots that m_Bots doesn't hold. If none is free, the original exception
    /// is rethrown with its stack.
    /// </summary>
    private async Task<string> CreateBotId()
    {
      try
      {
        return await PlayFabFunctions.CreateBot();
      }
      catch (PlayFabScriptExecutionException e) when ((int) e.ErrorCode == 1214 /*no free ids*/)
      {
        if ((await PlayFabFunctions.GetBots()).TryGetFirst(id => !m_Bots.ContainsKey(id), out var result))
        {
          return result;
        }

        throw;
      }
    }

    /// <summary>
    /// Uses the same placement rules as SpawnPlayer but never restores an inactive pose. The view
    /// ID is allocated for actor number 0, so it is not tied to any player. When
    /// sendBotInstantiation is true, TargetActors is cleared so event 160 reaches all other
    /// clients.
    /// </summary>
    private void SpawnBot(BotInfo botInfo, bool sendBotInstantiation)
    {
      var dataBot = new object[m_BotDataCount];
      var position = Vector3.zero;
      var rotation = Quaternion.identity;

      if (m_Mode == SpawnMode.SpawnPoint)
      {
        GetSpawnPoint(ref position, ref rotation);
      }
      else
      {
        if (m_SpawnLocation != null)
        {
          position = m_SpawnLocation.position;
          rotation = m_SpawnLocation.rotation;
        }

        position += (m_PlayerCount + m_BotCount) * m_SpawnLocationOffset;
      }

      var viewId = PhotonNetwork.AllocateViewID(0);

      var n = 0;
      dataBot[n++] = position;
      dataBot[n++] = rotation;
      dataBot[n++] = viewId;
      dataBot[n++] = botInfo.Id;
      dataBot[n++] = botInfo.NickName;
      dataBot[n++] = botInfo.Flag;
      dataBot[n++] = botInfo.Level;
      // Sent as a string; InstantiateBots reads it back with JsonUtility.FromJson, so
      // SkinData.ToString output and that parser must stay compatible.
      dataBot[n++] = botInfo.Skin.ToString();

      InstantiateBots(dataBot);

      if (sendBotInstantiation)
      {
        m_RaiseEventOptions.TargetActors = null;
        PhotonNetwork.RaiseEvent(160, dataBot, m_RaiseEventOptions, m_ReliableSendOption);
      }
    }

    /// <summary>
    /// Reads consecutive chunks of m_BotDataCount objects; a 16-object array holds 2 bots, the
    /// second starting at index 8. A chunk is skipped if its view ID already exists locally or its
    /// bot id is already spawned, so repeated broadcasts are harmless.
    /// </summary>
    private void InstantiateBots(object[] data)
    {
      for (var i = 0; i < data.Length / m_BotDataCount; i++)
      {
        var r_ChunkStart = i * m_BotDataCount;
        var n = 0;
        var position = (Vector3) data[i * m_BotDataCount + n++];
        var rotation = (Quaternion) data[r_ChunkStart + n++];
        var viewId = (int) data[r_ChunkStart + n++];
        var info = new BotInfo()
        {
          Id = (string) data[r_ChunkStart + n++],
          NickName = (string) data[r_ChunkStart + n++],
          Flag = (string) data[r_ChunkStart + n++],
          Level = (int) data[r_ChunkStart + n++],
          Skin = JsonUtility.FromJson<SkinData>((string) data[r_ChunkStart + n++])
        };

        if (PhotonNetwork.GetPhotonView(viewId) != null || GetCharacter(info.Id) != null)
        {
          continue;
        }


        // Classic mode and the menu use botCharacter; other modes use botCharacterDeathmatch.
        var characterInstance = Instantiate(IsClassicMode() || IsMenuScene ? botCharacter : botCharacterDeathmatch, position, rotation);

        var photonView = characterInstance.GetCachedComponent<PhotonView>();
        // The view ID from the payload is assigned before the bot is announced, so all clients
        // address the same bot by the same ID.
        photonView.ViewID = viewId;

        m_BotCount++;
        if (!m_Bots.ContainsKey(info.Id))
        {
          m_Bots.Add(info.Id, info);
        }

        //init skin
        characterInstance.GetComponentInChildren<SkinController>().Init(info.Skin);

        //character become visible in the map only when bot components initialized to avoid mismatch between characters and bots in menu leaderboard
        EventBus.Dispatch(new BotEnteredRoom(info.Id));
        AddSpawnedCharacter(SpawnType.Bot, characterInstance, null, info);
      }

      // On non-master clients, m_Bots records with no matching spawned bot are dropped after
      // applying the master's data. This only happens when records outnumber spawned bots.
      if (!PhotonNetwork.IsMasterClient)
      {
        var characters = GetBots();
        if (m_Bots.Count > characters.Count)
        {
          //remove bots that do not exist on the master client
          var botIds = characters.Select(x => x.Id).ToArray();
          var toRemove = m_Bots.Where(x => !botIds.Contains(x.Key)).ToArray();
          foreach (var bot in toRemove)
          {
            m_Bots.Remove(bot.Key);
          }
        }
      }

      //update bot components only after all bots are added
      UpdateBotComponents();
    }

    /// <summary>
    /// Removes one bot locally: events, list entry, game object, record and counter. Only the
    /// master in a room also asks PlayFab to release the bot id. BotLeftRoom is dispatched last.
    /// </summary>
    public void RemoveBot(SpawnedCharacter bot)
    {
      bot.UnregisterEvents();
      spawnedCharacters.Remove(bot);
      Destroy(bot.GameObject);
      m_Bots.Remove(bot.Info.Id);
      m_BotCount--;

      if (PhotonNetwork.IsMasterClient && PhotonNetwork.InRoom)
      {
        PlayFabFunctions.RemoveBot(bot.Id);
      }

      EventBus.Dispatch(new BotLeftRoom(bot.Id));
    }

    /// <summary>
    /// Each call draws independently from the characters array.
    /// </summary>
    private GameObject GetCharacterPrefab() { return characters.Random(); }

    /// <summary>
    /// Appends at m_PlayerCount, growing the array by one when full. Dictionary.Add throws if the
    /// owner's actor number is already indexed.
    /// </summary>
    private void AddPhotonView(global::Photon.Pun.PhotonView photonView)
    {
      if (m_PlayerCount == m_Players.Length)
      {
        Array.Resize(ref m_Players, m_PlayerCount + 1);
      }

      m_Players[m_PlayerCount] = photonView;
      m_ActorNumberByPhotonViewIndex.Add(photonView.OwnerActorNr, m_PlayerCount);
      m_PlayerCount++;
    }

    private void AddPhotonVoiceView(PhotonView photonView)
    {
      photonView.gameObject.AddComponent<global::Photon.Voice.PUN.PhotonVoiceView>();
    }

    /// <summary>
    /// Waits until the scene finishes loading. On the master, the master's own load runs a full
    /// SpawnPlayers. Another player's load only sends that player the existing players and bots,
    /// and only if any player is spawned.
    /// </summary>
    private IEnumerator SpawnPlayerInGame(Player targetPlayer)
    {
      yield return new WaitUntil(() => LevelManager.LoadingState == LoadingSceneState.Completed);

      if (PhotonNetwork.IsMasterClient)
      {
        logger.Log("SpawnPlayerInGame for", targetPlayer.NickName);

        if (targetPlayer.IsLocal)
        {
          logger.Log($"SpawnPlayers. Master is {targetPlayer.NickName}");
          SpawnPlayers();
        }
        else
        {
          if (m_PlayerCount > 0)
          {
            SendPlayerInstantiation(false, targetPlayer);
            SendBotInstantiation(false, targetPlayer);
          }
        }
      }
    }

    /// <summary>
    /// Runs a full menu spawn pass whenever any player reports the menu loaded; already spawned
    /// players are skipped inside SpawnPlayers.
    /// </summary>
    private IEnumerator SpawnPlayerInMenu(Player targetPlayer)
    {
      yield return new WaitUntil(() => LevelManager.LoadingState == LoadingSceneState.Completed);

      if (PhotonNetwork.IsMasterClient)
      {
        logger.Log("SpawnPlayerInMenu for", targetPlayer.NickName);

        SpawnPlayers(true);
      }
    }

    /// <summary>
    /// Targets one player if given, otherwise others that have loaded the matching scene; nothing
    /// is sent if none qualify. Menu sends put every player at m_SpawnLocation, while game sends
    /// use current transforms. Three players give a 12-object array with each player's data at
    /// indices 4i to 4i+3.
    /// </summary>
    private void SendPlayerInstantiation(bool isMenu, [CanBeNull] Player targetPlayer = null)
    {
      var targets = Array.Empty<int>();

      if (targetPlayer != null)
      {
        targets = new[]
                {
                        targetPlayer.ActorNumber
                };
      }
      else if (isMenu)
      {
        targets = PhotonNetworkExtension.ActivePlayersOthers.Where(x => x.IsMenuLoaded()).Select(x => x.ActorNumber).ToArray();
      }
      else
      {
        targets = PhotonNetworkExtension.ActivePlayersOthers.Where(x => x.IsGameLoaded()).Select(x => x.ActorNumber).ToArray();
      }

      if (targets.Any())
      {
        logger.Log($"SendPlayerInstantiation{(isMenu ? "Menu" : "Game")} m_PlayerCount={m_PlayerCount}. Master is {PhotonNetwork.MasterClient.NickName}");

        object[] data = new object[m_PlayerCount * 4];
        for (var i = 0; i < m_PlayerCount; i++)
        {
          data[i * 4] = isMenu ? m_SpawnLocation.position : m_Players[i].gameObject.transform.position;
          data[i * 4 + 1] = isMenu ? m_SpawnLocation.rotation : m_Players[i].gameObject.transform.rotation;
          data[i * 4 + 2] = m_Players[i].ViewID;
          data[i * 4 + 3] = m_Players[i].Owner.ActorNumber;
        }

        // TargetActors is written on the shared options object; the per-bot event 160 clears it
        // before raising.
        m_RaiseEventOptions.TargetActors = targets;
        // 155 is handled in OnEvent as the menu player roster and 162 as the game player roster.
        PhotonNetwork.RaiseEvent((byte) (isMenu ? 155 : 162), data, m_RaiseEventOptions, m_ReliableSendOption);
      }
    }

    /// <summary>
    /// Same targeting and menu or game pose choice as SendPlayerInstantiation, with m_BotDataCount
    /// objects per bot; returns early when no bot characters exist.
    /// </summary>
    private void SendBotInstantiation(bool isMenu, [CanBeNull] Player targetPlayer = null)
    {
      var characters = GetBots();

      if (!characters.Any())
      {
        return;
      }

      var targets = Array.Empty<int>();

      if (targetPlayer != null)
      {
        targets = new[]
                {
                        targetPlayer.ActorNumber
                };
      }
      else if (isMenu)
      {
        targets = PhotonNetworkExtension.ActivePlayersOthers.Where(x => x.IsMenuLoaded()).Select(x => x.ActorNumber).ToArray();
      }
      else
      {
        targets = PhotonNetworkExtension.ActivePlayersOthers.Where(x => x.IsGameLoaded()).Select(x => x.ActorNumber).ToArray();
      }

      if (targets.Any())
      {
        logger.Log($"SendBotInstantiation{(isMenu ? "Menu" : "Game")} m_BotCount={m_BotCount}. Master is {PhotonNetwork.MasterClient.NickName}");

        var data = new object[m_BotCount * m_BotDataCount];
        for (var i = 0; i < m_BotCount; i++)
        {
          var r_ChunkStart = i * m_BotDataCount;
          var n = 0;
          data[r_ChunkStart + n++] = isMenu ? m_SpawnLocation.position : characters[i].GameObject.transform.position;
          data[r_ChunkStart + n++] = isMenu ? m_SpawnLocation.rotation : characters[i].GameObject.transform.rotation;
          data[r_ChunkStart + n++] = characters[i].PhotonView.ViewID;
          data[r_ChunkStart + n++] = characters[i].Info.Id;
          data[r_ChunkStart + n++] = characters[i].Info.NickName;
          data[r_ChunkStart + n++] = characters[i].Info.Flag;
          data[r_ChunkStart + n++] = characters[i].Info.Level;
          data[r_ChunkStart + n++] = characters[i].Info.Skin.ToString();
        }

        m_RaiseEventOptions.TargetActors = targets;
        // OnEvent reads 160 as the menu bot roster and 161 as the game bot roster.
        PhotonNetwork.RaiseEvent((byte) (isMenu ? 160 : 161), data, m_RaiseEventOptions, m_ReliableSendOption);
      }
    }

    /// <summary>
    /// Processes four-object chunks. A chunk is skipped if its view ID is already live or its actor
    /// is no longer in the room. It cancels any pending inactive removal, instantiates a prefab and
    /// assigns the given view ID and owner. The player is then registered in m_Players and
    /// spawnedCharacters.
    /// </summary>
    private void InstantiatePlayers(object[] data)
    {
      for (var i = 0; i < data.Length / 4; i++)
      {
        var viewId = (int) data[i * 4 + 2];
        if (PhotonNetwork.GetPhotonView(viewId) != null)
        {
          continue;
        }

        var player = PhotonNetwork.CurrentRoom.GetPlayer((int) data[i * 4 + 3]);
        if (player == null)
        {
          continue;
        }

        if (m_InactivePlayers != null && m_InactivePlayers.TryGetValue(player, out var inactive))
        {
          SchedulerBase.Cancel(inactive.RemoveEvent);
          m_InactivePlayers.Remove(player);
        }

        var characterInstance = Instantiate(GetCharacterPrefab(), (Vector3) data[i * 4], (Quaternion) data[i * 4 + 1]);

        var photonView = characterInstance.GetCachedComponent<PhotonView>();
        photonView.ViewID = viewId;
        photonView.TransferOwnership(player);

        AddPhotonView(photonView);
        AddPhotonVoiceView(photonView);

        // Set the LocalPlayer's active character and register the event again. By targeting the photonView object the event will be
        // activated only after the network player has been fully initialized.
        if (photonView.IsMine)
        {
          if (IsMenuScene)
          {
            PhotonNetwork.LocalPlayer.SetPlayerInstantiatedMenu();
          }
          else
          {
            PhotonNetwork.LocalPlayer.SetPlayerInstantiatedGame();
          }

          EventHandler.ExecuteEvent<Player, GameObject>("OnPlayerEnteredRoom", photonView.Owner, photonView.gameObject);
        }
        else
        {
          // Remote characters have their locomotion Start called here and their skin read from the
          // owner's player properties.
          var remoteLocomotion = characterInstance.GetCachedComponent<UltimateCharacterLocomotion>();
          if (remoteLocomotion != null)
          {
            remoteLocomotion.Start();
          }

          characterInstance.GetComponentInChildren<SkinController>().Init(player.GetHumanSkin());

          //init skin bot another method

          if (IsMenuScene && player.IsPlayerInstantiatedMenu() || (!IsMenuScene && player.IsPlayerInstantiatedGame()))
          {
            // Any player within the room can now register to any remote player's active character events.
            EventHandler.ExecuteEvent<Player, GameObject>("OnPlayerEnteredRoom", photonView.Owner, photonView.gameObject);
          }
        }

        AddSpawnedCharacter(SpawnType.Player, photonView.gameObject, photonView.Owner, null);
      }
    }

    /// <summary>
    /// Only logs when no placement is found; the caller then continues with whatever values the ref
    /// arguments hold.
    /// </summary>
    private void GetSpawnPoint(ref Vector3 spawnPosition, ref Quaternion spawnRotation)
    {
      if (!SpawnPointManager.GetPlacement(m_SpawnPointGrouping, false, ref spawnPosition, ref spawnRotation))
      {
        Debug.LogWarning($"Warning: The Spawn Point Manager is unable to determine a spawn location for grouping {m_SpawnPointGrouping}. " +
                         $"Consider adding more spawn points.");
      }
    }

    /// <summary>
    /// Players come first, then bots ordered by Id, capped at the slots left. With a maximum of 10,
    /// 8 players and 5 bots, 2 bots are returned. If players exceed the maximum, Take gets a
    /// negative count and returns no bots.
    /// </summary>
    public ICharacterInfo[] GetActiveLimitedCharacterInfos()
    {
      //players
      var players = PhotonNetworkExtension.ActivePlayers.Select(player => (ICharacterInfo) new PlayerInfo(player)).ToArray();

      //bots
      var bots = m_Bots.Values.OrderBy(info => info.Id).Take(Math.Min((int) Configuration.maxCharacterCount - players.Length, m_Bots.Count)).ToArray();

      return players.Concat(bots).ToArray();
    }

    public SpawnedCharacter[] GetCharacters() => spawnedCharacters.ToArray();

    public SpawnedCharacter[] GetActiveCharacters() => spawnedCharacters.Where(x => x.IsActive).ToArray();

    public SpawnedCharacter[] GetActiveCharactersOthers() => spawnedCharacters.Where(x => x.IsActive && x.IsLocalPlayer == false).ToArray();

    public List<SpawnedCharacter> GetBots() => spawnedCharacters.Where(x => x.IsBot).ToList();

    /// <summary>
    /// Matching uses SingleOrDefault, so two entries for one object would throw.
    /// </summary>
    [CanBeNull]
    public SpawnedCharacter GetCharacter(GameObject character) => character == null ? null : spawnedCharacters.SingleOrDefault(x => x.GameObject == character);

    /// <summary>
    /// Players are compared by actor number, not reference, so a rejoined Player object still
    /// matches.
    /// </summary>
    [CanBeNull]
    public SpawnedCharacter GetCharacter(Player player) => player == null ? null : spawnedCharacters.SingleOrDefault(x => x.Player != null && x.Player.ActorNumber == player.ActorNumber);

    [CanBeNull]
    public SpawnedCharacter GetCharacter(string id) => spawnedCharacters.SingleOrDefault(x => x.Info.Id == id);

    [CanBeNull]
    public SpawnedCharacter GetCharacter(int viewId) => spawnedCharacters.SingleOrDefault(x => x.PhotonView.ViewID == viewId);

    [CanBeNull]
    public SpawnedCharacter GetLocalCharacter() => spawnedCharacters.SingleOrDefault(x => x.Player != null && x.IsLocalPlayer);

    /// <summary>
    /// Playing means alive and not escaped through a gate or hatch.
    /// </summary>
    public SpawnedCharacter[] GetPlayingCharacters() => spawnedCharacters.Where(x => x.IsAlive() && !x.IsGateEscaped() && x.IsHatchEscaped() == false).ToArray();

    /// <summary>
    /// Does nothing when this client has no local character.
    /// </summary>
    public void SetGameplayInput(bool active)
    {
      var localCharacter = GetLocalCharacter();
      if (localCharacter != null)
      {
        EventBus.Dispatch(new GameplayInputChanged(localCharacter.GameObject, active));
      }
    }

    /// <summary>
    /// Runs over all spawned characters but changes only bots that are alive, not escaped and have
    /// locomotion. The master runs NavMesh and locomotion and animates always, while others disable
    /// both and cull transform updates. Avoidance priority follows list position, so index 2 gives
    /// 30.
    /// </summary>
    void UpdateBotComponents()
    {
      for (var i = 0; i < spawnedCharacters.Count; i++)
      {
        var character = spawnedCharacters[i];
        if (character.IsBot)
        {
          var isMasterClient = PhotonNetwork.LocalPlayer.IsMasterClient;
          if (character.CharacterLocomotion != null && character.IsAlive() && !character.IsGateEscaped() && character.IsHatchEscaped() == false)
          {
            // Only the master client performs NavMesh calculations.
            var navMeshAgent = character.GameObject.GetCachedComponent<NavMeshAgent>();
            navMeshAgent.enabled = isMasterClient;
            navMeshAgent.avoidancePriority = (i + 1) * 10;

            character.CharacterLocomotion.enabled = isMasterClient;
            character.GameObject.GetCachedComponent<Animator>().cullingMode = isMasterClient ? AnimatorCullingMode.AlwaysAnimate : AnimatorCullingMode.CullUpdateTransforms;
          }
        }
      }
    }

    /// <summary>
    /// With no current room the mode counts as classic.
    /// </summary>
    bool IsClassicMode()
    {
      return PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.GetMode() == GameMode.Default;
    }

    /// <summary>
    /// Drops the four spawn codes unless the current master sent them. Each is applied only when
    /// this client has loaded the matching scene. A client that loads later gets a targeted resend
    /// from SpawnPlayerInGame on the master.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
      if (photonEvent.Code is 155 or 160 or 161 or 162 && !IsFromMasterClient(photonEvent))
      {
        return;
      }

      if (photonEvent.Code == 155 && PhotonNetwork.LocalPlayer.IsMenuLoaded())
      {
        logger.Log("OnEvent PlayerInstantiationMenu");
        var data = (object[]) photonEvent.CustomData;
        InstantiatePlayers(data);
      }
      else if (photonEvent.Code == 162 && PhotonNetwork.LocalPlayer.IsGameLoaded())
      {
        logger.Log("OnEvent PlayerInstantiationGame");
        var data = (object[]) photonEvent.CustomData;
        InstantiatePlayers(data);
      }
      else if (photonEvent.Code == 160 && PhotonNetwork.LocalPlayer.IsMenuLoaded())
      {
        logger.Log("OnEvent BotInstantiationMenu");
        var data = (object[]) photonEvent.CustomData;
        InstantiateBots(data);
      }
      else if (photonEvent.Code == 161 && PhotonNetwork.LocalPlayer.IsGameLoaded())
      {
        logger.Log("OnEvent BotInstantiationGame");
        var data = (object[]) photonEvent.CustomData;
        InstantiateBots(data);
      }
    }

    /// <summary>
    /// False when there is no master client.
    /// </summary>
    private static bool IsFromMasterClient(EventData photonEvent)
    {
      var masterClient = PhotonNetwork.MasterClient;
      return masterClient != null && photonEvent.Sender == masterClient.ActorNumber;
    }

    /// <summary>
    /// A new local master that tracks no players runs the spawn pass for the scene it has loaded.
    /// Bot components are updated on every switch, so bot AI moves to the new master.
    /// </summary>
    public override void OnMasterClientSwitched(Player newMasterClient)
    {
      if (newMasterClient.IsLocal && m_PlayerCount == 0)
      {
        if (newMasterClient.IsGameLoaded())
        {
          logger.Log($"OnMasterClientSwitched: IsGameLoaded SpawnPlayers. Master is {newMasterClient.NickName}");
          SpawnPlayers();
        }
        else if (newMasterClient.IsMenuLoaded())
        {
          logger.Log($"OnMasterClientSwitched: IsMenuLoaded SpawnPlayers. Master is {newMasterClient.NickName}");
          SpawnPlayers(true);
        }
      }

      UpdateBotComponents();
    }

    /// <summary>
    /// The finally block resets counters, the actor index, m_Bots and spawnedCharacters even if
    /// destroying an object throws. GetBots returns a new list, so RemoveBot can change
    /// spawnedCharacters during the loop.
    /// </summary>
    public override void OnLeftRoom()
    {
      base.OnLeftRoom();
      try
      {
        // The Photon Views were instantiated with the AllocateViewID so manually destroy the objects because PUN will not be able to 
        // locally destroy them.
        for (var i = 0; i < m_PlayerCount; i++)
        {
          if (m_Players[i] == null)
          {
            continue;
          }

          EventHandler.ExecuteEvent<Player, GameObject>("OnPlayerLeftRoom", m_Players[i].Owner, m_Players[i].gameObject);
          RemoveSpawnedCharacter(m_Players[i].Owner);

          Destroy(m_Players[i].gameObject);
        }

        foreach (var bot in GetBots())
        {
          RemoveBot(bot);
        }
      }
      finally
      {
        m_PlayerCount = 0;
        m_ActorNumberByPhotonViewIndex.Clear();
        m_BotCount = 0;
        m_Bots.Clear();
        spawnedCharacters.Clear();
      }
    }

    /// <summary>
    /// Ignores players this client never indexed. An inactive player's pose is stored and removed
    /// after m_InactiveTimeout unless SpawnPlayer reuses it first. The array is then compacted:
    /// with [A,B,C] and B at index 1 leaving, C moves to 1, its index entry becomes 1, the count
    /// drops to 2 and slot 2 is nulled.
    /// </summary>
    public override void OnPlayerLeftRoom(global::Photon.Realtime.Player otherPlayer)
    {
      base.OnPlayerLeftRoom(otherPlayer);

      if (!m_ActorNumberByPhotonViewIndex.TryGetValue(otherPlayer.ActorNumber, out var index))
      {
        return;
      }

      var photonView = m_Players[index];

      if (otherPlayer != null && otherPlayer.IsInactive)
      {
        m_InactivePlayers ??= new Dictionary<Player, InactivePlayer>();

        var removeEvent = SchedulerBase.Schedule(m_InactiveTimeout, (Player player) => { m_InactivePlayers.Remove(player); }, otherPlayer);
        m_InactivePlayers.Add(otherPlayer, new InactivePlayer(index, photonView.transform.position, photonView.transform.rotation, removeEvent));
      }

      EventHandler.ExecuteEvent<Player, GameObject>("OnPlayerLeftRoom", otherPlayer, photonView.gameObject);
      RemoveSpawnedCharacter(otherPlayer);

      Destroy(photonView.gameObject);
      m_ActorNumberByPhotonViewIndex.Remove(otherPlayer.ActorNumber);

      for (var i = index; i < m_PlayerCount - 1; i++)
      {
        m_Players[i] = m_Players[i + 1];
        m_ActorNumberByPhotonViewIndex[m_Players[i + 1].Owner.ActorNumber] = i;
      }

      m_PlayerCount--;
      m_Players[m_PlayerCount] = null;
    }

    /// <summary>
    /// Branches are checked in order, so a change set carrying a loaded flag never reaches the
    /// instantiation branch. The last branch raises the deferred OnPlayerEnteredRoom for a remote
    /// player whose character InstantiatePlayers already created.
    /// </summary>
    public override void OnPlayerPropertiesUpdate(global::Photon.Realtime.Player targetPlayer, Hashtable changedProps)
    {
      if (changedProps.IsMenuLoaded())
      {
        if (PhotonNetwork.IsMasterClient && IsMenuScene)
        {
          StartCoroutine(SpawnPlayerInMenu(targetPlayer));
        }
      }
      else if (changedProps.IsGameLoaded())
      {
        if (PhotonNetwork.IsMasterClient)
        {
          StartCoroutine(SpawnPlayerInGame(targetPlayer));
        }
      }
      else if ((changedProps.IsPlayerInstantiatedMenu() && IsMenuScene && targetPlayer.IsLocal == false) || (changedProps.IsPlayerInstantiatedGame() && IsMenuScene == false && targetPlayer.IsLocal == false))
      {
        for (var i = 0; i < m_PlayerCount; i++)
        {
          if (m_Players[i].Owner.ActorNumber == targetPlayer.ActorNumber)
          {
            EventHandler.ExecuteEvent<Player, GameObject>("OnPlayerEnteredRoom", m_Players[i].Owner, m_Players[i].gameObject);
            break;
          }
        }
      }
    }

    /// <summary>
    /// The local character is moved to the origin before being destroyed; unlike OnLeftRoom, m_Bots
    /// is not cleared here.
    /// </summary>
    public void Reset()
    {
      m_ActorNumberByPhotonViewIndex.Clear();
      m_PlayerCount = 0;
      m_BotCount = 0;
      // Reset players.
      m_Players = new global::Photon.Pun.PhotonView[(int) Configuration.maxCharacterCount];

      foreach (var spawnedCharacter in spawnedCharacters)
      {
        spawnedCharacter.UnregisterEvents();
        if (spawnedCharacter.GameObject != null)
        {
          if (spawnedCharacter.IsLocalPlayer)
          {
            spawnedCharacter.CharacterLocomotion.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
          }

          Destroy(spawnedCharacter.GameObject);
        }
      }

      spawnedCharacters.Clear();
    }

    /// <summary>
    /// Static, so bot records are shared by every instance and outlive the destruction of this
    /// component; keyed by bot id.
    /// </summary>
    private static Dictionary<string, BotInfo> m_Bots = new();
  }
}
