using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Windows.Forms;

namespace D2_Conversion
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class D2Component : D2Class {
        public bool isAbstract;

        public string stereoType;

        public bool isExtension;

        public string extension;
        
        [System.Xml.Serialization.XmlElementAttribute("relations")]
        public System.Collections.Generic.List<D2Relation> relations;

        [System.Xml.Serialization.XmlElementAttribute("attributes")]
        public System.Collections.Generic.List<D2Attribute> attributes;

        public string definition;

        public string extensionName;

        public string modelBaseVersion;
        public string extensionVersion;

        public string rootElement;

        public bool kernelModel;

        public D2Component() {
            this.nodes = new List<TreeNode>();
            this.relations = new List<D2Relation>();
            this.attributes = new List<D2Attribute>();
        }
    }
}
