/*
 * Tag name strings; each constant's value is its own name.
 */
namespace ElteVan.Mimicry.Utility
{
    public class Tags
    {
        public const string Player = "Player";
        public const string RenderController = "RenderController";
        public const string Bot = "Bot";
    }
}
