/*
 * Creates one wrench per spawn position, visiting the positions in shuffled order, and pairs each
 * wrench with a randomly chosen screw. Each wrench and its screw get the two sprites of one
 * randomly drawn pair. Pairs and screws are removed once drawn, so no two wrenches share either.
 */
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DisinfectVentilationSpawner : MonoBehaviour
    {
        [SerializeField]
        private Wrench wrenchPrefab;
        [SerializeField]
        private Transform wrenchesParent;
        [SerializeField]
        private Transform[] wrenchPositions;
        [SerializeField]
        private Screw[] screws;
        [SerializeField]
        private WrenchSrewPair[] spritesPairs;

        [System.Serializable]
        public struct WrenchSrewPair
        {
            public Sprite WrenchSprite;
            public Sprite ScrewSprite;
        }

        public Dictionary<Wrench, Screw> GenerateWrenches()
        {
            var wrenchesScrews = new Dictionary<Wrench, Screw>();
            var targetPairs = spritesPairs.ToList();
            var targetScrews = screws.ToList();

            foreach (var targetPosition in wrenchPositions.Shuffle())
            {
                var pair = targetPairs.Random();
                targetPairs.Remove(pair);

                Screw screw = null;

                // Once the screws run out, later wrenches are stored with a null screw and cannot
                // be matched.
                if (targetScrews.Count > 0)
                {
                    screw = targetScrews.Random();
                    targetScrews.Remove(screw);
                    screw.SetImage(pair.ScrewSprite);
                }

                var wrench = Instantiate(wrenchPrefab, targetPosition.position, targetPosition.rotation, wrenchesParent);
                // The spawn transform is kept as the wrench's return point.
                wrench.Initialize(pair.WrenchSprite, targetPosition);
                wrenchesScrews.Add(wrench, screw);
            }

            return wrenchesScrews;
        }
    }
}
