/*
 * Holds one export profile from the configuration: its name, the packages it selects, and the
 * packages it excludes.
 */
using System.Collections.Generic;

namespace D2_Conversion
{
    class Profile
    {
        public string name;
        public List<string> Package;
        public List<string> Exclude;

        public Profile()
        {
            Package = new List<string>();
            Exclude = new List<string>();
        }
    }
}
