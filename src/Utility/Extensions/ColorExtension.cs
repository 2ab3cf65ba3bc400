/*
 * Supplies two fixed colors parsed from hex strings when the class initializes, a strict hex
 * parser, and a helper that copies a color with a new alpha.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class ColorExtension
    {
        public static readonly Color darkGray = ParseColor("#9F9F9F");
        public static readonly Color primary = ParseColor("#A10000");

        public static Color ParseColor(string hexColor)
        {
            if (ColorUtility.TryParseHtmlString(hexColor, out var color)) {
                return color;
            }

            // A failed parse throws here. Inside the static field initializers above, that failure
            // surfaces as a TypeInitializationException on first use of the class.
            throw new ArgumentException("Incorrect hex value: " + hexColor);
        }

        public static Color SetAlphaChannel(this Color color, float a) => new Color(color.r, color.g, color.b, a);
    }
}
