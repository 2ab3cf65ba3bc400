/*
 * Holds two unrelated enums: sample rates whose values equal their rate in hertz, and platform
 * identifiers ending with Unsupported.
 */
namespace Crosstales.Common.Model.Enum
{
   /// <summary>Supported sample rates.</summary>
   public enum SampleRate
   {
      /// <summary>
      /// Casting a member to int gives the rate directly, e.g. _44100Hz gives 44100.
      /// </summary>
      _8000Hz = 8000,
      _11025Hz = 11025,
      _22050Hz = 22050,
      _44100Hz = 44100,
      _48000Hz = 48000
   }

   /// <summary>Supported platforms.</summary>
   public enum Platform
   {
      Windows,
      OSX,
      Linux,
      IOS,
      Android,
      WSA,
      Web,
      Unsupported
   }
}
