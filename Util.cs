/*
 * Holds shared enums and small structs for the conversion code, plus a string helper that
 * lowercases a leading run of capitals. getLCC walks the input from the start, lowering each
 * capital while the next character is also a capital, then appends the rest unchanged.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace D2_Conversion
{
    public enum ExtensionLevel
    {
        LevalA,
        LevelB,
        LevelC
    };

    public struct ns
    {
        public string name;
        public string prefix;
        public string filename;
        public string namespacename;
    };

    public struct order
    {
        public int nr;
        public XmlElement cElem;
    };

    public static class Util
    {
        public static string getLCC(string val)
        {
            try
            {
                StringBuilder sb = new StringBuilder(val.Length);
                int i = 0;
                for (; i < val.Length; i++)
                {
                    // noch nichts gesetzt
                    if (i == 0)
                    {
                        // If the first character is not upper case, the loop stops at once and the
                        // whole string is returned as it was.
                        if (Char.IsUpper(val, i))
                        {
                            sb.Append(Char.ToLower(val[i]));
                        }
                        else
                            break;
                    }
                    else
                    {
                        // für weitere
                        if (Char.IsUpper(val, i))
                        {
                            if (i < val.Length - 1)
                            {
                                // The last capital before a lowercase letter is kept, so "XMLFile"
                                // becomes "xmlFile", while a final capital is lowered, so "ABC"
                                // becomes "abc".
                                if (Char.IsUpper(val, i + 1))
                                {
                                    sb.Append(Char.ToLower(val[i]));
                                }
                                else
                                    break;
                            }
                            else
                                sb.Append(Char.ToLower(val[i]));
                        }
                        else
                            break;
                    }
                }
                sb.Append(val.Substring(i, val.Length - i));
                return sb.ToString();
            }
            catch
            {
                // Any exception, such as a null input throwing on val.Length, yields an empty
                // string.
                return "";
            }
        }
    }
}
