/*
 * Button that shows the selected game mode and map. SetGameMode and SetMap each take one new value
 * and read the other from settings. UpdateUI then looks up the mode title in GameModeManager and
 * the map title and cover in LevelManager. OnClick returns a subscription the caller must
 * unsubscribe.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Matchmaking;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class SelectModeButton : MonoBehaviour
	{
		[SerializeField] private Localize gameModeText;
		[SerializeField] private Localize mapText;
		[SerializeField] private Image mapImage;
		[SerializeField] private Button button;
		[SerializeField] private LocalizedString randomMapTitle;
		[SerializeField] private Sprite randomMapSprite;

		private SettingsManager SettingsManager => SettingsManager.Instance;
		private GameModeManager GameModeManager => SceneSingleton<GameModeManager>.Instance;
		private LevelManager LevelManager => Singleton<GameManager>.Instance.LevelManager;

		public void SetGameMode(GameMode mode)
		{
			UpdateUI(mode, SettingsManager.SelectedMap);
		}

		public void SetMap(SceneType map)
		{
			UpdateUI(SettingsManager.GameMode, map);
		}

		private void UpdateUI(GameMode mode, SceneType map)
		{
			// First throws when GameModeManager has no info for the mode.
			var modeInfo = GameModeManager.Infos.First(info => info.mode == mode);
			gameModeText.Term = modeInfo.title.mTerm;
			
			var mapInfo = LevelManager.GetMapInfo(map);
			// Only the Default mode shows the chosen map. Every other mode shows the random-map
			// title and sprite, though GetMapInfo is still called.
			mapText.Term = mode == GameMode.Default ? mapInfo.title.mTerm : randomMapTitle.mTerm;
			mapImage.sprite = mode == GameMode.Default ? mapInfo.cover : randomMapSprite;
		}
		
		public ISubscription OnClick(Action handler)
		{
			return button.onClick.Subscribe(handler);
		}
	}
}
