/*
 * Callback signatures for finished text checks; each delegate gets the original text plus the
 * result: cleaned text, the list of found words, or a yes/no flag.
 */
namespace Crosstales.BWF
{
   public delegate void ReplaceAllComplete(string originalText, string cleanText);

   public delegate void GetAllComplete(string originalText, System.Collections.Generic.List<string> badWords);

   public delegate void ContainsComplete(string originalText, bool containsBadWords);
}
