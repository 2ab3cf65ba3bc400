/*
 * Exception with a fixed English message and the localized version-outdated text, read when the
 * exception is constructed.
 */
namespace ElteVan.Mimicry.Utility.Localization
{
    public class VersionOutdatedException : LocalizedException
    {
        public VersionOutdatedException() : base("Version outdated", Strings.versionOutdated)
        {
        }
    }
}
