/*
 * Impact strengths for a vibration, from None up to Heavy.
 */
namespace ElteVan.Mimicry.Vibration
{
    public enum VibrationImpact
    {
        None,
        Light,
        Medium,
        Heavy
    }
}
