namespace D2_Conversion
{
    using System.Xml.Serialization;
	using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class D2Type {
        public string name;
        public string definition;
        public string id;

        public bool isGenerated;

        public D2Package package;

        public bool kernelModel;
    }

    /// <remarks/>
    public class D2Enumeration : D2Type {
        public List<D2Litteral> d2Litteral;

		public D2Enumeration() {
			d2Litteral = new List<D2Litteral>();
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
