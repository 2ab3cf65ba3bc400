/*
 * Localized exception that passes a fixed key and a message read from GameManager's
 * LocalizedStrings.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.Shop
{
	public class RussianDeveloperPurchasingUnavailableException : LocalizedException
	{
		public RussianDeveloperPurchasingUnavailableException() : base(
			"RussianDeveloperPurchasingUnavailableException", Strings.russianDeveloperPurchasingUnavailable)
		{
		}

		/// <summary>
		/// Read during construction, so the GameManager singleton has to be available whenever this
		/// exception is created.
		/// </summary>
		private static LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;
	}
}
