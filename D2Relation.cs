namespace D2_Conversion
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using System.Windows.Forms;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class D2Relation : IComparable<D2Relation> {
        public string ID;
        public string role;
        public string target;
        public int order;
        public int lowerBound;
        public int upperBound;
        public bool upperBoundUnlimited;
        public string definition;
        public string qualifier;
        public bool generate;
        public int newLowerBound;
        public int newUpperBound;
        [XmlIgnore]
        public List<TreeNode> nodes;
        public bool kernelModel;
        [XmlIgnore]
        public D2Component Component;
        public int CompareTo(D2Relation other)
        {
            return order.CompareTo(other.order);
        }
        public D2Relation() {
            nodes = new List<TreeNode>();
            newLowerBound = -1;
            newUpperBound = -1;
        }
    }
}
