namespace ElteVan.Mimicry.UI.Menus.Components
{
    /// <summary>
    /// Names of the coin shop tabs, as used after '#' in routes.
    /// </summary>
    public static class CoinsTab
    {
        public const string TabSilver = "TabSilver";
        public const string TabGold = "TabGold";
    }
}
