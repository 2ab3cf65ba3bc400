using System;

namespace ElteVan.Mimicry.UI.Routing
{
    /// <summary>
    /// Параметры переходов <see cref="NavigationManager"/>
    /// </summary>
    [Flags]
    public enum NavigationOptions
    {
        /// <summary>
        /// Flags enum in which Default means no bit is set. NoFade combines with later bits.
        /// </summary>
        Default = 0,
        NoFade = 1
    }
}
