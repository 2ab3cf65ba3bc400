// Stand-in for CodeStage Anti-Cheat's detectors (plain stand-in: detection starts and never fires).
using System;

namespace CodeStage.AntiCheat.Detectors
{
    public class ObscuredCheatingDetector
    {
        public static ObscuredCheatingDetector Instance { get; private set; }

        public ObscuredCheatingDetectionInfo LastDetectionInfo { get; private set; }

        /// <summary>
        /// Ignores the callback and never detects anything, unlike Anti-Cheat, which calls it on
        /// detection.
        /// </summary>
        public static ObscuredCheatingDetector StartDetection(Action callback) => Instance ??= new ObscuredCheatingDetector();
    }

    public class ObscuredCheatingDetectionInfo
    {
        public Type SourceType { get; }
        public object ObscuredValue { get; }
        public object FakeValue { get; }
    }

    public class SpeedHackDetector
    {
        public static SpeedHackDetector Instance { get; private set; }

        public static SpeedHackDetector StartDetection(Action callback) => Instance ??= new SpeedHackDetector();
    }
}
