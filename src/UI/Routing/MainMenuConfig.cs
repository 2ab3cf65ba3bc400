/*
 * Defines the main-menu router table, pairing each path with the serialized menu component it
 * shows. Paths nest by slash-separated segments under roots such as "/auth", "/character",
 * "/create" and "/team". The same menu instance often appears under several parents, so one coins
 * shop, premium or rules screen can be opened from different places, each with its own path.
 * Because Route equality compares only the path, every path in the table needs to be unique, while
 * destinations may repeat.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Routing
{
    [System.Serializable]
    public class MainMenuConfig : RouterConfig
    {
        /// <summary>
        /// These three auth screens and the referral screen sit at or under their own root paths,
        /// outside "/character" and "/team".
        /// </summary>
        [SerializeField] private Menus.AuthMenu authMenu;
        [SerializeField] private Menus.AuthMimicryMenu authMimicryMenu;
        [SerializeField] private Menus.RecoverMimicryMenu recoverMimicryMenu;
        [SerializeField] private Menus.ReferralMenu referralMenu;

        /// <summary>
        /// Several of these menus, such as settings, shop, upgrade and premium, are reached under
        /// both "/character" and "/team"; characterEditorMenu and flagsMenu also serve "/create"
        /// and "/create/flags".
        /// </summary>
        [SerializeField] private Menus.CharacterMenu characterMenu;
        [SerializeField] private Menus.Team.TeamMenu teamMenu;
        [SerializeField] private Menus.SettingsMenu settingsMenu;
        [SerializeField] private Menus.ControlsMenu controlsMenu;
        /// <summary>
        /// shopMenu is reachable from both main branches and also from the monster settings screen
        /// at "/character/monster/shop".
        /// </summary>
        [SerializeField] private Menus.ShopMenu shopMenu;
        [SerializeField] private Menus.CoinsShopMenu coinsShopMenu;
        [SerializeField] private Menus.Monster.MonsterSettingsMenu monsterSettingsMenu;
        [SerializeField] private Menus.RulesMenu rulesMenu;
        [SerializeField] private Menus.LeaderboardMenu leaderboardMenu;
        [SerializeField] private Menus.FriendListMenu friendListMenu;
        [SerializeField] private Menus.CharacterEditorMenu characterEditorMenu;
        [SerializeField] private Menus.FlagsMenu flagsMenu;
        /// <summary>
        /// selectMapMenu and selectGameModeMenu each have a nested "rules" path that reuses
        /// rulesMenu.
        /// </summary>
        [SerializeField] private Menus.SelectMapMenu selectMapMenu;
        [SerializeField] private Menus.Components.SelectGameModeMenu selectGameModeMenu;
        [SerializeField] private Menus.Upgrade.UpgradeMenu upgradeMenu;
        [SerializeField] private Menus.Seasons.BattlePassMenu battlePassMenu;
        [SerializeField] private Menus.Seasons.PremiumMenu premiumMenu;
        [SerializeField] private Menus.SpecialOffers.SpecialOffersMenu specialOffersMenu;
        /// <summary>
        /// The layout editor is mounted under the settings screen in both branches, at
        /// "/character/settings/mapper" and "/team/settings/mapper".
        /// </summary>
        [SerializeField] private Mapping.UIMapperMenu mapperMenu;

        /// <summary>
        /// coinsShopMenu backs more paths than any other menu, appearing as the final "coins"
        /// segment under shop, offers, upgrade and other screens in both the "/character" and
        /// "/team" branches.
        /// </summary>
        public override Route[] Routes =>
            new Route[]
            {
                new Route("/auth", authMenu),
                new Route("/auth/mimicry", authMimicryMenu),
                new Route("/auth/mimicry/recover", recoverMimicryMenu),
                new Route("/character", characterMenu),
                new Route("/character/battle-pass", battlePassMenu),
                new Route("/character/battle-pass/coins", coinsShopMenu),
                new Route("/character/battle-pass/premium", premiumMenu),
                new Route("/character/coins", coinsShopMenu),
                new Route("/character/edit", characterEditorMenu),
                new Route("/character/edit/flags", flagsMenu),
                new Route("/character/friends", friendListMenu),
                new Route("/character/friends/premium", premiumMenu),
                new Route("/character/leaderboard", leaderboardMenu),
                new Route("/character/monster", monsterSettingsMenu),
                new Route("/character/monster/shop", shopMenu),
                new Route("/character/monster/shop/coins", coinsShopMenu),
                new Route("/character/offers", specialOffersMenu),
                new Route("/character/offers/coins", coinsShopMenu),
                new Route("/character/premium", premiumMenu),
                new Route("/character/rules", rulesMenu),
                new Route("/character/select-map", selectMapMenu),
                new Route("/character/select-map/rules", rulesMenu),
                new Route("/character/select-mode", selectGameModeMenu),
                new Route("/character/select-mode/rules", rulesMenu),
                new Route("/character/settings", settingsMenu),
                new Route("/character/settings/controls", controlsMenu),
                new Route("/character/settings/mapper", mapperMenu),
                new Route("/character/shop", shopMenu),
                new Route("/character/shop/coins", coinsShopMenu),
                new Route("/character/shop/offers", specialOffersMenu),
                new Route("/character/shop/offers/coins", coinsShopMenu),
                new Route("/character/shop/premium", premiumMenu),
                new Route("/character/upgrade", upgradeMenu),
                new Route("/character/upgrade/coins", coinsShopMenu),
                new Route("/create", characterEditorMenu),
                new Route("/create/flags", flagsMenu),
                new Route("/referral", referralMenu),
                new Route("/rules", rulesMenu),
                new Route("/team", teamMenu),
                new Route("/team/coins", coinsShopMenu),
                new Route("/team/offers", specialOffersMenu),
                new Route("/team/offers/coins", coinsShopMenu),
                new Route("/team/premium", premiumMenu),
                new Route("/team/settings", settingsMenu),
                new Route("/team/settings/controls", controlsMenu),
                new Route("/team/settings/mapper", mapperMenu),
                new Route("/team/shop", shopMenu),
                new Route("/team/shop/coins", coinsShopMenu),
                new Route("/team/shop/offers", specialOffersMenu),
                new Route("/team/shop/offers/coins", coinsShopMenu),
                new Route("/team/shop/premium", premiumMenu),
                new Route("/team/upgrade", upgradeMenu),
                new Route("/team/upgrade/coins", coinsShopMenu)
            };
    }
}
