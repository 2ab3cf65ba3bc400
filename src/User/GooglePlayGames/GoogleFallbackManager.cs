/*
 * A scene singleton type that adds no members of its own.
 */
using ElteVan.Mimicry.Utility;
using JetBrains.Annotations;

namespace ElteVan.Mimicry.User.GooglePlayGames
{
    public class GoogleFallbackManager : SceneSingleton<GoogleFallbackManager>
    {
    }
}
