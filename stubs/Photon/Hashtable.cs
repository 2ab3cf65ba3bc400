// Stand-in for ExitGames.Client.Photon.Hashtable (working replacement: a dictionary whose missing
// keys read as null, as Photon's does).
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

        public object Clone() => new Hashtable().Also(this);

        private Hashtable Also(Hashtable source)
        {
            foreach (var pair in source)
            {
                base[pair.Key] = pair.Value;
            }
            return this;
        }
    }
}
