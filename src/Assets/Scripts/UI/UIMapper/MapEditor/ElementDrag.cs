/*
 * Moves a dragged map-editor element through its physics body: velocity points at the target
 * position plus offset and scales with the remaining distance, and ending a drag stops it.
 */
using ElteVan.Mimicry.MiniGames;
using UnityEngine;

namespace ElteVan.Mimicry.Assets.Scripts.UI.UIMapper.MapEditor
{
    public class ElementDrag : UIDragging
    {
        protected override void MoveToDirection()
        {
            Body.linearVelocity = Speed * (TargetPosition - Target.position + CenterOffset);
        }

        protected override void OnDragBeginning(Vector3 position)
        {
        }

        protected override void OnDragEnding(Vector3 position)
        {
            Body.linearVelocity = Vector3.zero;
        }
    }
}
