/*
 * Data shapes for a response listing countries, each with a name, a code and a list of states that
 * have their own name and code.
 */
using System.Collections.Generic;

namespace CyneNor.Models
{
    public class State
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
    public class Country
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public List<State> States { get; set; }
    }

    public class CountriesResponse
    {
        public List<Country> Countries { get; set; }
    }
}
