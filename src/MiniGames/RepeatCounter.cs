/*
 * Draws random items from a fixed array while limiting how often the same item comes up in a row.
 * Once an item has been drawn enough times in succession, it is taken out of the pool until a
 * different item is drawn. Clear restores the full pool and forgets the history.
 */
using System.Collections.Generic;
using System.Linq;

using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class RepeatCounter<T>
    {
        private readonly T[] allData;
        private List<T> validData;

        private T invalidData;
        private T lastData;

        private int repeats;
        private int repeatsLimit;

        public RepeatCounter(T[] data, int maxRepeats)
        {
            allData = data;
            // The first draw of an item is not counted. With maxRepeats 2, drawing A and then A
            // again brings repeats to 1 and removes A, so the next draw is something else.
            repeatsLimit = maxRepeats - 1;
            validData = allData.ToList();
        }

        public void Clear()
        {
            validData = allData.ToList();
            invalidData = default;
            lastData = default;
            repeats = 0;
        }

        public T Get()
        {
            var newData = validData.Random();

            if (Equals(newData, lastData))
            {
                repeats++;

                if (repeats >= repeatsLimit)
                {
                    validData.Remove(newData);
                    invalidData = newData;
                }
            }
            else
            {
                // An excluded item is put back (default only when it is in the data), and the
                // repeats restart for the new item.
                if(allData.Contains(invalidData))
                {
                    if (!validData.Contains(invalidData))
                    {
                        validData.Add(invalidData);
                    }

                    invalidData = default;
                }

                repeats = 0;
            }

            lastData = newData;

            return newData;
        }
    }
}
