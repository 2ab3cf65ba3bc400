using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Skins.Items;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The character editor's head and hair tabs (the hair tab with its colour buttons), and the
        /// scenes the editor, the shop and the hub add: a character whose skin controller wears the
        /// current look (the editor's and the shop's also what is picked).
        /// </summary>
        private static void BuildEditor(GameObject canvas)
        {
            foreach (var (scene, picks) in new[] { (SceneType.CreateEditMenu, true), (SceneType.ShopMenu, true), (SceneType.CharacterMenu, false) })
            {
                SceneManager.RegisterBuilder(scene.GetPrimarySceneName(), _ => Preview(scene.ToString(), picks));
            }
            var editor = canvas.GetComponentInChildren<CharacterEditorMenu>(true);
            var rowPrefab = ItemRow(canvas);
            editor.tabs = new[] { ("TabHead", typeof(HeadCategoryMenu), SkinManager.Instance.HeadCategory), ("TabHair", typeof(HairCategoryMenu), SkinManager.Instance.HairCategory) }
                .Select(part =>
                {
                    var tab = Child(editor.gameObject, part.Item1).AddComponent<Tab>();
                    tab.content = Child(editor.gameObject, part.Item1 + "Items");
                    var grid = tab.content.AddComponent(part.Item2);
                    Set(grid, "category", part.Item3);
                    Set(grid, "itemRowPrefab", rowPrefab);
                    return tab;
                }).ToArray();
            Set(editor, "initialTab", editor.tabs[0]);
            var hair = editor.GetComponentInChildren<HairCategoryMenu>(true);
            Set(hair, "colorButtonPrefab", Prefab(canvas, "hairColorButton").Also(button => button.AddComponent<Image>()).AddComponent<Button>());
            Set(hair, "hairColors", new[] { new Color(0.2f, 0.1f, 0.05f, 1), new Color(0.9f, 0.8f, 0.4f, 1) });
        }

        /// <summary>
        /// A menu scene's character: its skin controller takes the current look when it wakes and,
        /// where the menu picks, wears each picked item (monsters too).
        /// </summary>
        private static void Preview(string name, bool picks)
        {
            var character = Root(name);
            var controller = SkinSlots(character, SkinManager.Instance);
            Set(controller, "autoInit", true);
            Set(controller, "processingSkins", picks);
            Set(controller, "monsters", shop.Items.Where(item => item.category == SkinManager.Instance.MonsterCategory)
                .Select(item => new MonsterObject { info = item, monster = Child(character, item.name) }).ToArray());
            // The player turns it with the horizontal axis.
            character.AddComponent<ElteVan.Mimicry.Character.MenuCharacterRotation>();
            if (name == nameof(SceneType.CharacterMenu))
            {
                // The hub's character takes its size from the hub's rect where it stands; the hub and the editor
                // hide it while they cover it, and it takes the current look when shown again.
                var hub = Object.FindFirstObjectByType<CharacterMenu>();
                var scale = character.AddComponent<CharacterScale>();
                Set(scale, "character", character);
                Set(scale, "anchor", hub.transform.Find("characterAnchor"));
                Set(hub, "menuCharacter3d", character);
                Set(Object.FindObjectOfType<CharacterEditorMenu>(true), "menuCharacter3d", character);
            }
            character.SetActive(true);
        }

        /// <summary>
        /// A piece under the skin controller for each item of the worn categories, shown while its item
        /// is worn: a suit's piece a gender (under that gender's object, with its default hair), a hat's
        /// over any hair; the clothing's meshes have the item's material slot and the body's after it.
        /// </summary>
        private static void Pieces(SkinController controller, SkinManager skins)
        {
            var genders = new[] { Gender.Man, Gender.Woman }
                .Select(gender => new GenderObject { gender = gender, objects = new[] { Child(controller.gameObject, gender.ToString()) } }).ToArray();
            Set(controller, "genderObjects", genders);
            var kinds = new Dictionary<ShopCategoryInfo, System.Type>
            {
                [skins.SuitCategory] = typeof(Suit), [skins.BodyCategory] = typeof(Body), [skins.LegsCategory] = typeof(Legs),
                [skins.FootCategory] = typeof(Feet), [skins.MaskCategory] = typeof(Mask), [skins.GlassesCategory] = typeof(Glasses),
                [skins.HatCategory] = typeof(Hat), [skins.HeadCategory] = typeof(Head), [skins.HairCategory] = typeof(Hair)
            };
            foreach (var item in skins.Skins.Where(item => kinds.ContainsKey(item.category)))
            {
                var type = kinds[item.category];
                foreach (var gender in type == typeof(Suit) ? genders : new GenderObject[] { null })
                {
                    var go = Child(gender?.objects[0] ?? controller.gameObject, item.name);
                    var mesh = type == typeof(Suit) || type == typeof(Body) || type == typeof(Legs) || type == typeof(Feet)
                        ? go.AddComponent<SkinnedMeshRenderer>() : (Renderer)go.AddComponent<MeshRenderer>();
                    mesh.sharedMaterials = new[] { new Material { name = item.name }, new Material { name = "Body" } };
                    var piece = (SkinBase)go.AddComponent(type);
                    Set(piece, "category", item.category);
                    Set(piece, item is ClothingItemInfo ? "clothingItems" : "info", item is ClothingItemInfo clothing ? new[] { clothing } : (object)item);
                    if (piece is Suit or Body or Legs or Feet)
                    {
                        // A suit is worn in place of body, legs and feet.
                        Set(piece, "incompatibleCategories", piece is Suit ? new[] { skins.BodyCategory, skins.LegsCategory, skins.FootCategory } : new[] { skins.SuitCategory });
                    }
                    if (piece is Suit or Body or Legs)
                    {
                        Set(piece, "bodyMaterialIndex", 1);
                    }
                    if (piece is Suit)
                    {
                        Set(piece, "defaultHair", skins.DefaultSkins.OfType<HairInfo>().Single(hair => hair.gender == gender.gender));
                    }
                    if (piece is Hat)
                    {
                        Set(piece, "compatibleHairs", skins.Skins.OfType<HairInfo>().ToArray());
                    }
                }
            }
        }
    }
}
