/*
 * Holds conversion settings as public fields that other code sets and reads directly; only
 * simpleTypes gets a value when constructed, and every other field keeps its type's default.
 */
using System.Collections.Generic;

namespace D2_Conversion
{
    public class Configuration
    {
        public string LogLevel;
        public bool HoldOnError;
        public bool ShowComments;
        public string DATEXIINamespaceFirstPart;
        public string DATEXIISchemaFileNameFirstPart;
        public string ExtensionTypeNamespace;
        public string LevelCNamespaceFirstpart;
        public string LevelCSchemaFileNameFirstpart;
        public List<string> simpleTypes;
        public bool CheckLevelACompliance;
        public string BaseFilePath;
        public PSM Psm;

        public Configuration()
        {
            // Creating the list here lets callers add entries straight away without checking for
            // null.
            this.simpleTypes = new List<string>();
        }
    }
}
