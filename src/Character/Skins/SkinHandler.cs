/*
 * Keeps one SkinConfig per skin category and decides which shop item each category shows when
 * items are loaded, worn, removed or edited. Init fills every config with the skins of its
 * category. SetSkins, PutOnItem, RemoveItem and EditCharacter change the current items and then
 * refresh the configs. The SkinManager's CurrentSkin holds the saved head, hair and gender, and
 * hair and head fall back to these values. Most lookups use Single, so each category must appear
 * exactly once in skinConfigs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Skins.Items;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Character.Skins
{
	[Serializable]
	public class SkinHandler
	{
		public SkinConfig[] skinConfigs;
		
		private SkinManager SkinManager => SceneSingleton<SkinManager>.Instance;
		private SkinData CurrentSkin => SceneSingleton<SkinManager>.Instance.CurrentSkin;

		/// <summary>
		/// Single throws unless exactly one config has the hair category.
		/// </summary>
		private SkinConfig HairConfig => skinConfigs.Single(x => x.category == SkinManager.HairCategory);
		
		public void Init(List<SkinBase> skins)
		{
			foreach (var skinConfig in skinConfigs)
			{
				// Skins whose category matches no config are dropped, and a config with no
				// matching skins gets an empty array.
				var filteredSkins = skins.Where(x => x.Category == skinConfig.category);
				skinConfig.skins = filteredSkins.ToArray();
			}
		}

		public void SetSkins(SkinData skinData)
		{
			// Clearing every config first means categories absent from skinData end up empty
			// instead of keeping old items. UpdateSkins then refills the required ones.
			skinConfigs.ForEach(x => { x.SetCurrentItem(null); });
			
			var skinsInfo = SkinManager.GetSkinsInfo(skinData);
			
			foreach (var info in skinsInfo)
			{
				var skinCategory = skinConfigs.Single(x => x.category == info.category);
				skinCategory.currentItem = info;

				// A head from skinData becomes the saved head only when none is saved yet, so
				// UpdateSkins has a head name to fall back to.
				if (skinCategory.category == SkinManager.HeadCategory && string.IsNullOrEmpty(CurrentSkin.head))
				{
					CurrentSkin.head = info.name;
				}
			}
				
			UpdateSkins();
		}

		public void PutOnItem(ShopItemInfo item)
		{
			// Head and hair alter the character itself rather than being worn over it, so they
			// take the EditCharacter path.
			if (item.category == SkinManager.HeadCategory || item.category == SkinManager.HairCategory)
			{
				EditCharacter(item);
				return;
			}
			
			var skinConfig = skinConfigs.Single(x => x.category == item.category);
			skinConfig.SetCurrentItem(item);

			var skinConfigsToReset = new List<SkinConfig>();
			
			// The first pass finds other worn configs whose selected skins reject the new item,
			// either by its whole category or by its name.
			foreach (var config in skinConfigs)
			{
				if(config.currentItem == null) { continue; }
				if(config.currentItem.category == item.category) { continue; }
				
				if (config.SelectedSkins.Any(x =>
				    {
					    return x.IncompatibleCategories.Contains(item.category) ||
					           x.IncompatibleSkins.Any(skin => skin.HasSkin(item.name));
				    }))
				{
					skinConfigsToReset.Add(config);
				}
			}
			
			// The second pass works the other way and finds worn configs that the new item's own
			// skins reject. The reset list may hold the same config more than once.
			foreach (var incompatibleSkin in skinConfig.GetCurrentSkins())
			{
				foreach (var incompatibleCategory in incompatibleSkin.IncompatibleCategories)
				{
					var settingToReset = skinConfigs
						.SingleOrDefault(x => x.currentItem != null && x.category == incompatibleCategory);

					if (settingToReset != null) { skinConfigsToReset.Add(settingToReset); }
				}
				
				foreach (var incompatibleSkin_ in incompatibleSkin.IncompatibleSkins)
				{
					var settingToReset = skinConfigs
						.SingleOrDefault(x => x.currentItem != null && incompatibleSkin_.HasSkin(x.currentItem.name));

					if (settingToReset != null) { skinConfigsToReset.Add(settingToReset); }
				}
			}
			
			foreach (var configToReset in skinConfigsToReset)
			{
				configToReset.SetCurrentItem(null);

				// Taking off a hat or suit also clears hair, and the code below may set it again.
				if (configToReset.category == SkinManager.HatCategory || configToReset.category == SkinManager.SuitCategory)
				{
					HairConfig.SetCurrentItem(null);
				}
			}

			skinConfig.UpdateSkins();

			// Hair stays empty while any worn item excludes the whole hair category.
			if (skinConfigs.Any(x =>
			    {
				    return x.currentItem != null &&
					       x.SelectedSkins.Any(y => y.IncompatibleCategories.Contains(SkinManager.HairCategory));
			    }))
			{
				HairConfig.SetCurrentItem(null);
			}
			else
			{
				var currentHair = SkinManager.GetSkinInfo(CurrentSkin.hair);
				
				var skinBases = skinConfigs.Single(x => x.category == item.category).GetCurrentSkins();

				if (item.category == SkinManager.HatCategory)
				{
					// The hat's HairUnderHat for the current gender replaces the saved hair only
					// when no skin of the hat lists that hair as compatible. Single needs exactly
					// one such skin.
					if (skinBases.All(x => x is Hat hat && !hat.CompatibleHairs.Contains(currentHair)))
					{
						var hairBase = skinBases.Single(x => x is Hat hat && hat.HairUnderHat.gender == CurrentSkin.gender);

						HairConfig.SetCurrentItem(((Hat)hairBase).HairUnderHat);
					}
					else
					{
						HairConfig.SetCurrentItem(currentHair);
					}
				}
				else
				{
					// ExpectedHairSkin is true only when the hair slot is empty and nothing bans
					// hair. In that case the saved hair returns unless a worn skin rejects it by
					// name. For a suit, its DefaultHair for the gender is used instead.
					if (ExpectedHairSkin(out var incompatibleSkins))
					{
						if (!incompatibleSkins.Any(x => x.HasSkin(currentHair.name)))
						{
							HairConfig.SetCurrentItem(currentHair);
						}
						else if (item.category == SkinManager.SuitCategory && HairConfig.currentItem == null)
						{
							var suitBase = skinBases.Single(x => x is Suit suit && suit.DefaultHair.gender == CurrentSkin.gender);

							HairConfig.SetCurrentItem(((Suit)suitBase).DefaultHair);
						}
					}
				}
			}
			
			UpdateSkins();
		}

		public void RemoveItem(ShopItemInfo item)
		{
			var skinConfig = skinConfigs.Single(x => x.category == item.category);
			skinConfig.SetCurrentItem(null);

			bool updateSkins = true;
			
			// This branch runs when a hat comes off, or an item whose skins ban hair. The saved
			// hair is restored first, and the code then checks whether something still worn
			// clashes with it.
			if(item.category == SkinManager.HatCategory || skinConfig.SelectedSkins.Any(x => x.IncompatibleCategories.Contains(SkinManager.HairCategory)))
			{
				var hairInfo = SkinManager.GetSkinInfo(CurrentSkin.hair);
				HairConfig.SetCurrentItem(hairInfo);
				skinConfig.UpdateSkins();

				var hairIncompatibleConfig = skinConfigs.FirstOrDefault(x => x.SelectedSkins.Any(x => x.IncompatibleCategories.Contains(SkinManager.HairCategory) || x.IncompatibleSkins.Any(x => x.HasSkin(hairInfo.name))));
				
				if (hairIncompatibleConfig != null)
				{
					// PutOnItem reruns the hair rules and calls UpdateSkins itself, so the final
					// update here is skipped. For example, removing a hat while a mask bans hair
					// puts the mask on again, and hair is cleared.
					PutOnItem(hairIncompatibleConfig.currentItem);
					updateSkins = false;
				}
				else if(item.category != SkinManager.HatCategory)
				{
					var hatConfig = skinConfigs.Single(x => x.category == SkinManager.HatCategory);

					if (hatConfig.currentItem != null && hatConfig.SelectedSkins.All(x => 
						{
							// The cast requires every selected skin in the hat config to be a Hat.
							var hat = (Hat)x;
							return !hat.CompatibleHairs.Contains(hairInfo);
						}))
					{
						PutOnItem(hatConfig.currentItem);
						updateSkins = false;
					}
				}
			}
			else if (item.category == SkinManager.SuitCategory)
			{
				var suit = skinConfig.SelectedSkins.SingleOrDefault(x => x is Suit suit && suit.DefaultHair.gender == CurrentSkin.gender);

				// If the shown hair is the removed suit's default hair, the saved hair takes its
				// place. This assigns currentItem directly rather than calling SetCurrentItem.
				if (suit != null && HairConfig.currentItem == ((Suit)suit).DefaultHair)
				{
					var hairInfo = SkinManager.GetSkinInfo(CurrentSkin.hair);
					HairConfig.currentItem = hairInfo;
				}
			}

			if (updateSkins)
			{
				UpdateSkins();	
			}
		}
		
		public void EditCharacter(ShopItemInfo item)
		{
			ShopItemInfo hairInfo = null;
			
			if (item is HeadInfo headInfo)
			{
				// A head of another gender replaces the hair with that gender's default hair and
				// saves its name.
				if (CurrentSkin.gender != headInfo.gender)
				{
					hairInfo = SkinManager.DefaultSkins.Single(x => x is HairInfo hair && hair.gender == headInfo.gender);
					CurrentSkin.hair = hairInfo.name;
				}
				else
				{
					hairInfo = SkinManager.GetSkinInfo(CurrentSkin.hair);
				}

				CurrentSkin.head = headInfo.name;
				CurrentSkin.gender = headInfo.gender;
				
				var skinConfig = skinConfigs.Single(x => x.category == item.category);
				
				skinConfig.SetCurrentItem(item);
				
				skinConfig.UpdateSkins();
			}
			else if (item is HairInfo hair)
			{
				CurrentSkin.hair = hair.name;
				hairInfo = hair;
			}

			if (hairInfo != null)
			{
				HairConfig.SetCurrentItem(hairInfo);
				HairConfig.UpdateSkins();
			}
			
			// While editing, the selected skins of hat, glasses, mask, body and suit are hidden,
			// and then the body's default skin is shown.
			foreach (var skinConfig in skinConfigs.Where(x => x.category == SkinManager.HatCategory ||
			                                                  x.category == SkinManager.GlassesCategory || 
			                                                  x.category == SkinManager.MaskCategory ||
			                                                  x.category == SkinManager.BodyCategory ||
			                                                  x.category == SkinManager.SuitCategory))
			{
				skinConfig.SetActiveSelectedSkins(false);
			}
			
			var suitConfig = skinConfigs.Single(x => x.category == SkinManager.BodyCategory);
			suitConfig.SetActiveDefaultSkin(true);
		}

		/// <summary>
		/// Returns the names of equipped items in config order, skipping empty configs.
		/// </summary>
		public string[] GetCurrentSkins()
		{
			var answer = new List<string>();
			
			foreach (var skinConfig in skinConfigs)
			{
				if(skinConfig.currentItem == null) { continue; }

				answer.Add(skinConfig.currentItem.name);
			}

			return answer.ToArray();
		}

		private void UpdateSkins()
		{
			var isSuitEquipped = skinConfigs.Any(x => x.category == SkinManager.SuitCategory && x.currentItem != null);
			
			if (isSuitEquipped)
			{
				// The suit is refreshed before the others, and the loop below refreshes it again.
				skinConfigs.Single(x => x.category == SkinManager.SuitCategory).UpdateSkins();
			}

			// True when no selected skin excludes the head category.
			var hasHeadRemainCollision = skinConfigs
				.All(x => !x.SelectedSkins.Any(y => y.IncompatibleCategories.Contains(SkinManager.HeadCategory)));
			
			foreach (var skinConfig in skinConfigs)
			{
				// Required empty slots are refilled. The head comes from the saved head unless a
				// suit is worn and some skin excludes the head. Other required categories get
				// their default only when no suit is worn.
				if (skinConfig.currentItem == null && skinConfig.isRequired)
				{
					if (skinConfig.category == SkinManager.HeadCategory)
					{
						if (!isSuitEquipped || hasHeadRemainCollision)
						{
							var skinInfo = SkinManager.GetSkinInfo(CurrentSkin.head);
							
							skinConfig.SetCurrentItem(skinInfo);
						}
					}
					else if(!isSuitEquipped)
					{
						skinConfig.SetDefaultItem();
					}
				}
				
				skinConfig.UpdateSkins();
			}
		}
		
		private bool ExpectedHairSkin(out List<SkinBase> incompatibleSkins)
		{
			// Returns false if hair is already worn or any current skin bans the hair category.
			// Otherwise it collects the distinct hair skins that current skins reject by name. For
			// example, two worn skins that both reject one hair yield a list of one.
			incompatibleSkins = new List<SkinBase>();
			
			if (HairConfig.currentItem != null) { return false; }
			
			foreach (var skinConfig in skinConfigs)
			{
				foreach (var skinBase in skinConfig.GetCurrentSkins())
				{
					if (skinBase.IncompatibleCategories.Contains(SkinManager.HairCategory))
					{
						return false;
					}
					else
					{
						incompatibleSkins.AddRange(
							skinBase.IncompatibleSkins.Where(x => x.Category == SkinManager.HairCategory)
							);
					}
				}
			}

			incompatibleSkins = incompatibleSkins.Distinct().ToList();
			return true;
		}
	}
}
