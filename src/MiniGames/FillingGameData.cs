/*
 * Produces random sets of decimal numbers for a filling mini game, in which some of the numbers
 * add up to a target. GetNumbers draws a sample count and a correct count from the configured
 * ranges, sums the first correct values into the common value and pads the list with extra values.
 * GetRandomSet then sorts the list in descending order, so the correct values are not grouped at
 * the front. Each number comes from GenerateNumber, which rounds it and may force its last decimal
 * digit, while OnValidate keeps the inspector ranges consistent.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = "FillingGameData", menuName = "Mimicry/MiniGames/FillingGameData")]
    public class FillingGameData : ScriptableObject
    {
        [SerializeField, Min(1)] private int minSamples = 5;
        [SerializeField, Min(1)] private int maxSamples = 6;
        [SerializeField, Min(1)] private int minCorrectSamples = 3;
        [SerializeField, Min(1)] private int maxCorrectSamples = 4;
        [SerializeField, Min(0.1f)] private float minValue = 1f;
        [SerializeField, Min(0.1f)] private float maxValue = 3.5f;
        [SerializeField] private int round = 1;
        [SerializeField] private bool changeEndingAfterRound;
        [SerializeField] private bool endingForAll;
        [SerializeField] private int endingNumber;



        public SetInfo GetRandomSet(int maxCount)
        {
            decimal commonValue = default(decimal);
            List<decimal> numbers = GetNumbers(maxCount, out commonValue);

            return new SetInfo()
            {
                CommonValue = commonValue,
                ValuesSet = numbers.OrderByDescending(x => x).ToArray()
            };
        }



        private List<decimal> GetNumbers(int maxCount, out decimal commonValue)
        {
            List<decimal> numbers = new List<decimal>();

            // The upper bound is maxSamples clamped to 1..maxCount, plus one because int
            // Random.Range excludes max. With minSamples 5, maxSamples 6 and maxCount 6, count is
            // 5 or 6.
            int count = Random.Range(minSamples, Mathf.Clamp(maxSamples, 1, maxCount) + 1);
            int correctCount = Random.Range(minCorrectSamples, maxCorrectSamples + 1);
            
            commonValue = default(decimal);

            for (int i = 0; i < correctCount; i++)
            {
                decimal number = GenerateNumber();
                commonValue += number;
                numbers.Add(number);
            }

            // Starts after the correct values. If correctCount is at least count, this loop does
            // nothing and the set holds correctCount values.
            for (int i = correctCount; i < count; i++)
            {
                decimal number = GenerateNumber();
                numbers.Add(number);
            }

            return numbers;
        }

        private decimal GenerateNumber()
        {
            // Rounds the random value to round decimals; decimal Math.Round uses banker's rounding
            // by default.
            decimal number = System.Math.Round((decimal)Random.Range(minValue, maxValue), round);

            // Example with round 2 and endingNumber 5: 2.3178 becomes 2.32 and then 2.3. When the
            // ending is applied, 5/100 is added, giving 2.35; without it the value stays 2.3.
            if (changeEndingAfterRound && round > 0)
            {
                number = System.Math.Round(number, round - 1);

                if (endingForAll || Random.Range(0, 2) == 0)
                {
                    number += (decimal)endingNumber / (decimal)Mathf.Pow(10, round);
                }
            }

            return number;
        }

        private void OnValidate()
        {
            if (endingNumber < 1)
                endingNumber = 1;
            else
            if (endingNumber > 9)
                endingNumber = 9;

            // Order matters here: maxCorrectSamples is capped first, so the next check bounds
            // minCorrectSamples by the new value.
            if (maxCorrectSamples > maxSamples)
                maxCorrectSamples = maxSamples;

            if (minCorrectSamples > maxCorrectSamples)
                minCorrectSamples = maxCorrectSamples;

            if (minSamples > maxSamples)
                minSamples = maxSamples;

            if (minValue > maxValue)
                minValue = maxValue;

            // Keeps the value range at two decimals, so 1.234 becomes 1.23.
            minValue = Mathf.Round(minValue * 100f) / 100f;
            maxValue = Mathf.Round(maxValue * 100f) / 100f;
        }

        [System.Serializable]
        public struct SetInfo
        {
            /// <summary>
            /// Sum of the correct values only; the extra values are not included.
            /// </summary>
            public decimal CommonValue;
            public decimal[] ValuesSet;
            public int Count => ValuesSet.Length;
        }
    }
}
