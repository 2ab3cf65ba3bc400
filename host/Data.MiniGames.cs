/*
 * Creates a MiniGameMarker asset named after the game, with nothing else set.
 */
using ElteVan.Mimicry.MiniGames;

namespace Host
{
    public static partial class Data
    {
        public static MiniGameMarker Marker(string game) => Asset<MiniGameMarker>(game, _ => { });
    }
}
