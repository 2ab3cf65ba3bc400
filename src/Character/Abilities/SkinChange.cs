/*
 * Lets a monster player, while in human form in classic mode, disguise itself as characters killed
 * by monsters in monster form. Deaths arrive through the CharacterDead event bus. Any victim of a
 * monster-form killer is snapshotted into a list, not only victims of this character. Each button
 * press starts the ability once. That advances through the list, updates the name plate, and
 * applies the victim's skin. After the last victim it returns to the player's own look. Skin
 * application is skipped while a Spacewalk ability is active, but CurrentSkin still changes, and
 * Spacewalk reads it when it stops.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Game.Character;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.Shared.Events;
using ElteVan.Mimicry.UI.Input;
using Opsive.UltimateCharacterController.Character.Abilities;
using Photon.Realtime;
using System.Collections.Generic;
using System.Linq;
using PlayerInfo = ElteVan.Mimicry.UI.Game.Character.PlayerInfo;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.ButtonDown)]
    [DefaultInputName("SkinChange")]
    [DefaultStopType(AbilityStopType.ButtonUp)]
    public class SkinChange : Ability
    {
        private PlayerInfo playerInfo;
        /// <summary>
        /// Grows for the lifetime of this ability. Entries are never removed, and a character who
        /// dies twice is added twice.
        /// </summary>
        private readonly List<VictimCharacter> monsterVictims = new List<VictimCharacter>();
        public string CurrentName { get; private set; }
        public SkinData CurrentSkin { get; private set; }
        /// <summary>
        /// Index of the victim to show on the next press. A value equal to the list count means the
        /// next press reverts to the player's own identity.
        /// </summary>
        private int nextSkinIndex;
        private bool spacewalkActive;
        private SpawnedCharacter character;
        private ISubscription characterDeadSubscription;

        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public override bool IsConcurrent => true;

        public override void Awake()
        {
            base.Awake();

            playerInfo = m_GameObject.GetComponentInChildren<PlayerInfo>();
            characterDeadSubscription = EventBus.Subscribe<CharacterDead>(args =>
            {
                OnPlayerDead(args.character);
            });
            EventHandler.RegisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
        }

        private void OnPlayerDead(SpawnedCharacter character)
        {
            if (character.Killer != null && character.Killer.IsMonster() && character.Killer.IsMonsterForm())
            {
                // The victim's name, level, flag, premium state and skin are copied at the moment
                // of death, so later changes to that character do not affect the disguise.
                monsterVictims.Add(new VictimCharacter(character.Info.NickName, character.Info.Level, character.Info.Flag, character.Info.HasPremium, character.Info.Skin));
            }
        }

        private void OnAbilityActive(Ability ability, bool activated)
        {
            if (ability is Spacewalk)
            {
                // Tracks whether a Spacewalk ability is currently active, using the character's
                // ability-activation event.
                spacewalkActive = activated;
            }
        }

        public override bool CanStartAbility()
        {
            // At least one recorded victim is required, so the ability cannot start before any
            // monster-form kill has happened.
            return Character.Player.IsMonster() && !Character.Player.IsMonsterForm() && monsterVictims.Any() && GameModeObjectsManager.IsClassic && base.CanStartAbility();
        }

        protected override void AbilityStarted()
        {
            base.AbilityStarted();

            var player = character.Player;

            // Cycling example with two victims: successive presses show victim 0, victim 1, then
            // the player's own skin and name with the index reset to 0, and then victim 0 again.
            if (nextSkinIndex >= monsterVictims.Count)
            {
                nextSkinIndex = 0;
                CurrentSkin = player.GetHumanSkin();
                CurrentName = player.NickName;
                playerInfo.SetName(CurrentName);
                playerInfo.SetLevel(player.GetLevel());
                playerInfo.SetFlag(player.GetFlag());
                playerInfo.SetPremium(player.HasPremium());

            }
            else
            {
                var skinInfo = monsterVictims[nextSkinIndex];
                CurrentSkin = skinInfo.Skin;
                CurrentName = skinInfo.NickName;
                playerInfo.SetName(CurrentName);
                playerInfo.SetLevel(skinInfo.Level);
                playerInfo.SetFlag(skinInfo.Flag);
                playerInfo.SetPremium(skinInfo.HasPremium);

                nextSkinIndex++;
            }

            // While spacewalking, the suit stays on and only the name plate and CurrentSkin
            // change. Spacewalk applies CurrentSkin when it ends.
            if (!spacewalkActive)
            {
                Character.SkinController.SetSkins(CurrentSkin, false);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            characterDeadSubscription.Unsubscribe();
            EventHandler.UnregisterEvent<Ability, bool>(m_GameObject, "OnCharacterAbilityActive", OnAbilityActive);
        }

        /// <summary>
        /// Immutable snapshot of a dead character's displayed identity.
        /// </summary>
        private class VictimCharacter
        {
            public string NickName { get; }
            public int Level { get; }
            public string Flag { get; }
            public bool HasPremium { get; }
            public SkinData Skin { get; }

            public VictimCharacter(string nickName, int level, string flag, bool hasPremium, SkinData skin)
            {
                NickName = nickName;
                Level = level;
                Flag = flag;
                HasPremium = hasPremium;
                Skin = skin;
            }
        }
    }
}
