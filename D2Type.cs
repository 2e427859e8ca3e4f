namespace D2_Conversion
{
    using System.Xml.Serialization;
	using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlInclude(typeof(D2Enumeration))]
    [XmlInclude(typeof(D2DataType))]
    [XmlInclude(typeof(D2ExternalType))]
    public class D2Type {
        public string name;
        public string definition;
        public string id;

        public bool isGenerated;

        public D2Package package;

        public bool kernelModel;

        public string NamespaceName;
    }

    /// <remarks/>
    public class D2Enumeration : D2Type {
        public List<D2Litteral> d2Litteral;
        public bool isExtension;
        public string SuperD2Enum;
        [XmlIgnore]
        public D2Enumeration superD2EnumObject;
        public bool isExtended;
        [XmlIgnore]
        public List<D2Enumeration> extendedChildren;

		public D2Enumeration() {
			d2Litteral = new List<D2Litteral>();
			extendedChildren = new List<D2Enumeration>();
		}
    }

    /// <remarks/>
    public class D2DataType : D2Type {
        public string schemaType;
        public string schemaTypeInclude;
        public string superD2Type;
        public string contentType;
        public string facets;
    }
}
