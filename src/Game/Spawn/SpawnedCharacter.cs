/*
 * Wraps one spawned character, either a networked Photon player or a bot, caching the components
 * on its object when constructed and routing status queries, escapes and kicks to either the
 * Player or the PunBot component depending on the spawn type. The constructor subscribes to the
 * object's "OnDeath" and "OnRespawn" events, and UnregisterEvents detaches those same handlers. On
 * death it looks up the attacker through the SpawnManager, shows a kill, execution or suicide
 * message that depends on whether the mode is classic or deathmatch, and dispatches CharacterDead.
 * On respawn it restores the player or resets the bot's AI.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Items;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice.Unity;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Spawn
{
    public class SpawnedCharacter
    {
        /// <summary>
        /// Bot component on the same object. For non-player types the methods below call it without
        /// a null check, so bot objects are expected to carry one.
        /// </summary>
        private PunBot _punBot;

        public ICharacterInfo Info { get; }
        public GameObject GameObject { get; }
        public PhotonView PhotonView { get; }
        public Speaker Speaker { get; }
        public AudioSource AudioSource { get; }
        public Player Player { get; }
        public UltimateCharacterLocomotion CharacterLocomotion { get; }
        public MiniGameAbility MiniGameAbility { get; }
        public MimicryHealth Health { get; }
        public ItemController ItemController { get; }
        public SkinController SkinController { get; }
        public SkillController SkillController { get; }
        /// <summary>
        /// Reassigned on each death. It is null when the attacker is not a known spawned character,
        /// when the attacker's object is gone (bots), or when a player killed themselves.
        /// </summary>
        public SpawnedCharacter Killer { get; private set; }
        public Vector3 Position => GameObject.transform.position;
        public bool IsPlayer => Info.Type is SpawnType.Player;
        /// <summary>
        /// The type test runs first, so a bot whose Player is null returns false instead of
        /// dereferencing it.
        /// </summary>
        public bool IsLocalPlayer => Info.Type is SpawnType.Player && Player.IsLocal;
        public bool IsBot => Info.Type is SpawnType.Bot;

        public bool IsActive => Info.IsActive;

        public string Id => Info.Id;

        public string NickName => Info.NickName;

        /// <summary>
        /// Player may be null, which the bot paths allow. SkinController and Speaker are searched
        /// in children, and every other component is read from the root object.
        /// </summary>
        public SpawnedCharacter(ICharacterInfo info, GameObject gameObject, Player player)
        {
            Info = info;
            GameObject = gameObject;
            PhotonView = GameObject.GetCachedComponent<PhotonView>();
            Player = player;
            CharacterLocomotion = GameObject.GetCachedComponent<UltimateCharacterLocomotion>();
            Health = GameObject.GetCachedComponent<MimicryHealth>();
            ItemController = GameObject.GetCachedComponent<ItemController>();
            SkinController = GameObject.GetComponentInChildren<SkinController>();
            SkillController = GameObject.GetCachedComponent<SkillController>();
            Speaker = GameObject.GetComponentInChildren<Speaker>();
            _punBot = GameObject.GetCachedComponent<PunBot>();

            // MiniGameAbility stays null here, so callers must allow for a missing locomotion
            // component.
            if (CharacterLocomotion != null) // its could be null when character not loaded
            {
                MiniGameAbility = CharacterLocomotion.GetAbility<MiniGameAbility>();
            }

            if (Speaker != null)
            {
                AudioSource = Speaker.GetComponent<AudioSource>();
            }

            // The property pattern also rejects a null player, so only the local player's skin is
            // initialised here, from its own human skin.
            if (player is { IsLocal: true})
            {
                SkinController.Init(Player.GetHumanSkin(), true);
            }

            // The generic arguments must match those in UnregisterEvents, or removal will not find
            // this handler.
            EventHandler.RegisterEvent<Vector3, Vector3, GameObject>(GameObject, "OnDeath", OnDeath);
            EventHandler.RegisterEvent(GameObject, "OnRespawn", OnRespawn);
        }

        public void UnregisterEvents()
        {
            EventHandler.UnregisterEvent<Vector3, Vector3, GameObject>(GameObject, "OnDeath", OnDeath);
            EventHandler.UnregisterEvent(GameObject, "OnRespawn", OnRespawn);
        }

        /// <summary>
        /// Every type other than Player, not only Bot, takes the bot path.
        /// </summary>
        private void OnDeath(Vector3 position, Vector3 force, GameObject attacker)
        {
            if (Info.Type is SpawnType.Player)
            {
                OnDeathPlayer(position, force, attacker);
            }
            else
            {
                OnDeathBot(position, force, attacker);
            }
        }

        private void OnDeathPlayer(Vector3 position, Vector3 force, GameObject attacker)
        {
            Killer = SceneSingleton<SpawnManager>.Instance.GetCharacter(attacker);

            // Comparing Ids sends self-inflicted deaths to the else branch, where they are treated
            // as an execution or a suicide.
            if (Killer != null && Id != Killer.Id)
            {
                var weapon = Killer.ItemController.GetActiveItem();

                // If the killer is holding nothing at the moment of the kill, this falls back to
                // the weapon it used last, so the message can still show an icon.
                if (weapon == null)
                {
                    weapon = Killer.ItemController.LastActiveWeapon;
                }

                if (GameModeObjectsManager.IsClassic)
                {
                    // In classic mode a kill by a monster in monster form shows no message. A
                    // monster in human form with a weapon does show one, e.g. IsMonster true and
                    // IsMonsterForm false makes the condition true.
                    if ((Killer.IsMonster() == false || Killer.IsMonsterForm() == false) && weapon != null)
                    {
                        var skinChangeAbility = Killer.CharacterLocomotion.GetAbility<SkinChange>();
                        // A killer disguised through SkinChange is shown under the assumed name,
                        // and its real nickname is used when no disguise name is set.
                        string killerName = string.IsNullOrEmpty(skinChangeAbility.CurrentName) ? Killer.NickName : skinChangeAbility.CurrentName;
                        SceneSingleton<MessageManager>.Instance.ShowKillMessage(killerName, NickName, weapon.Icon);
                    }
                }
                else
                {
                    // With no weapon found the deathmatch message still shows, without an icon.
                    SceneSingleton<MessageManager>.Instance.ShowKillMessageDeathmatch(Killer, this, weapon?.Icon);
                }
            }
            else
            {
                // Cleared so that Player.Kill and CharacterDead receive null for a death with no
                // other killer.
                Killer = null;

                // An execution by another player is reported separately, and every other
                // killerless death is shown as a suicide.
                if (Player.IsExecuted(out Player executor))
                {
                    SceneSingleton<MessageManager>.Instance.ShowExecutionMessage(executor.NickName, Player.NickName);
                }
                else
                {
                    SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(SpecialMessageType.Suicide, Player.NickName);
                }
            }

            // Only the client that owns this view records the death on the Player, vibrates and
            // sends analytics. The messages and the CharacterDead event run on every client that
            // raises OnDeath.
            if (PhotonView.IsMine)
            {
                Player.Kill(Killer);

                Singleton<GameManager>.Instance.VibrationManager.PlayMediumVibration();

                if (Killer is { IsBot: true })
                {
                    EventBus.Dispatch(new UserEvent("bot_action", GameModeObjectsManager.IsClassic ? "kill_player" : "kill_player_deathmatch"));
                }
            }

            EventBus.Dispatch(new CharacterDead(this, Killer));

            // Silences the dead player's voice output.
            if (Speaker != null)
            {
                Speaker.enabled = false;
            }
        }

        /// <summary>
        /// The bot's own state is marked dead before the killer is resolved. There is no self-kill
        /// check here, so a bot credited with its own death still gets a kill message.
        /// </summary>
        private void OnDeathBot(Vector3 position, Vector3 force, GameObject attacker)
        {
            _punBot.Kill();
            Killer = SceneSingleton<SpawnManager>.Instance.GetCharacter(attacker);

            // The GameObject test uses Unity's null semantics, so a killer whose object has been
            // destroyed is treated as no killer.
            if (Killer != null && Killer.GameObject != null)
            {
                var weapon = Killer.ItemController.GetActiveItem();

                if (weapon == null)
                {
                    weapon = Killer.ItemController.LastActiveWeapon;
                }

                if (GameModeObjectsManager.IsClassic)
                {
                    if ((Killer.IsMonster() == false || Killer.IsMonsterForm() == false) && weapon != null)
                    {
                        var skinChangeAbility = Killer.CharacterLocomotion.GetAbility<SkinChange>();
                        string killerName = string.IsNullOrEmpty(skinChangeAbility.CurrentName) ? Killer.NickName : skinChangeAbility.CurrentName;
                        SceneSingleton<MessageManager>.Instance.ShowKillMessage(killerName, Info.NickName, weapon.Icon);
                    }
                }
                else
                {
                    SceneSingleton<MessageManager>.Instance.ShowKillMessageDeathmatch(Killer, this, weapon?.Icon);
                }
            }
            else
            {
                Killer = null;

                SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(SpecialMessageType.Suicide, Info.NickName);
            }

            // Bot deaths are dispatched with no ownership check, unlike the Player.Kill step for
            // players.
            EventBus.Dispatch(new CharacterDead(this, Killer));
        }

        private void OnRespawn()
        {
            // Only the owning client restores the Player state, which mirrors how deaths are
            // recorded.
            if (Player != null && PhotonView.IsMine)
            {
                Player.Respawn();
            }

            // Unity's bool conversion is false both when there is no PunBot and when it has been
            // destroyed.
            if (_punBot)
            {
                _punBot.Respawn();

                var brain = GameObject.GetComponent<AIBrain>();
                // The brain is reset before the transition, so the bot starts patrolling with none
                // of its state from before death.
                brain.ResetBrain();
                brain.TransitionToState("Patrol");
            }
        }

        /// <summary>
        /// Bots take their skin from their spawn info, and players read it from the network Player.
        /// </summary>
        public SkinData GetHumanSkin()
        {
            if (Info.Type is not SpawnType.Player)
            {
                return Info.Skin;
            }

            return Player.GetHumanSkin();
        }

        public bool IsAlive()
        {
            if (Info.Type is not SpawnType.Player)
            {
                return _punBot.IsAlive();
            }

            return Player.IsAlive();
        }

        /// <summary>
        /// Bots always count as human, and only players can be something else.
        /// </summary>
        public bool IsHuman()
        {
            return Info.Type is SpawnType.Bot || Player.IsHuman();
        }

        /// <summary>
        /// For bots this is the same as IsAlive, because a bot is always human.
        /// </summary>
        public bool IsAliveHuman()
        {
            if (Info.Type is not SpawnType.Player)
            {
                return _punBot.IsAlive();
            }

            return Player.IsAliveHuman();
        }

        /// <summary>
        /// Bots are never monsters, in monster form or stunned, because all three checks require
        /// the Player type.
        /// </summary>
        public bool IsMonster()
        {
            return Info.Type is SpawnType.Player && Player.IsMonster();
        }

        public bool IsMonsterForm()
        {
            return Info.Type is SpawnType.Player && Player.IsMonsterForm();
        }

        public bool IsStunned()
        {
            return Info.Type is SpawnType.Player && Player.IsStunned();
        }

        public void SetHatchEscaped()
        {
            if (Info.Type is SpawnType.Player)
            {
                Player.SetHatchEscaped();
            }
            else
            {
                // Bot escape state is recorded under the bot's spawn Id, while players set it on
                // their own Player.
                _punBot.SetHatchEscaped(Info.Id);
            }
        }

        public bool IsHatchEscaped()
        {
            if (Info.Type is SpawnType.Player)
            {
                return Player.IsHatchEscaped();
            }

            return _punBot.IsHatchEscaped();
        }

        public void SetGateEscaped()
        {
            if (Info.Type is SpawnType.Player)
            {
                Player.SetGateEscaped();
            }
            else
            {
                _punBot.SetGateEscaped(Info.Id);
            }
        }

        public bool IsGateEscaped()
        {
            if (Info.Type is SpawnType.Player)
            {
                return Player.IsGateEscaped();
            }

            return _punBot.IsGateEscaped();
        }

        public bool IsKicked()
        {
            return Info.IsKicked();
        }

        public bool IsKicked(KickReason reason)
        {
            return Info.IsKicked(reason);
        }

        /// <summary>
        /// Marks the info as kicked before broadcasting, so listeners that query IsKicked already
        /// see the new state.
        /// </summary>
        public void Kick(KickReason reason)
        {
            Info.Kick(reason);

            EventBus.Dispatch(new CharacterKicked(this, reason));
        }
    }
}
