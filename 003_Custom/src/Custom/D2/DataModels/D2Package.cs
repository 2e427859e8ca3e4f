namespace D2_Conversion {
    using System.Xml.Serialization;
    using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class D2Package {
        public string name;
        [XmlElement("packages")]
        [XmlIgnore]
        public List<D2Package> packages;
        [XmlElement("classes")]
        [XmlIgnore]
        public List<D2Component> classes;
        public string ID;
        public bool generate;
        public bool kernelModel;
        public string definition;
		public D2Package() {
			this.packages = new List<D2Package>();
			this.classes = new List<D2Component>();
		}
    }
}
