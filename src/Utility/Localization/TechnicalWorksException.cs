/*
 * Exception with a fixed English message and the localized technical-works text, read when the
 * exception is constructed.
 */
namespace ElteVan.Mimicry.Utility.Localization
{
    public class TechnicalWorksException : LocalizedException
    {
        public TechnicalWorksException() : base("Technical works", Strings.technicalWorks)
        {
        }
    }
}
