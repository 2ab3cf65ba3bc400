/*
 * Specialises the generic filling-game spawner to produce Ampoule instances.
 */
namespace ElteVan.Mimicry.MiniGames
{
    public class AmpoulesSpawner : FillingGameSpawner<Ampoule>
    {
    }
}
