// Stand-in for Crosstales Bad Word Filter's data source (plain stand-in: a named list of words).
using System.Collections.Generic;

namespace Crosstales.BWF.Data
{
    public class Source
    {
        public string Name;
        public List<string> Words = new List<string>();
    }
}
