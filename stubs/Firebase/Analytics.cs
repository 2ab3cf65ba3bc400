// Stand-in for Firebase Analytics (plain stand-in: keeps the events it is given).
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<(string name, Parameter[] parameters)> Events = new List<(string, Parameter[])>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Only records the event, where Firebase Analytics queues it for upload.
            lock (Events) Events.Add((name, parameters));
        }
    }

    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;

        public Parameter(string parameterName, string parameterValue) : this(parameterName, (object)parameterValue)
        {
        }

        public Parameter(string parameterName, double parameterValue) : this(parameterName, (object)parameterValue)
        {
        }

        private Parameter(string parameterName, object parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }
}
