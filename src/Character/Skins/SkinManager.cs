/*
 * Holds the skin asset catalogue and the local player's current human and monster skin. Init
 * stores them and, on each CurrentSkinChanged event, publishes the human skin to the local Photon
 * player. A remote player's skin arrives through OnPlayerPropertiesUpdate and is applied to their
 * spawned character. Random outfits are drawn from visible items minus an exclusion list.
 * CheckAvailableSkins unequips items the user does not own before it saves the skin.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Events;

namespace ElteVan.Mimicry.Character.Skins
{
	public class SkinManager : SceneSingleton<SkinManager>
	{
		/// <summary>
		/// Path to skins assets
		/// </summary>
		[SerializeField] private string itemsAssetsPath = "Assets/ScriptableObjects/Skins";

		[InspectorButton("UpdateSkins", "Update skins")]
		public int buttonUpdate;

		[SerializeField] private List<ShopItemInfo> skins;
		[SerializeField] private ShopItemInfo[] defaultSkins;
		[SerializeField] private Color defaultHairColor;

		[Header("Skins Categories")]
		[SerializeField] private ShopCategoryInfo clothingCategory;
		[SerializeField] private ShopCategoryInfo suitCategory;
		[SerializeField] private ShopCategoryInfo headCategory;
		[SerializeField] private ShopCategoryInfo hairCategory;
		[SerializeField] private ShopCategoryInfo hatCategory;
		[SerializeField] private ShopCategoryInfo maskCategory;
		[SerializeField] private ShopCategoryInfo glassesCategory;
		[SerializeField] private ShopCategoryInfo bodyCategory;
		[SerializeField] private ShopCategoryInfo legsCategory;
		[SerializeField] private ShopCategoryInfo footCategory;
		[SerializeField] private ShopCategoryInfo monsterCategory;

		private readonly Subscriptions subscriptions = new Subscriptions();

		private SkinData currentSkin;

		public SkinData CurrentSkin
		{
			get => currentSkin;
			// Assigning null stores a freshly built default outfit instead, so after the first
			// assignment the getter never returns null.
			set => currentSkin = value ?? GetDefaultSkinData();
		}

		public MonsterType CurrentMonsterSkin { get; set; }

		public List<ShopItemInfo> Skins => skins;
		public ShopItemInfo[] DefaultSkins => defaultSkins;

		public ShopCategoryInfo ClothingCategory => clothingCategory;
		public ShopCategoryInfo SuitCategory => suitCategory;
		public ShopCategoryInfo HeadCategory => headCategory;
		public ShopCategoryInfo HairCategory => hairCategory;
		public ShopCategoryInfo HatCategory => hatCategory;
		public ShopCategoryInfo BodyCategory => bodyCategory;
		public ShopCategoryInfo LegsCategory => legsCategory;
		public ShopCategoryInfo FootCategory => footCategory;
		public ShopCategoryInfo MaskCategory => maskCategory;
		public ShopCategoryInfo GlassesCategory => glassesCategory;
		public ShopCategoryInfo MonsterCategory => monsterCategory;

		public void Init(SkinData humanSkin, MonsterType monsterSkin)
		{
			CurrentSkin = humanSkin;
			CurrentMonsterSkin = monsterSkin;

			// Clearing first keeps repeated Init calls from stacking duplicate handlers.
			subscriptions.UnsubscribeAll();
			subscriptions.Add(EventBus.Subscribe<CurrentSkinChanged>(() =>
			{
				PhotonNetwork.LocalPlayer.SetHumanSkin(CurrentSkin);
			}));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			subscriptions.UnsubscribeAll();
		}

		public ShopItemInfo GetSkinInfo(string skinId) => Skins.Single(skin => skin.name == skinId);
		/// <summary>
		/// Results follow catalogue order, not the order of data.skins, and names missing from the
		/// catalogue are dropped.
		/// </summary>
		public ShopItemInfo[] GetSkinsInfo(SkinData data) => Skins.Where(skin => data.skins.Contains(skin.name)).ToArray();
		public ShopItemInfo[] GetSkinsInfo(ShopCategoryInfo category, bool visible = true) => Skins.Where(skin => skin.category == category && skin.visible == visible).ToArray();

		private SkinData GetDefaultSkinData()
		{
			// Both lookups throw unless defaultSkins holds exactly one head and exactly one male
			// HairInfo.
			var head = defaultSkins.Single(x => x.category == HeadCategory);
			var hair = defaultSkins.Single(x => x is HairInfo hair && hair.gender == Gender.Man);
			return new SkinData
			{
				gender = Gender.Man,
				head = head.name,
				hairColor = defaultHairColor,
				hair = hair.name,
				skins = defaultSkins.Select(x => x.name).ToArray(),
			};
		}

		public SkinData GetRandomSkinData()
		{
			// Integer Range excludes its maximum, so this yields 0 or 1, an even split.
			var gender = UnityEngine.Random.Range(0, 2) == 0 ? Gender.Man : Gender.Woman;
			var head = string.Empty;
			var hair = string.Empty;

			var skins = new List<string>();

			// Candidates are visible items not named in exceptedBotSkins; that field's initializer
			// runs at construction, so it is filled before this call.
			var availableSkins = this.skins.Where(x => x.visible && !exceptedBotSkins.Contains(x.name)).ToArray();

			if (gender == Gender.Man)
			{
				head = availableSkins.Where(x => x is HeadInfo { gender: Gender.Man }).ToArray().Random().name;
				hair = availableSkins.Where(x => x is HairInfo { gender: Gender.Man }).ToArray().Random().name;
			}
			else
			{
				head = availableSkins.Where(x => x is HeadInfo { gender: Gender.Woman }).ToArray().Random().name;
				hair = availableSkins.Where(x => x is HairInfo { gender: Gender.Woman }).ToArray().Random().name;
			}

			// The head always joins the list. The hair name is stored in its own field but joins
			// the list only in the glasses branch below.
			skins.Add(head);

			// One in three outfits is a single suit item; the rest get body, legs and feet plus
			// one accessory.
			if (UnityEngine.Random.Range(0, 3) == 0)
			{
				skins.Add(availableSkins.Where(x => x.category == SuitCategory).ToArray().Random().name);
			}
			else
			{
				skins.Add(availableSkins.Where(x => x.category == BodyCategory).ToArray().Random().name);
				skins.Add(availableSkins.Where(x => x.category == LegsCategory).ToArray().Random().name);
				skins.Add(availableSkins.Where(x => x.category == FootCategory).ToArray().Random().name);

				// Values 0, 1 and 2 each pick mask, hat or glasses, so each accessory appears in
				// two of nine outfits overall (2/3 × 1/3).
				var optionalSkins = UnityEngine.Random.Range(0, 3);
				switch (optionalSkins)
				{
					case 0:
						skins.Add(availableSkins.Where(x => x.category == MaskCategory).ToArray().Random().name);
						break;
					case 1:
						skins.Add(availableSkins.Where(x => x.category == HatCategory).ToArray().Random().name);
						break;
					case 2:
						skins.Add(availableSkins.Where(x => x.category == GlassesCategory).ToArray().Random().name);
						skins.Add(hair);
						break;
				}
			}

			return new SkinData
			{
				gender = gender,
				head = head,
				hairColor = defaultHairColor,
				hair = hair,
				skins = skins.ToArray()
			};
		}

		public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
		{
			// Changes for the local player are ignored; a remote player's new human skin is
			// applied to their character only if one is spawned.
			if (changedProps.TryGetHumanSkin(out var skinData) && !targetPlayer.IsLocal)
			{
				var character = SpawnManager.Instance.GetCharacter(targetPlayer);
				character?.SkinController.SetSkins(skinData, false);
			}
		}

		private string[] exceptedBotSkins = new string[]
		{
			"ManHairstyleHat",
			"WonanHairstyleHat",
			"Ninja",
			"SpaceSuitGlow",
			"SpaceSuit",
			"Surgeon",
		};

		public async Task CheckAvailableSkins()
		{
			// Loads the owned game items and the stored skin; the stored skin supplies
			// replacements for unowned items.
			var items = await UserService.GameItems.GetValue();
			var availableSkins = await UserService.GetCurrentSkin();

			var skins = GetSkinsInfo(availableSkins);
			var equippedSkins = GetSkinsInfo(CurrentSkin);
			foreach (var skin in equippedSkins)
			{
				// Head and hair are never checked for ownership.
				if (skin.category == HeadCategory || skin.category == HairCategory)
				{
					continue;
				}

				// An equipped item counts as owned when a game item references it with an
				// inventory entry, or when it is a default; SingleOrDefault throws if two game
				// items reference the same skin.
				if (items.SingleOrDefault(x => x.info == skin)?.inventoryItem == null && DefaultSkins.Contains(skin) == false)
				{
					// The replacement is the stored skin's item in the same category. If there is
					// none, the item is only deselected. This also throws if the stored skin has
					// two items in that category.
					var item = skins.SingleOrDefault(x => x.category == skin.category);
					EventBus.Dispatch(new ShopItemSelected(skin, false));
					if (item != null)
					{
						EventBus.Dispatch(new ShopItemSelected(item, true));
					}
				}
			}

			// Saves CurrentSkin as it stands after the dispatches above.
			await UserService.SetCurrentSkin(CurrentSkin);
		}
	}
}
