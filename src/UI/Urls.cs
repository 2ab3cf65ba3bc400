using UnityEngine;

namespace ElteVan.Mimicry.UI
{
    /// <summary>
    /// Opens outside pages.
    /// </summary>
    public static class Urls
    {
        public static void OpenGamePage(string url) => Application.OpenURL(url);
    }
}
