namespace D2_Conversion {
    using System.Xml.Serialization;
    using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlInclude(typeof(D2Namespace))]
    [XmlInclude(typeof(D2ExternalNamespace))]
    public class D2Package {
        public string name;
        [XmlElement("packages")]
        [XmlIgnore]
        public List<D2Package> packages;
        [XmlElement("classes")]
        [XmlIgnore]
        public List<D2Class> classes;
        public string ID;
        public bool generate;
        public bool kernelModel;
        public string definition;
        [XmlIgnore]
        public D2Package parent;
        [XmlIgnore]
        public Namespace Namespace;
        public string NamespaceName;
		public D2Package() {
			this.packages = new List<D2Package>();
			this.classes = new List<D2Class>();
		}
    }
}
