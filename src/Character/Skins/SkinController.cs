using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Character.Skins.Items;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Character.Skins
{
    /// <summary>
    /// A controller class that handles the character skins and their properties in game.
    /// </summary>
    public class SkinController : MonoBehaviour
    {
        /* Subscriptions access the events through the event bus class so we need
        * to keep track of those subscriptions to unsubscribe them when disabled. */
        private readonly Subscriptions subscriptions = new Subscriptions();

        // Hair color changed event.
        public event Action<Color> onHairColorChanged = a => { };

        // Body material changed event.
        public event Action<Material> onBodyMaterialChanged = a => { };

        [SerializeField] private bool autoInit;
        [SerializeField] private bool processingSkins;

        // Gender Objects of the skin controller.
        [SerializeField] private GenderObject[] genderObjects;

        // All the monsters in the skin controller
        [SerializeField] private MonsterObject[] monsters;

        // The skin handler script object, which handles all skins for this skin controller.
        [SerializeField] private SkinHandler skinHandler;

        // Whether this local controller mirrors the shared current skin.
        private bool mirrorsCurrentSkin;

        // List of skinnable objects, which are controllable by this controller.
        private readonly List<SkinBase> skins = new List<SkinBase>();

        // The SkinManager scene singleton instance.
        private SkinManager SkinManager => SkinManager.Instance;

        /// <summary>
        /// Current skin of the skin manager.
        /// </summary>
        private SkinData CurrentSkin => SkinManager.CurrentSkin;

        // Logger
        private readonly Logger logger = Logger.Create<SkinController>(LogLevel.Trace);

        private void OnEnable()
        {
            // Auto-init controllers take the shared current skin every time they are enabled, so
            // subscriptions made in Init are added again on each enable.
            if(autoInit)
                Init(SkinManager.CurrentSkin, true);
            else if (mirrorsCurrentSkin)
                SubscribeToCurrentSkin();
        }

        private void SubscribeToCurrentSkin()
        {
            subscriptions.Add(EventBus.Subscribe<CurrentSkinChanged>(args => { SetSkins(CurrentSkin); }));
        }

        private void OnDisable()
        {
            // Dropping every subscription here stops events from reaching a disabled controller,
            // and lets OnEnable subscribe again without duplicates.
            subscriptions.UnsubscribeAll();
        }

        public void Init(SkinData data, bool isLocal = false)
        {
            // Child skins are gathered and initialised once, so a second Init call reuses the same
            // list instead of adding duplicates.
            if (!skins.Any())
            {
                skins.AddRange(GetComponentsInChildren<SkinBase>(true));
                foreach (var x in skins)
                {
                    x.Init();
                }
            }

            if(isLocal)
            {
                if (autoInit)
                {
                    subscriptions
                        .Add(EventBus.Subscribe<ShopItemSelected>(OnShopItemSelected))
                        .Add(EventBus.Subscribe<HairColorChanged>(args =>
                            {
                                CurrentSkin.hairColor = args.color;
                                UpdateHairColor(args.color);
                            }));
                }
                else
                {
                    // Other local controllers only mirror the shared current skin, so they redraw
                    // whenever it is replaced.
                    mirrorsCurrentSkin = true;
                    SubscribeToCurrentSkin();
                }
            }

            // The handler is given the skins before SetSkins, because SetSkins passes the data on
            // to it.
            skinHandler.Init(skins);
            SetSkins(data);
        }

        /// <summary>
        /// Set skin properties.
        /// </summary>
        /// <param name="data">Skin data.</param>
        /// <param name="skinsSet">Are skins initialized or not.</param>
        public void SetSkins(SkinData data, bool skinsSet = false)
        {
            UpdateGenderObjects(data.gender);
            if (!skinsSet)
            {
                skinHandler.SetSkins(data);
            }

            UpdateHairColor(data.hairColor);
            // Applying any normal skin data always hides the monster outfits.
            monsters.ForEach(x => { x.monster.SetActive(false); });
            logger.Log("Skins: " + string.Join(", ", data.skins));
        }

        /// <summary>
        /// Update gender objects.
        /// </summary>
        /// <param name="gender">Gender to update this skin controller with.</param>
        private void UpdateGenderObjects(Gender gender)
        {
            foreach (var genderObject in genderObjects)
            {
                genderObject.objects.ForEach(x =>
                {
                    // Only the objects of the matching gender stay active, so a gender with no
                    // entry leaves every gender object hidden.
                    x.SetActive(genderObject.gender == gender);
                });
            }
        }

        /// <summary>
        /// Update hair color with hair color changed event.
        /// </summary>
        /// <param name="color">Color to update hair color with.</param>
        private void UpdateHairColor(Color color)
        {
            // The hair colour is only raised as an event, so listeners do the actual recolouring.
            onHairColorChanged(color);
        }

        /// <summary>
        /// Shop item selected event.
        /// </summary>
        private void OnShopItemSelected(ShopItemSelected args)
        {
            // Controllers that do not process skins ignore shop selections, even if they are
            // subscribed.
            if (!processingSkins)
                return;

            var item = args.item;
            // Clothing is matched by its parent category, while suits and monsters are matched by
            // their own category.
            if (item.category.parentCategory == SkinManager.ClothingCategory
                    || item.category == SkinManager.SuitCategory)
            {
                if (args.selected)
                {
                    skinHandler.PutOnItem(item);
                }
                else
                {
                    skinHandler.RemoveItem(item);
                }
                
                // Assign the skin manager skin string to updated skins.
                CurrentSkin.skins = skinHandler.GetCurrentSkins();
                // skinsSet is true because the handler already holds the change, so only gender
                // objects, hair colour and monster visibility are refreshed.
                SetSkins(CurrentSkin, true);
            } else if (args.selected
                       && item.category == SkinManager.MonsterCategory)
            {
                /* If this skin controller has monster assets we should also hide
                 * normal gender objects. */
                genderObjects.ForEach(x =>
                {
                    x.objects.ForEach(y =>
                    {
                        y.SetActive(false);
                    });
                });
                
                monsters.ForEach(x =>
                {
                    x.monster.SetActive(false);
                });
                // Single throws unless exactly one monster entry matches the item, so each monster
                // shop item needs exactly one entry here.
                monsters.Single(x => x.info == item)
                    .monster.SetActive(true);
            }
        }

        /// <summary>
        /// Connected to the skin handler functions that put on and remove skins.
        /// Here we can change any material associated with the skin property.
        /// </summary>
        /// <param name="material"></param>
        public void BodyMaterialChanged(Material material)
        {
            onBodyMaterialChanged(material);
        }

        private void OnDestroy()
        {
            // Each child skin is cleared when the controller is destroyed, including skins
            // collected while inactive.
            skins.ForEach(x => x.Clear());
        }
    }

    [Serializable]
    public class GenderObject
    {
        public Gender gender;
        public GameObject[] objects;
    }

    [Serializable]
    public class MonsterObject
    {
        public ShopItemInfo info;
        public GameObject monster;
    }

    /// <summary>
    /// Skin data class for JSON serialization.
    /// </summary>
    [Serializable]
    public class SkinData
    {
        public Gender gender;
        public string head;
        public string hair;
        /// <summary>
        /// Defaults give new data a usable colour and an empty skin list, so string.Join and the
        /// skin handler always get a non-null array.
        /// </summary>
        public JsonColor hairColor = new JsonColor();

        public string[] skins = new string[0];

        /// <summary>
        /// Override to return JSON string.
        /// </summary>
        /// <returns>Skin data in JSON string format.</returns>
        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
