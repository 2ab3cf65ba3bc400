/*
 * Runs the screen where the player creates or edits their character's name, flag and skin.
 * OnEnable captures whether the router can go back. That choice sets the title, the save label and
 * the back button's visibility, and it also decides where saving navigates. OnEnable also adds the
 * editor scene, hides the menu's 3D character and subscribes to the stored name and flag and to
 * flag-picker events. OnDisable undoes the scene and visibility changes. Saving writes the name,
 * flag and skin, then updates the Photon nickname. Backing out after confirmation reloads the
 * stored skin, dropping unsaved previews.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using I2.Loc;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElteVan.Mimicry.UI.Menus
{
    public class CharacterEditorMenu : TabMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_InputField nameInput;
        [SerializeField] private Button flagButton;
        [SerializeField] private Image flagImage;
        [SerializeField] private Button saveButton;
        
        /// <summary>
        /// Kept hidden while this menu is active and reactivated in OnDisable.
        /// </summary>
        [SerializeField] private GameObject menuCharacter3d;

        private TMP_Text saveButtonText;

        private LevelManager LevelManager => GameManager.Instance.LevelManager;
        private SkinManager SkinManager => SkinManager.Instance;
        private FadeManager FadeManager => GameManager.Instance.FadeManager;
        private FlagsManager FlagsManager => GameManager.Instance.FlagsManager;

        // ReSharper disable once InconsistentNaming
        public User.Settings.SettingsManager SettingsManager => User.Settings.SettingsManager.Instance;
        
        /// <summary>
        /// Flag picked in this session but not yet saved; it is sent to the flags menu as the
        /// current choice and compared with the stored flag on save.
        /// </summary>
        private string editedFlag;

        protected override void Awake()
        {
            base.Awake();
            
            saveButtonText = saveButton.GetComponentInChildren<TMP_Text>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Captured once per activation: true means editing an existing character reached from
            // another route; false means this is the root route for first creation.
            var canBack = router.CanBack;
            
            LevelManager.AddScene(SceneType.CreateEditMenu);
            menuCharacter3d.SetActive(false);

            backButton.gameObject.SetActive(canBack);
            titleText.text = canBack 
                ? Strings.editCharacter
                : Strings.createCharacter;
            
            saveButtonText.text = canBack 
                ? Strings.save 
                : Strings.create;

            // Both flag sources feed OnFlagChanged, so a flag chosen in the flags menu replaces
            // the stored one on screen until saved. The name and flag subscriptions invoke
            // immediately to fill in current values.
            subscriptions
                .Add(backButton.onClick.Subscribe(OnBackClick))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(OnBackClick))
                .Add(UserService.DisplayName.Subscribe(value => nameInput.text = value, invoke: true))
                .Add(flagButton.onClick.Subscribe(() => router.Push("/flags", FlagsMenu.CreateArguments(editedFlag))))
                .Add(UserService.Flag.Subscribe(OnFlagChanged, true))
                .Add(EventBus.Subscribe<FlagSelected>(e => OnFlagChanged(e.name)))
                .Add(saveButton.onClick.Subscribe(OnSaveClick));

            // Only the first-creation path dispatches this analytics event.
            if (!canBack)
            {
                EventBus.Dispatch(new UserEvent("first_create_character"));
            }
        }

        private void OnFlagChanged(string flag)
        {
            logger.Trace(nameof(OnFlagChanged), flag);
            
            var sprite = FlagsManager.GetOrDefault(flag);
            flagImage.sprite = sprite;
            // The sprite's name is stored rather than the flag argument, so editedFlag names the
            // flag actually displayed.
            editedFlag = sprite.name;
        }

        /// <summary>
        /// Any failure hides the loading indicator before showing an alert. Localized errors show
        /// their own message, and all others show a generic one. On success, SaveCharacter hides
        /// the indicator itself.
        /// </summary>
        private async Task OnSaveClick()
        {
            try
            {
                BaseMenu.LoadingIndicator.Show();
                await SaveCharacter();
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                
                BaseMenu.LoadingIndicator.Hide();
                await SceneSingleton<DefaultAlert>.Instance.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);
                
                BaseMenu.LoadingIndicator.Hide();
                await SceneSingleton<DefaultAlert>.Instance.Show(Strings.unknownError);
            }
        }
        
        private async Task SaveCharacter()
        {
            await UserService.SetDisplayName(nameInput.text);

            var player = PhotonNetwork.LocalPlayer; 
            // The nickname is read back from the user service after saving the name, so Photon
            // gets the service's colored form rather than the raw input.
            var newNick = await UserService.ColoredDisplayName.GetValue();
            player.NickName = newNick;

            var oldFlag = await UserService.Flag.GetValue();
            // Skips the write when nothing is selected or the flag is unchanged, e.g. stored "x"
            // and edited "x".
            if (!string.IsNullOrEmpty(editedFlag) && editedFlag != oldFlag)
            {
                await UserService.SetFlag(editedFlag);
            }
            
            // The fade covers the scene removal and route change that follow.
            await FadeManager.FadeIn(0);
            BaseMenu.LoadingIndicator.Hide();

            // Every item of the current skin except head and hair is announced as selected.
            var shopInitInfoList = SkinManager.GetSkinsInfo(SkinManager.CurrentSkin)
                .Where(x => x.category != SkinManager.HeadCategory && x.category != SkinManager.HairCategory);
            foreach (var shopInitInfo in shopInitInfoList)
            {
                EventBus.Dispatch(new ShopItemSelected(shopInitInfo, true));
            }
            
            await UserService.SetCurrentSkin(SkinManager.CurrentSkin);
            await LevelManager.RemoveSceneAsync(SceneType.CreateEditMenu);

            // Editing returns to the previous route. Creation uses Replace so the editor can't be
            // navigated back to.
            if (router.CanBack)
            {
                router.Back();
            }
            else
            {
                GameManager.Instance.IsNewCharacter = true;
                // The rules screen is shown only in the default game mode on first launch.
                if (SettingsManager.GameMode == ElteVan.Mimicry.Game.Modes.GameMode.Default && SettingsManager.IsFirstLaunch)
                {
                    router.Replace("/rules");
                    EventBus.Dispatch(new UserEvent("first_rules_start"));
                }
                else
                {
                    router.Replace("/character");
                }
            }
        }

        private async Task OnBackClick()
        {
            // Needed because the Esc handler is subscribed even in creation mode, where the back
            // button is hidden.
            if (!router.CanBack)
            {
                logger.Warn("can't go back");
                return;
            }
            
            var confirmationTitle = Strings.leaveCharacterEditorConfirmationTitle;
            var confirmationDescription = Strings.leaveCharacterEditorConfirmationDescription;
            var confirmResult = await SceneSingleton<DefaultConfirmation>.Instance.Confirm(confirmationTitle, confirmationDescription);
            
            if (confirmResult)
            {
                BaseMenu.LoadingIndicator.Show();

                try
                {
                    // Restores the saved skin, discarding previewed changes. The finally block
                    // hides the indicator even if loading or fading throws, and then the scene
                    // removal and navigation are skipped.
                    SkinManager.CurrentSkin = await UserService.GetCurrentSkin();
                    await FadeManager.FadeIn(0);
                }
                finally
                {
                    BaseMenu.LoadingIndicator.Hide();
                }
                
                await LevelManager.RemoveSceneAsync(SceneType.CreateEditMenu);

                router.Back();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            // Unity's bool conversion is false for a destroyed object, so this avoids touching it
            // during teardown.
            if (menuCharacter3d)
            {
                menuCharacter3d.SetActive(true);
            }
            
            // Pairs with AddScene in OnEnable so the editor scene is removed whenever the menu is
            // disabled.
            LevelManager.RemoveScene(SceneType.CreateEditMenu);
        }
    }
}
