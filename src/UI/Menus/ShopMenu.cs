/*
 * Runs the shop screen. While enabled it loads the shop's 3D scene, moves the main camera to a
 * pivot with its own field of view and restores the saved camera values on disable. Category menus
 * report choices as GameItemSelected events; OnGameItemSelected then shows or hides the buy button
 * and name panel and rebroadcasts them as ShopItemSelected. The buy button sends chests to an info
 * popup, premium game items to the premium route and everything else through ConfirmPurchase
 * before PurchaseItem. Selecting a tab activates it together with its parent and first child
 * category, then moves or slides the shared panel to the tab's x.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class ShopMenu : TabMenu, IBeforeActivate
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private GameObject panel;

        /// <summary>
        /// Units of panel local x per second; a slide takes distance / speed, e.g. 600 / 1200 = 0.5
        /// s.
        /// </summary>
        [SerializeField]
        private float panelSlideSpeed;

        [SerializeField]
        private GameObject shopMenu3d;
        [SerializeField]
        private Transform characterMenu;
        [SerializeField]
        private Transform cameraPivot;

        [SerializeField]
        private GameObject itemNamePanel;
        [SerializeField]
        private Localize itemName;
        [SerializeField]
        private Localize itemDescription;

        [SerializeField]
        private Button coinShopButton;
        [SerializeField]
        private Button offersShopButton;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private PurchaseConfirmation purchaseConfirmation;

        /// <summary>
        /// The name and description panel is shown only for items whose category or root category
        /// is listed here.
        /// </summary>
        [SerializeField]
        private ShopCategoryInfo[] visibleItemNameCategories;
        [SerializeField]
        private ShopCategoryInfo specialOfferCategory;
        [SerializeField]
        private ShopCategoryInfo gameCategory;
        [SerializeField]
        private ShopCategoryInfo chestCategory;

        /// <summary>
        /// Handle of the slide in progress, kept so a new tab selection can stop it first.
        /// </summary>
        private Coroutine slidePanelRoutine;
        /// <summary>
        /// Camera values saved in OnEnable before being overwritten, and put back in OnDisable.
        /// </summary>
        private Vector3 cameraPositionBackup;
        private float cameraFieldOfViewBackup;

        private GameItem selectedItem;

        private ShopManager ShopManager => SceneSingleton<ShopManager>.Instance;
        private SkinManager SkinManager => SceneSingleton<SkinManager>.Instance;

        private LevelManager LevelManager => Singleton<GameManager>.Instance.LevelManager;

        /// <summary>
        /// Filters the tab list again on every access and builds a new array each time.
        /// </summary>
        private ShopTab[] ShopTabs => tabs.OfType<ShopTab>().ToArray();

        private Camera MainCamera => Camera.main;

        /// <summary>
        /// The camera position and field of view are saved before they are overwritten, so
        /// OnDisable can restore the exact values from before the shop opened. The item name panel
        /// starts hidden until a selection arrives.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            LevelManager.AddScene(SceneType.ShopMenu);

            shopMenu3d.SetActive(true);
            itemNamePanel.SetActive(false);
            
            var mainCameraTransform = MainCamera.transform;
            cameraPositionBackup = mainCameraTransform.position;
            mainCameraTransform.position = cameraPivot.position;
            
            cameraFieldOfViewBackup = MainCamera.fieldOfView;
            MainCamera.fieldOfView = 37;

            SetCharacterPosition();
            
            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back))
                .Add(coinShopButton.onClick.Subscribe(() => router.Push("/coins")))
                .Add(offersShopButton.onClick.Subscribe(() => router.Push("/offers")))
                .Add(EventBus.Subscribe<GameItemSelected>(OnGameItemSelected))
                .Add(buyButton.onClick.Subscribe(PurchaseSelectedItem));

            EventBus.Dispatch(new ShopMenuEnabled(true));
        }


        /// <summary>
        /// Shifts the character along x by the screen's aspect ratio; for 1920x1080 the ratio is
        /// about 1.778, so x ≈ 19.94 − 0.853 ≈ 19.09.
        /// </summary>
        private void SetCharacterPosition()
        {
            var ratio = (float) Screen.width / Screen.height;
            var position = characterMenu.position;
            var x = 19.94f - 0.48f * ratio;
            characterMenu.position = new Vector3(x, position.y, position.z);
        }

        /// <summary>
        /// Routes the base class's tab selection to the ShopTab overload; passing a tab that is not
        /// a ShopTab throws InvalidCastException.
        /// </summary>
        protected override void SelectTab(Tab tab) => SelectTab((ShopTab) tab);

        /// <summary>
        /// Deselect events clear the menu's own state, and both cases are then forwarded as
        /// ShopItemSelected with the item's info.
        /// </summary>
        private void OnGameItemSelected(GameItemSelected e)
        {
            logger.Trace("OnGameItemSelected", e.item.info.name, e.selected);
            if (e.selected)
                SetSelectedItem(e.item);
            else
                ClearSelection();
            EventBus.Dispatch(new ShopItemSelected(e.item.info, e.selected));
        }

        /// <summary>
        /// The buy button is shown only for items that can be bought; the name panel follows
        /// visibleItemNameCategories.
        /// </summary>
        private void SetSelectedItem(GameItem item)
        {
            selectedItem = item;
            buyButton.gameObject.SetActive(item.AvailableForPurchase);
            if (visibleItemNameCategories.Contains(item.info.RootCategory) || visibleItemNameCategories.Contains(item.info.category))
            {
                itemNamePanel.SetActive(true);
                itemName.Term = item.info.ShopNameTerm;
                itemDescription.Term = item.info.ShopDescriptionTerm;
            }
            else
            {
                itemNamePanel.SetActive(false);
            }
        }

        private void ClearSelection()
        {
            selectedItem = null;
            buyButton.gameObject.SetActive(false);
            itemNamePanel.SetActive(false);
        }

        /// <summary>
        /// Checks run in order: chest category opens the chest info popup, game-category items
        /// whose name contains "Premium" open the premium route without fade, and only the rest go
        /// through confirmation. The "offer_purchase_shop" analytic name is passed only for
        /// special-offer items.
        /// </summary>
        private async Task PurchaseSelectedItem()
        {
            logger.Trace("PurchaseSelectedItem", selectedItem.info.name);
            if (selectedItem.info.category == chestCategory)
            {
                SceneSingleton<ChestInfoNotification>.Instance.ShowInfo(selectedItem.info);
            }
            else if (selectedItem.info.category == gameCategory && selectedItem.info.name.Contains("Premium"))
            {
                router.Push("/premium", Router.GetOptionsArguments(NavigationOptions.NoFade));
            }
            else if (await ConfirmPurchase(selectedItem))
            {
                var analyticName = selectedItem.info.category == specialOfferCategory ? "offer_purchase_shop" : null;
                PurchaseItem(selectedItem, analyticName);
            }
        }

        /// <summary>
        /// Non-virtual currencies skip the dialog and return true at once. Virtual-currency items
        /// fill the popup with the icon, price amount, currency color and icon, premium marker and
        /// name, then await the user's answer.
        /// </summary>
        public async Task<bool> ConfirmPurchase(GameItem item)
        {
            if (!item.price.currency.isVirtual)
                return true;
            
            purchaseConfirmation.itemIconImage.sprite = item.info.shopIcon;
            purchaseConfirmation.yesButtonText.text = item.price.amount.ToString();
            purchaseConfirmation.yesButtonText.color = item.price.currency.textColor;
            purchaseConfirmation.yesButtonIconImage.sprite = item.price.currency.icon;
            purchaseConfirmation.premiumImage.enabled = item.IsPremiumRequired;
            purchaseConfirmation.inventoryItemTitleText.Term = item.info.ShopNameTerm;
            
            return await purchaseConfirmation.Confirm();
        }

        /// <summary>
        /// Reselecting the current tab is ignored. The first selection has no previous position, so
        /// the panel jumps straight to the tab's x, and later selections slide it. The selection is
        /// cleared first because the previous category's item no longer applies.
        /// </summary>
        private void SelectTab(ShopTab tab)
        {
            if (tab == currentTab)
            {
                logger.Warn(tab.name, "is already active, selection will be ignored");
                return;
            }

            logger.Log(tab.name);
            ClearSelection();
            if (currentTab == null)
            {
                SelectHierarchy(tab);
                MovePanel(tab.panelX);
            }
            else
            {
                SelectHierarchy(tab);
                SlidePanel(tab.panelX);
            }

            currentTab = tab;
        }

        /// <summary>
        /// Deactivates every shop tab, then activates the chosen one, highlights its parent's
        /// button and activates its first child category. When the child shows different content,
        /// the chosen tab's content is hidden so only the child's list is visible. First throws
        /// when no tab matches the parent or child category.
        /// </summary>
        private void SelectHierarchy(ShopTab tab)
        {
            foreach (var t in ShopTabs)
                ActivateTab(t, false);
            ActivateTab(tab, true);

            var category = tab.category;
            if (ShopManager.TryGetParentCategory(category, out var parentCategory))
            {
                var parent = ShopTabs.First(x => x.category == parentCategory);
                ActivateTabButton(parent, true);
            }

            if (ShopManager.TryGetFirstChildCategory(category, out var childCategory))
            {
                var child = ShopTabs.First(x => x.category == childCategory);
                if (tab.content != child.content) 
                    ActivateTabContent(tab, false);
                ActivateTab(child, true);
            }
        }

        /// <summary>
        /// Does nothing when the panel is already at the target. A running slide is stopped first,
        /// and the new one starts from the panel's current position, so a change mid-slide
        /// continues smoothly from where it is.
        /// </summary>
        private void SlidePanel(float x)
        {
            var fromX = panel.transform.localPosition.x;
            var toX = x;
            if (!Mathf.Approximately(fromX, toX))
            {
                if (slidePanelRoutine != null)
                    StopCoroutine(slidePanelRoutine);
                slidePanelRoutine = StartCoroutine(SlidePanelRoutine(fromX, toX, panelSlideSpeed));
            }
        }

        /// <summary>
        /// Moves at constant speed: from 0 to 600 at 1200 takes 0.5 s, and t goes from 0 toward 1
        /// with frame time. The final MovePanel puts the panel exactly on toX, since the last
        /// frame's t stays below 1.
        /// </summary>
        private IEnumerator SlidePanelRoutine(float fromX, float toX, float speed)
        {
            var duration = Mathf.Abs(toX - fromX) / speed;
            var elapsed = 0f;

            while (elapsed < duration)
            {
                var t = elapsed / duration;
                var x = Mathf.Lerp(fromX, toX, t);
                MovePanel(x);
                elapsed += Time.deltaTime;
                yield return null;
            }

            MovePanel(toX);
        }

        private void MovePanel(float x)
        {
            panel.transform.SetX(x);
        }

        /// <summary>
        /// Returns at once when value is true; when it is false, it awaits
        /// SkinManager.CheckAvailableSkins.
        /// </summary>
        public async Task OnBeforeActivateAsync(bool value)
        {
            if (value)
                return;

            await SkinManager.CheckAvailableSkins();
        }
        
        /// <summary>
        /// The camera and 3D scene are tested with Unity's null check, which is false for destroyed
        /// objects, so the restore is skipped when they are already gone. Each tab's category menu
        /// drops its selection so the shop reopens with nothing selected, and any open purchase
        /// confirmation is canceled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            ClearSelection();
            foreach (var t in ShopTabs)
                t.menu.ClearSelection();

            if (MainCamera)
            {
                MainCamera.transform.position = cameraPositionBackup;
                MainCamera.fieldOfView = cameraFieldOfViewBackup;
            }

            if (shopMenu3d)
            {
                shopMenu3d.SetActive(false);
                LevelManager.RemoveScene(SceneType.ShopMenu);
            }

            if (purchaseConfirmation)
                purchaseConfirmation.Canceled();

            EventBus.Dispatch(new ShopMenuEnabled(false));
        }
    }
}
