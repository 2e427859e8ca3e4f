namespace D2_Conversion
{
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System;
	using System.Xml;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Selection {
        public List<D2Package> packages;
        [System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(D2VersionedIdentifiable))]
        [System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(D2Component))]
        [System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(D2Identifiable))]
        [System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(D2ModelRoot))]
        [System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(D2ExternalComponent))]
        public List<D2Class> d2Components;
        public List<D2Type> d2Types;
		public Selection()
		{
			d2Components = new List<D2Class>();
			d2Types = new List<D2Type>();
			packages = new List<D2Package>();
		}
    }
}
