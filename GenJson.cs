/*
 * Holds the model types for the D2 conversion and rewrites an XMI diagram file so that unselected
 * items disappear from it. UpdateXMI walks the components and enumeration types of a UmlModel.
 * Elements whose generate flag is false are deleted from the diagrams. Unselected attributes and
 * literals are written into each diagram's style2 value through HideAttribute, which edits the
 * loaded document in place. The document is saved only after every step succeeds, and any
 * exception yields false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;

namespace D2_Conversion
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write D2Component and D2ExternalComponent instances
    /// wherever a D2Class is declared.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(D2Component))]
    [System.Xml.Serialization.XmlInclude(typeof(D2ExternalComponent))]
    public class D2Class
    {
        /// <summary>
        /// Creates the three in-memory lists up front so callers can add to them without null
        /// checks.
        /// </summary>
        public D2Class()
        {
            SuperD2ComponentChildren = new List<D2Component>();
            nodes = new List<System.Windows.Forms.TreeNode>();
            this.relationReferences = new List<D2Relation>();
        }
        public string name;
        public string ID;
        public D2Package package;
        public bool generate;
        public bool isGenerated;
        /// <summary>
        /// This field and the three after it are kept out of JSON and XML output, because they link
        /// objects in memory.
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public List<D2Component> SuperD2ComponentChildren;
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public List<System.Windows.Forms.TreeNode> nodes;
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public List<D2Relation> relationReferences;
        /// <summary>
        /// Only the base's name, in SuperD2Component below, reaches serialized output.
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public D2Class SuperD2ComponentObject; // The Object, which actual is the Base for the current D2 Component Object
        public string SuperD2Component; // This is the Super D2 Component base Name for json schema generation
        public string NamespaceName;
    }

    public class D2ModelRoot : D2Component
    {
        public string profileVersion;
        public string profileName;
        public string version;
    }

    [Serializable]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Namespace
    {
        public string namespacedef;
        public string nsPrefix;
        /// <summary>
        /// The fields marked XmlIgnore here are skipped by XmlSerializer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string schemaFileName;

        public bool isGenerated;
        public D2_Conversion.D2Package package;

        [System.Xml.Serialization.XmlIgnore]
        public List<Namespace> ReferenceNamespaces;
        [System.Xml.Serialization.XmlIgnore]
        public System.Xml.XmlDocument file;
        [System.Xml.Serialization.XmlIgnore]
        public JSchema jsonFile;

        public Namespace()
        {
            this.ReferenceNamespaces = new List<Namespace>();
        }
    }

    [Serializable]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class D2Namespace : D2Package
    {
        public string prefix;
        public string version;
    }

    public class D2ExternalNamespace : D2Package
    {
        public string prefix;
        public string schemaLocation;
        public string nameSpaceURI;
        public bool isGenerated;
        public D2_Conversion.D2Package package;
    }
    public class D2ExternalComponent : D2Class
    {
        public string schemaName;
    }
    public class D2ExternalType : D2Type
    {
        public string schemaName;
    }

    public class XMIProfileManager
    {
        public bool UpdateXMI(string sourceFile, string targetFile, UmlModel umlModel)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities named in the
                // source file.
                document.XmlResolver = null;
                document.Load(sourceFile);
                XmlNodeList nodeList = null;

                // Registers the prefixes used by the XPath queries below; a query with an
                // unregistered prefix would throw.
                XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("uml", "http://schema.omg.org/spec/UML/2.1");
                ns.AddNamespace("xmi", "http://schema.omg.org/spec/XMI/2.1");
                ns.AddNamespace("UML_Profile_for_DATEX_II", "http://www.sparxsystems.com/profiles/UML_Profile_for_DATEX_II/1.0");
                ns.AddNamespace("thecustomprofile", "http://www.sparxsystems.com/profiles/thecustomprofile/1.0");

                foreach (D2Component component in umlModel.d2Components.Values)
                {
                    // An unselected component is taken off every diagram by deleting each diagram
                    // element whose subject equals its ID.
                    if (component.generate == false)
                    {
                        // remove Class itself
                       string xpath = "//xmi:XMI/xmi:Extension/diagrams/diagram/elements/element[@subject = '" + component.ID + "']";
                        nodeList = document.SelectNodes(xpath, ns);

                        foreach (XmlNode node in nodeList)
                        {
                            // remove DiagramObject itself
                            node.ParentNode.RemoveChild(node);
                        }
                    }

                    // remove relation
                    foreach (D2Relation d2Relation in component.relations)
                    {
                        // Relation IDs are matched against diagram element subjects the same way,
                        // so a relation can be removed even when its component is kept.
                        if (d2Relation.generate == false)
                        {
                            string xpath = "//xmi:XMI/xmi:Extension/diagrams/diagram/elements/element[@subject = '" + d2Relation.ID + "']";
                            nodeList = document.SelectNodes(xpath, ns);

                            foreach (XmlNode node in nodeList)
                            {
                                // remove DiagramObject itself
                                node.ParentNode.RemoveChild(node);
                            }
                        }
                    }
                    string containerString = "";
                    containerString += "S_";
                    // Builds the key that HideAttribute looks for in the SPL segment; for an ID
                    // such as ABCDE123456XYZ this gives S_123456=. An ID shorter than 11
                    // characters makes Substring throw, which ends the whole update with false.
                    containerString += component.ID.Substring(5, 6);
                    containerString += "=";

                    string attString = "";
                    // Collects six characters from each unselected attribute ID, each followed by
                    // a comma, giving for example 111111,222222, before HideAttribute trims the
                    // last comma.
                    foreach (D2_Conversion.D2Attribute att in component.attributes)
                    {
                        if (att.generate == false)
                        {
                            attString += att.ID.Substring(5, 6);
                            attString += ",";
                        }
                    }
                    // Called even when nothing is unselected; HideAttribute then leaves the style
                    // unchanged.
                    HideAttribute(containerString, attString, component.ID, document, ns);
                }

                foreach (D2Type d2Type in umlModel.d2Types.Values)
                {
                    // Only enumerations are handled here, and their unselected literals are hidden
                    // with the same key format.
                    if (d2Type is D2Enumeration)
                    {
                        D2Enumeration en = (D2_Conversion.D2Enumeration)d2Type;
                        string containerString = "";
                        containerString += "S_";
                        containerString += en.id.Substring(5, 6);
                        containerString += "=";

                        string attString = "";
                        foreach (D2_Conversion.D2Litteral att in en.d2Litteral)
                        {
                            if (att.generate == false)
                            {
                                attString += att.ID.Substring(5, 6);
                                attString += ",";
                            }
                        }
                        HideAttribute(containerString, attString, en.id, document, ns);
                    }
                }
                document.Save(targetFile);
                return true;

            }
            catch (Exception)
            {
                // Any failure, such as an unreadable source, a short ID or a diagram without a
                // style2 node, is reported only through this result, and nothing is saved.
                return false;
            }
        }
        /// <summary>
        /// Adds or replaces one entry in the SPL= segment of the style2 value of each diagram
        /// showing the subject. For example, the value X=1;SPL=S_aaaaaa=b1:S_cccccc=d1; with key
        /// S_aaaaaa= and list e1,e2 becomes X=1;SPL=S_cccccc=d1:S_aaaaaa=e1,e2; which replaces the
        /// old entry and moves the segment to the end.
        /// </summary>
        private void HideAttribute(string hideString, string hideStringAttr, string subject, XmlDocument doc, XmlNamespaceManager ns)
        {
            XmlNodeList nodeList = null;
            string SplString = "SPL=";
            if (hideStringAttr != "")
            {
                hideStringAttr = hideStringAttr.TrimEnd(','); // remove trailing ','
                string xpath = "//xmi:XMI/xmi:Extension/diagrams/diagram/elements/element[@subject = '" + subject + "']";
                nodeList = doc.SelectNodes(xpath, ns);

                foreach (XmlNode node in nodeList)
                {
                    // The element sits under elements inside a diagram, so two ParentNode steps
                    // reach the diagram that owns style2.
                    XmlNode style = node.ParentNode.ParentNode.SelectSingleNode("style2");
                    XmlNode style2 = style.Attributes.GetNamedItem("value");
                    if (style2.InnerXml.Contains(SplString))
                    {
                        int startIndex = style2.InnerXml.IndexOf(SplString);
                        int endIndex = style2.InnerXml.IndexOf(";", startIndex);

                        // The segment runs from SPL= up to the next semicolon; it is cut out
                        // together with that semicolon and later appended again.
                        string originalSplVal = style2.InnerXml.Substring(startIndex, endIndex - startIndex);
                        style2.InnerXml = style2.InnerXml.Remove(startIndex, endIndex - startIndex + 1);
                        if (originalSplVal.Contains(hideString))
                        {
                            // Entries are separated by colons. The old entry for this key is
                            // removed up to its trailing colon. When no colon follows it,
                            // everything from the entry onward is cut off.
                            int hideStr = originalSplVal.IndexOf(hideString);
                            int attrList = originalSplVal.IndexOf(":", hideStr);
                            originalSplVal = attrList < 0 ? originalSplVal.Substring(0, hideStr).TrimEnd(':') : originalSplVal.Remove(hideStr, attrList - hideStr + 1);
                            style2.InnerXml += originalSplVal + ":" + hideString + hideStringAttr + ";";
                        }
                        else
                        {
                            style2.InnerXml += originalSplVal + ":" + hideString + hideStringAttr + ";";
                        }
                    }
                    else
                    {
                        // No SPL= segment exists yet, so a new one holding just this entry is
                        // appended.
                        style2.InnerXml += SplString + hideString + hideStringAttr + ";";
                    }
                }
            }
        }
    }

    public interface IDialogService
    {
        void ShowMessageBox(string text, string caption, MessageBoxButtons button, MessageBoxIcon icon);
    }

    public enum PSM
    {
        XMLSchema,
        ASN1,
        JSON
    }

    enum XMIVersion
    {
        XMI1_1,
        XMI2_1,
        XMI2_4,
        XMI2_4_2,
        Unknown
    }

    public struct orderjson
    {
        public int nr;
        public JSchema cElem;
    }

}
