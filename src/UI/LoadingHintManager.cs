/*
 * Supplies a localized loading-screen hint and keeps returning the same one until hintPeriod
 * seconds have passed since it was picked. The hint pool depends on the game mode, which comes
 * from the current Photon room when in one and from settings otherwise. Off standalone platforms,
 * mobile hints are added to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.UI
{
	public class LoadingHintManager: MonoBehaviour
	{
		[SerializeField] private float hintPeriod;
		[SerializeField] private List<LocalizedString> hints;
		[SerializeField] private List<LocalizedString> hintsDeathmatch;
		[SerializeField] private List<LocalizedString> hintsMobile;
		
		private LocalizedString currentHint;
		private float lastHintTime;
		
		private List<LocalizedString> Hints {
			get {
				var result = GameMode == GameMode.Deathmatch ? hintsDeathmatch : hints;
				if (Singleton<GameManager>.Instance.Platform != Utility.Platform.Standalone) {
					// Concat builds a new list on each read, so the serialized lists are never
					// changed.
					return result.Concat(hintsMobile).ToList();
				}
				return result;
			}
		}
		
		public GameMode GameMode =>
			PhotonNetwork.InRoom
				? PhotonNetwork.CurrentRoom.GetMode()
				: SettingsManager.Instance.GameMode;
		
		public string GetRandomHint() {
			// With hintPeriod 5 and a pick at 10 s, calls up to 15 s return that hint, and the
			// first call after 15 s picks again.
			if (Time.time > lastHintTime + hintPeriod) {
				currentHint = Hints.Random();
				lastHintTime = Time.time;
			}
			return currentHint;
		}
	}
}
