/*
 * Provides the quality levels offered per platform, the frame-rate choices and a recommended
 * default quality. The default is picked from the graphics API and system memory, using ascending
 * memory thresholds per API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace ElteVan.Mimicry.User.Settings
{
    public static class QualityHelper
    {
        public static readonly Quality[] MobileValues = new[] { Quality.Low, Quality.High };
        public static readonly Quality[] AllValues = Enum.GetValues(typeof(Quality)).Cast<Quality>().ToArray();
        public static readonly int[] FpsValues = { 30, 60 };

        public static Quality GetRecommendedQuality()
        {
            var size = SystemInfo.systemMemorySize;
            // Last walks the sorted keys in ascending order, so it picks the highest threshold not
            // above the memory. For example, 2500 MB under OpenGLES3 gives Medium and 3072 gives
            // High, while under Metal 2048 or more gives High. The 0 key means any non-negative
            // size matches.
            return SystemInfo.graphicsDeviceType switch
            {
                GraphicsDeviceType.Metal => MetalLevels.Last(level => level.Key <= size).Value,
                GraphicsDeviceType.OpenGLES3 => OpenGLES3Levels.Last(level => level.Key <= size).Value,
                GraphicsDeviceType.OpenGLES2 => Quality.Low,
                _ => Quality.Medium,
            };
        }

        /// <summary>
        /// Thresholds are in megabytes, the unit of SystemInfo.systemMemorySize.
        /// </summary>
        private const int Size1Gb = 1024;
        private const int Size2Gb = Size1Gb * 2;
        private const int Size3Gb = Size2Gb + Size1Gb;
        private static readonly SortedDictionary<int, Quality> OpenGLES3Levels = new()
        {
            { 0, Quality.Low },
            { Size2Gb, Quality.Medium },
            { Size3Gb, Quality.High },
        };
        private static readonly SortedDictionary<int, Quality> MetalLevels = new()
        {
            { 0, Quality.Low },
            { Size2Gb, Quality.High },
        };
    }
}
