/*
 * A serializable color with public float channels. It converts implicitly to and from a Unity
 * Color by copying each of the four channels.
 */
using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.User.PlayFab
{
    [Serializable]
    public class JsonColor
    {
        public float r;
        public float g;
        public float b;
        public float a;

        /// <summary>
        /// Red, green and blue are checked against the range 0 to 1. Alpha is checked against the
        /// range 1 to 1, so only opaque colors can pass.
        /// </summary>
        public bool IsValid => r.IsInRange(0, 1) && g.IsInRange(0, 1) && b.IsInRange(0, 1) && a.IsInRange(1, 1);
        
        public static implicit operator Color(JsonColor color)
        {
            return new Color(color.r, color.g, color.b, color.a);
        }

        public static implicit operator JsonColor(Color color)
        {
            return new JsonColor { r = color.r, g = color.g, b = color.b, a = color.a };
        }
    }
}
