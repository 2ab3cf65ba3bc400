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
        /// where the menu picks, wears each picked item (monsters and hats too).
        /// </summary>
        private static void Preview(string name, bool picks)
        {
            var character = Root(name);
            var controller = SkinSlots(character, SkinManager.Instance);
            Set(controller, "autoInit", true);
            Set(controller, "processingSkins", picks);
            Set(controller, "monsters", shop.Items.Where(item => item.category == SkinManager.Instance.MonsterCategory)
                .Select(item => new MonsterObject { info = item, monster = Child(character, item.name) }).ToArray());
            // A hat is worn as a piece that shows over any hair.
            foreach (var item in shop.Items.OfType<ClothingItemInfo>().Where(item => item.category == SkinManager.Instance.HatCategory))
            {
                var hat = Child(controller.gameObject, item.name);
                hat.AddComponent<MeshRenderer>();
                var piece = hat.AddComponent<Hat>();
                Set(piece, "category", item.category);
                Set(piece, "clothingItems", new[] { item });
                Set(piece, "compatibleHairs", SkinManager.Instance.Skins.OfType<HairInfo>().ToArray());
            }
            // The player turns it with the horizontal axis.
            character.AddComponent<ElteVan.Mimicry.Character.MenuCharacterRotation>();
            if (name == nameof(SceneType.CharacterMenu))
            {
                // The hub's character takes its size from the hub's rect where it stands.
                var scale = character.AddComponent<CharacterScale>();
                Set(scale, "character", character);
                Set(scale, "anchor", Object.FindFirstObjectByType<CharacterMenu>().transform.Find("characterAnchor"));
            }
            character.SetActive(true);
        }
    }
}
