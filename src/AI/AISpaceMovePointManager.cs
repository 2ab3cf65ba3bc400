/*
 * Extends the move point manager with an inspector-set list of gate point triples, exposed through
 * a getter that returns the serialized array itself.
 */
using UnityEngine;

namespace ElteVan.Mimicry.AI
{
    public class AISpaceMovePointManager : AIMovePointManager
    {
        [SerializeField]
        private SpaceGatePoints[] spaceGatePoints;

        public SpaceGatePoints[] SpaceGatePoints => spaceGatePoints;
    }
}
