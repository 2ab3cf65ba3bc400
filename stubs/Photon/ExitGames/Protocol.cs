// Stand-in for ExitGames.Client.Photon EventData, ParameterDictionary and SendOptions: plain stand-in (values only, nothing is sent).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public readonly ParameterDictionary Parameters = new();

        /// <summary>
        /// Separate from Parameters here, unlike Photon's EventData, which reads Sender and
        /// CustomData out of Parameters.
        /// </summary>
        public int Sender { get; internal set; }
        public object CustomData { get; internal set; }
    }

    public class ParameterDictionary : Dictionary<byte, object>
    {
        public new object this[byte key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        public bool TryGetValue<T>(byte key, out T value)
        {
            if (TryGetValue(key, out var raw) && raw is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendUnreliable = new() { Reliability = false };

        public bool Reliability { get; set; }
    }
}
