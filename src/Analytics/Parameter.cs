/*
 * An immutable name/value pair that AnalyticsManager builds and that each analytics provider
 * formats in its own way.
 */
namespace ElteVan.Mimicry.Analytics
{
    public class Parameter
    {
        public readonly string name;
        public readonly object value;

        public Parameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
