/*
 * Timer ids for TimerManager. Each fixed id is its constant's own name, except Deathmatch, whose
 * value is "DeathmatchPhase".
 */
namespace ElteVan.Mimicry.Utility.Timer
{
    public static class Timers
    {
        public const string StartMatch = nameof(StartMatch);
        public const string LootPhase = nameof(LootPhase);
        public const string EscapePhase = nameof(EscapePhase);
        public const string EndPhase = nameof(EndPhase);
        public const string FinalStatistics = nameof(FinalStatistics);
        public const string SabotageCharging = nameof(SabotageCharging);
        public const string SabotageActive = nameof(SabotageActive);
        public const string Deathmatch = "DeathmatchPhase";
        public const string MonsterToken = nameof(MonsterToken);
        public const string DeathmatchWeapon = nameof(DeathmatchWeapon);
        public const string BotCreation = nameof(BotCreation);

        /// <summary>
        /// Per-object ids append the PhotonView id, e.g. DoorLock(1001) gives "DoorLock_1001", so
        /// each view has its own timer of each kind.
        /// </summary>
        public static string SabotagePointPending(int photonViewId) => $"{nameof(SabotagePointPending)}_{photonViewId}";
        public static string DoorLock(int photonViewId) => $"{nameof(DoorLock)}_{photonViewId}";
        public static string SpaceGatewayDoor(int photonViewId) => $"{nameof(SpaceGatewayDoor)}_{photonViewId}";
        public static string SpaceGatewayFog(int photonViewId) => $"{nameof(SpaceGatewayFog)}_{photonViewId}";
    }
}
