namespace Crosstales.BWF.Model.Enum
{
   /// <summary>Defines the replace-mode for the BWFManager.</summary>
   public enum ReplaceMode
   {
      /// <summary>
      /// Default is zero, so an unset replace mode reads as Default.
      /// </summary>
      Default,
      NonLettersOrDigits,
      LeetSpeak,
      LeetSpeakAdvanced
   }
}
