/*
 * Builds one whole-word, case-insensitive regex per non-blank word of every source and runs each
 * over the text. Contains asks for any hit, and ReplaceAll overwrites each hit with as many
 * asterisks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Crosstales.BWF.Data;

namespace ElteVan.Mimicry.User
{
    /// <summary>
    /// Bad-word filter over the word sources: finds whole words, case-insensitively, and masks
    /// each with '*' of the same length.
    /// </summary>
    public static class BadTextManager
    {
        public static List<Source> Sources { get; } = new List<Source>();

        public static bool Contains(string text) => !string.IsNullOrEmpty(text) && Find(text).Any();

        public static string ReplaceAll(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // All matches are taken from the unchanged text first, and each mask keeps the length,
            // so later indexes still fit. For example, "Bad, bad" with the word "bad" becomes
            // "***, ***".
            foreach (Match match in Find(text).ToArray())
            {
                text = text.Remove(match.Index, match.Length).Insert(match.Index, new string('*', match.Length));
            }

            return text;
        }

        private static IEnumerable<Match> Find(string text) =>
            Sources
                .SelectMany(source => source.Words)
                .Where(word => !string.IsNullOrWhiteSpace(word))
                .SelectMany(word => Regex.Matches(text, $@"\b{Regex.Escape(word.Trim())}\b", RegexOptions.IgnoreCase));
    }
}
