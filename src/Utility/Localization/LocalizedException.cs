/*
 * Base exception that carries two texts: the ordinary Message passed to Exception, and a separate
 * LocalizedMessage. Subclasses read their localized texts through Strings, which goes to
 * GameManager.Instance on every access.
 */
using System;
using ElteVan.Mimicry.Game;

namespace ElteVan.Mimicry.Utility.Localization
{
    public class LocalizedException : Exception
    {
        public string LocalizedMessage { get; }
        
        protected static LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

        public LocalizedException(string message, string localizedMessage) : base(message)
        {
            LocalizedMessage = localizedMessage;
        }
    }
}
