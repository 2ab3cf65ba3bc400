/*
 * Runs a skill upgrade as confirm, server call, then notification, with a loading indicator around
 * the call and failures shown as alerts.
 */
using System;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.UI.Menus.Upgrade
{
    public partial class UpgradeMenu
    {
        /// <summary>
        /// Asks to confirm the price, upgrades the skill on the server (type "human" or "monster")
        /// and shows the upgrade; a refused upgrade shows its error.
        /// </summary>
        private async void UpgradeSkill(CharacterType type, string skillId, string skillName, string price, CurrencyInfo coinInfo)
        {
            // Declining ends here with no server call; a coinInfo that tests false passes no icon.
            if (!await SceneSingleton<UpgradeConfirmation>.Instance.Confirm(skillName, price, coinInfo ? coinInfo.icon : null))
            {
                return;
            }

            try
            {
                LoadingIndicator.Show();
                // The enum name is lowercased to form the server type, so a member named Monster
                // is sent as "monster".
                await UserService.UpgradeSkill(type.ToString().ToLowerInvariant(), skillId);
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                await Alert.Show(e.LocalizedMessage);
                return;
            }
            catch (Exception e)
            {
                logger.Error(e);
                await Alert.Show(Strings.unknownError);
                return;
            }
            finally
            {
                // Runs after the catch block finishes, so on failure the indicator stays up until
                // the awaited alert's task completes.
                LoadingIndicator.Hide();
            }

            await SceneSingleton<UpgradeNotification>.Instance.Show(skillName);
        }
    }
}
