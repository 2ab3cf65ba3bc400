/*
 * An exception keyed by an enum value. Message is the enum name, and LocalizedMessage is the
 * unknown-error text followed by the value in brackets; for a value X it reads "<unknownError
 * text> [X]".
 */
using System;
using ElteVan.Mimicry.Game;

namespace ElteVan.Mimicry.Utility.Localization
{
    public class EnumLocalizedException<T> : LocalizedException where T : struct, IConvertible
    {
        public T Error { get; }

        /// <summary>
        /// Reads GameManager.Instance while the base constructor's arguments are built, so the game
        /// manager must exist before this exception is created.
        /// </summary>
        protected new static LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

        public EnumLocalizedException(T error) :
            base(error.ToString(), GetUnknownErrorString(error))
        {
            Error = error;
        }
        
        protected static string GetUnknownErrorString(T error) => $"{Strings.unknownError} [{error}]";
    }
}
