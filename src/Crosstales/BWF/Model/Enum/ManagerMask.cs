using System;

namespace Crosstales.BWF.Model.Enum
{
   /// <summary>Defines the type of manager.</summary>
   [Flags]
   public enum ManagerMask
   {
      /// <summary>
      /// All is its own bit (1), not the union of the other flags.
      /// </summary>
      None = 0,
      All = 1,
      BadWord = 2,
      Domain = 4,
      Capitalization = 8,
      Punctuation = 16
   }
}
