/*
 * Creates one key per configured position for the lock game and gives each a key sprite from a
 * shuffled selection of key and lock sprite pairs. One key is picked at random as the target. The
 * returned KeysSet carries the keys, the target key and the target's pair, so the caller can show
 * the matching lock sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class KeysSpawner : MonoBehaviour
    {
        [SerializeField] private LockerKey keyPrefab;
        [SerializeField] private Transform keysParent;
        [SerializeField] private Transform[] positions;
        [SerializeField] private KeyLockPair[] sprites;



        public KeysSet GenerateKeysSet()
        {
            var keys = new List<LockerKey>();

            var pair = default(KeyLockPair);
            // positions must not be empty, because keys[key] is read even when no key was created.
            int key = Random.Range(0, positions.Length);

            // pairs[i] is read for every position, so this sequence must hold at least
            // positions.Length entries.
            var pairs = sprites.RandomFisherYates(positions.Length).ToArray();

            for (int i = 0; i < positions.Length; i++)
            {
                var k = Instantiate(keyPrefab, positions[i].position, positions[i].rotation, keysParent);
                keys.Add(k);
                k.Initialize(pairs[i].KeySprite, positions[i]);

                if (i == key)
                    pair = pairs[i];
            }

            return new KeysSet()
            {
                Keys = keys,
                TargetKey = keys[key],
                TargetKeyPair = pair
            };
        }



        [System.Serializable]
        public struct KeyLockPair
        {
            public Sprite KeySprite;
            public Sprite LockSprite;
        }

        public struct KeysSet
        {
            public List<LockerKey> Keys;
            public LockerKey TargetKey;
            public KeyLockPair TargetKeyPair;
        }
    }
}
