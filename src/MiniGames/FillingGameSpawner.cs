/*
 * Spawns one sample object per value of a random FillingGameData set and gives each its value in
 * the set's descending order. It passes back the sum of the correct values through commonValue.
 * Subclasses can hook in before spawning with OnPrespawn and after each sample with OnSpawned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class FillingGameSpawner<T> : MonoBehaviour where T : MonoBehaviour, IFillingGameSample
    {
        [SerializeField] private T prefab;
        [SerializeField] private Transform parent;
        [SerializeField] private FillingGameData[] dataSets;

        [SerializeField] private int maxSamples = 6;



        public IEnumerable<T> Spawn(out decimal commonValue)
        {
            OnPrespawn();

            // dataSets must not be empty; int Random.Range excludes the length, so the index stays
            // valid.
            FillingGameData data = dataSets[Random.Range(0, dataSets.Length)];
            FillingGameData.SetInfo setInfo = data.GetRandomSet(maxSamples);

            commonValue = setInfo.CommonValue;

            List<T> samples = new List<T>();

            for (int i = 0; i < setInfo.Count; i++)
            {
                T sample = Instantiate(prefab, parent);
                sample.SetValue(setInfo.ValuesSet[i]);
                samples.Add(sample);

                OnSpawned(sample);
            }

            return samples;
        }



        protected virtual void OnPrespawn() { }

        protected virtual void OnSpawned(T sample) { }
    }
}
