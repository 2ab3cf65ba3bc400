using System.Collections.Generic;
using Crosstales.BWF.Data;

namespace Crosstales.BWF.Filter
{
   /// <summary>Interface for all filter classes.</summary>
   public interface IFilter
   {
      #region Properties

      /// <summary>
      /// Getter only, so callers cannot replace this list, though they can still change its
      /// contents.
      /// </summary>
      List<Source> Sources
      {
         get;
      }

      /// <summary>Checks the BWFManager in the scene is ready.</summary>
      bool isReady
      {
         // Contains returns false while this is false. A false result before readiness does not
         // show the text is free of Bad Words, so check this first.
         get;
      }

      #endregion


      #region Methods

      /// <summary>Checks the incoming text for Bad Words.</summary>
      /// <param name="text">Text to check for Bad Words</param>
      /// <returns>True if at least one Bad Word was found. False if either no Bad Word was found or the BWFManager wasn't ready.</returns>
      bool Contains(string text, params string[] sourceNames);

      /// <summary>Returns all found Bad Words in an incoming text.</summary>
      /// <param name="text">Text to check for Bad Words</param>
      /// <returns>List of all Bad Word found.</returns>
      List<string> GetAll(string text, params string[] sourceNames);

      /// <summary>Replaces all Bad Words with a *.</summary>
      /// <param name="text">Text to replace the Bad Words from</param>
      /// <param name="markOnly">Show the words in the text only (default: false, optional)</param>
      /// <param name="prefix">Prefix before a Bad Word (only used if 'markOnly' is true, optional)</param>
      /// <param name="postfix">Postfix after a Bad Word (only used if 'markOnly' is true, optional)</param>
      /// <returns>Text with replaced Bad Words.</returns>
      string ReplaceAll(string text, bool markOnly = false, string prefix = "", string postfix = "", params string[] sourceNames);

      /// <summary>Marks all Bad Words with prefix and postfix.</summary>
      /// <param name="text">Text to mark the Bad Words</param>
      /// <param name="replace">Replace the Bad Words with a '*' (default: false, optional)</param>
      /// <param name="prefix">Prefix before a Bad Word (optional)</param>
      /// <param name="postfix">Postfix after a Bad Word (optional)</param>
      /// <returns>Text with marked Bad Words.</returns>
      string Mark(string text, bool replace = false, string prefix = "<b><color=red>", string postfix = "</color></b>", params string[] sourceNames);

      /// <summary>Removes marking of BadWords all Bad Words with prefix and postfix.</summary>
      /// <param name="text">Text to unmark the Bad Words</param>
      /// <param name="prefix">Prefix before a Bad Word (optional)</param>
      /// <param name="postfix">Postfix after a Bad Word (optional)</param>
      /// <returns>Text with marked Bad Words.</returns>
      string Unmark(string text, string prefix = "<b><color=red>", string postfix = "</color></b>");
      #endregion
   }
}
