/*
 * A dynamite place whose only point is its own transform; each finished grab deactivates it.
 */
using UnityEngine;



namespace ElteVan.Mimicry.MiniGames
{
    public class ScotchPlace : DynamitePlace
    {
        protected override Transform GetNextPoint(DynamiteElement element)
        {
            return transform;
        }

        protected override void EndGrab()
        {
            SetActivePlace(false);
        }
    }
}
