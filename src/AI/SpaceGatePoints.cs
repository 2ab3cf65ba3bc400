/*
 * Groups three patrol points, before, at and after a space gate, into one serializable entry that
 * can be edited inline in the inspector.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.AI
{
    [Serializable]
    public class SpaceGatePoints
    {
        public PatrolPoint beforeSpaceGatePoint;
        public PatrolPoint spaceGatePoint;
        public PatrolPoint afterSpaceGatePoint;
    }
}
