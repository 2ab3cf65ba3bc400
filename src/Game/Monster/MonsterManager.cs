/*
 * Chooses the monster player and applies that choice on every client. The master calls SetMonster,
 * and the property change that marks a monster reaches each client through
 * OnPlayerPropertiesUpdate. There each client records the monster's name and character and shows a
 * message. The monster's own client also sends an RPC that raises that character's health
 * everywhere. The other RPCs carry a view ID so each receiver can find the sender's character and
 * end its monster form or stunning.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ElteVan.Mimicry.Game.Monster
{
    public class MonsterManager : SceneSingleton<MonsterManager>, IResettable
    {
        /// <summary>
        /// This is the weight of a player holding a monster coupon in the random draw; every other
        /// player has a weight of 1.
        /// </summary>
        private const int MonsterCouponRate = 3;
        
        public string NickName { get; private set; }
        
        public SpawnedCharacter CurrentMonster { get; private set; }
        
        public void SetMonster()
        {
            // Returns if any active player is already the monster, so repeated calls never pick a
            // second one.
            if (PhotonNetworkExtension.ActivePlayers.Any(x => x.IsMonster()))
                return;

            // The configured mode decides the pick. Random draws among alive active players, each
            // repeated by weight: player A with a coupon and player B give the pool A, A, A, B, a
            // 3 in 4 chance for A. Master takes the master client. Other draws evenly from the
            // alive ActivePlayersOthers. Any other value throws.
            var player = (MonsterMode)Configuration.monsterMode switch
            {
                MonsterMode.Random => PhotonNetworkExtension.ActivePlayers.Where(x => x.IsAlive())
                                                             .SelectMany(
                                                                 x => Enumerable.Repeat(x, x.HasMonsterCoupon() ? MonsterCouponRate : 1))
                                                             .ToArray()
                                                             .RandomOrDefault(),
                MonsterMode.Master => PhotonNetwork.MasterClient,
                MonsterMode.Other => PhotonNetworkExtension.ActivePlayersOthers.Where(x => x.IsAlive())
                                                           .ToArray()
                                                           .RandomOrDefault(),
                _ => throw new System.ArgumentOutOfRangeException()
            };

            // When no player was chosen, no monster is set.
            if (player == null)
                return;

            player.SetMonster();
        }

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            if (changedProps.IsMonster())
            {
                NickName = targetPlayer.NickName;
                CurrentMonster = SceneSingleton<SpawnManager>.Instance.GetCharacter(targetPlayer);
                
                // A client with no spawned local character records the monster but shows no
                // message.
                var localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
                if (localCharacter != null)
                {
                    // Only on the monster's own client, one RPC goes to all clients, this one
                    // included, to set the monster's health; that client then shows its own
                    // message instead of the warning.
                    if (localCharacter.Player.IsMonster() && localCharacter.Player.ActorNumber  == targetPlayer.ActorNumber)
                    {
                        photonView.RPC(nameof(SetMonsterHealthRPC), RpcTarget.All, localCharacter.PhotonView.ViewID);
                        
                        SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(SpecialMessageType.YouAreMonster);
                        return;
                    }
                    
                    SceneSingleton<MessageManager>.Instance.ShowSpecialMessage(SpecialMessageType.MonsterHere);
                }
            }
        }

        public void TransformToHuman()
        {
            var localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
            // Sends the local character's view ID to the other clients, which run the
            // transformation on their copy of that character; the sender's own client is not a
            // target.
            photonView.RPC(nameof(TransformToHumanRPC), RpcTarget.Others, localCharacter.PhotonView.ViewID);
        }
        
        [PunRPC]
        private void TransformToHumanRPC(int viewID)
        {
            // If no view is found for the ID, the RPC does nothing; StopStunningRPC and
            // SetMonsterHealthRPC behave the same way.
            var masterPhotonView = PhotonNetwork.GetPhotonView(viewID);
            if (masterPhotonView != null)
            {
                var character = SceneSingleton<SpawnManager>.Instance.GetCharacter(masterPhotonView.Owner);
                var monster = character.CharacterLocomotion.GetAbility<MonsterForm>();
                monster.TransformToHuman();
            }
        }
        
        public void StopStunning()
        {
            var localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
            photonView.RPC(nameof(StopStunningRPC), RpcTarget.Others, localCharacter.PhotonView.ViewID);
        }
        
        [PunRPC]
        private void StopStunningRPC(int viewID)
        {
            var masterPhotonView = PhotonNetwork.GetPhotonView(viewID);
            if (masterPhotonView != null)
            {
                var character = SceneSingleton<SpawnManager>.Instance.GetCharacter(masterPhotonView.Owner);
                var stunning = character.CharacterLocomotion.GetAbility<Stunning>();
                stunning.StopStunning();
            }
        }
        
        [PunRPC]
        private void SetMonsterHealthRPC(int viewID)
        {
            var masterPhotonView = PhotonNetwork.GetPhotonView(viewID);
            if (masterPhotonView != null)
            {
                var character = SceneSingleton<SpawnManager>.Instance.GetCharacter(masterPhotonView.Owner);
                var monster = GetCharacterMonster(character);
                
                var monsterStats = monster.Health;
                // Starts from the monster component's base health and lets the owner's skill
                // controller raise it in place for the "hp" skill.
                character.SkillController.UpgradeSkill(CharacterType.Monster, "hp", ref monsterStats);
                
                var healthAttribute = character.Health.HealthAttribute;
                
                // Sets both the maximum and the current health to the result, so the monster
                // starts at full health.
                healthAttribute.MaxValue = monsterStats;
                healthAttribute.Value = monsterStats;
            }
        }

        /// <summary>
        /// Searches child monster components, inactive ones included, for the one matching the
        /// player's monster skin; Single throws if none or more than one match.
        /// </summary>
        public static Character.Monsters.Monster GetCharacterMonster(SpawnedCharacter character) => 
            character.GameObject.GetComponentsInChildren<Character.Monsters.Monster>(true).Single(x => x.Type == character.Player.GetMonsterSkin());

        /// <summary>
        /// Only the recorded character is cleared; NickName keeps the last monster's name.
        /// </summary>
        public void Reset() => CurrentMonster = null;
    }
}
