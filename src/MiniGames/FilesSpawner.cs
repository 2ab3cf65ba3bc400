/*
 * Filling-game spawner specialized for file pieces, with no behaviour of its own.
 */
namespace ElteVan.Mimicry.MiniGames
{
    public class FilesSpawner : FillingGameSpawner<FileBehaviour>
    {
    }
}
