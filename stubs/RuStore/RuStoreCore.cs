// Stand-in for the RuStore core SDK types (plain stand-in: errors and feature availability as data).
namespace RuStore
{
    public class RuStoreError
    {
        public string name;
        public string description;
    }

    public class FeatureAvailabilityResult
    {
        public bool isAvailable;
        public RuStoreError cause;
    }

    internal static class RuStoreApp
    {
        // There is no RuStore app on this machine: every store call answers with this error (unpaid).
        internal static RuStoreError NotInstalled => new RuStoreError { name = "RuStoreNotInstalledException", description = "RuStore is not installed" };
    }
}
