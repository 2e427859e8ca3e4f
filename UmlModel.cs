namespace D2_Conversion
{
	using System.Xml.Serialization;
	using System.Xml;
	using System.Collections.Generic;
	using System;
	using System.Collections;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class UmlModel {
        public D2Package rootPackage;

        [XmlElement("dataTypes")]
        [XmlIgnore]
        public SortedList<string, D2Type> d2Types;
        public List<D2Package> packages;

        [XmlIgnore]
        public SortedList<String, D2Class> d2Components;
        public ExtensionLevel extensionLevel;

        public string extensionName;
        public string modelBaseVersion;
        public string extensionVersion;
        public string XMIVersion;
        public string Version;
        public string profileName;
        public string profileVersion;

        [XmlIgnore]
        public SortedList<string, Namespace> namespaces;

		public UmlModel() {
            d2Types = new SortedList<String, D2Type>();
            d2Components = new SortedList<String, D2Class>();
            namespaces = new SortedList<string, Namespace>();
		}
    }
}
