/*
 * Puts a character into a spacesuit skin while active and restores its normal look when stopped.
 * The skin to start from is chosen the same way on start and on stop. Bots use their human skin.
 * Monster players use SkinChange's current disguise if one has been chosen. Everyone else uses
 * their human skin. A skin that already contains the premium suit is left unchanged. Otherwise
 * only the default suit is applied, while the rest of the skin data is kept. The ability can stay
 * active through death.
 */
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Shop;
using Opsive.UltimateCharacterController.Character.Abilities;
using System.Linq;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.Manual)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class Spacewalk : Ability
    {
        [SerializeField] private ShopItemInfo defaultSuit;
        [SerializeField] private ShopItemInfo premiumSuit;

        private SkinChange skinChange;
        private SpawnedCharacter character;

        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public override bool IsConcurrent => true;
        public override bool CanStayActivatedOnDeath => true;

        public override void Awake()
        {
            base.Awake();

            // SkinChange is looked up on the same character so a monster's chosen disguise can be
            // used as the base skin.
            skinChange = m_CharacterLocomotion.GetAbility<SkinChange>();
        }

        protected override void AbilityStarted()
        {
            base.AbilityStarted();

            // Precedence example: a monster player who has picked a victim's skin through
            // SkinChange starts from that skin. Before any pick, CurrentSkin is null and the human
            // skin is used.
            var humanSkin = Character.IsBot ? Character.GetHumanSkin() : Character.Player.IsMonster() && skinChange.CurrentSkin != null ? skinChange.CurrentSkin : Character.GetHumanSkin();

            if (humanSkin.skins.Contains(premiumSuit.name))
            {
                // already has premium spacewalk
                return;
            }

            // Replaces every skin part with just the default suit, on a copy so the shared skin is kept.
            humanSkin = JsonUtility.FromJson<SkinData>(JsonUtility.ToJson(humanSkin));
            // All skin parts are replaced by the single default suit entry.
            humanSkin.skins = new[] { defaultSuit.name };
            Character.SkinController.SetSkins(humanSkin, false);
        }

        protected override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);

            // The same choice as on start, so a disguise picked during the spacewalk becomes
            // visible once the spacewalk ends.
            var skin = Character.IsBot ? Character.GetHumanSkin() : Character.Player.IsMonster() && skinChange.CurrentSkin != null ? skinChange.CurrentSkin : Character.GetHumanSkin();
            Character.SkinController.SetSkins(skin, false);
        }
    }
}
