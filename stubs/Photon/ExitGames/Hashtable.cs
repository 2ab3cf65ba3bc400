// Stand-in for ExitGames.Client.Photon.Hashtable: working replacement (missing keys read as null, enumerates DictionaryEntry).
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (var pair in (Dictionary<object, object>)this)
            {
                yield return new DictionaryEntry(pair.Key, pair.Value);
            }
        }

        public object Clone()
        {
            var copy = new Hashtable(Count);
            foreach (var pair in (Dictionary<object, object>)this)
            {
                copy.Add(pair.Key, pair.Value);
            }
            return copy;
        }
    }
}
