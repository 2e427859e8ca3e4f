namespace D2_Conversion
{
	using System;
    using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Collections;
	using System.Windows.Forms;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class D2Attribute: IComparable<D2Attribute> {
        public string ID;
        public string name;
        public string type;
        public int order;
        public int lowerBound;
        public int upperBound;
        public bool upperBoundUnlimited;
        public string definition;
        public bool generate;
        public bool attribute;
        public string schemaName;
        public string origin;
        public string originalCode;
        public string targetClass;
        public int newLowerBound;
        public int newUpperBound;
        public string facets;
        [XmlIgnore]
        public List<TreeNode> nodes;
        public bool kernelModel;
        [XmlIgnore]
        public D2Component Component;
        public int CompareTo(D2Attribute other)
        {
            return order.CompareTo(other.order);
        }
        public D2Attribute(){
            nodes = new List<TreeNode>();
            newLowerBound = -1;
            newUpperBound = -1;
        }
    }

    public class SortClass : System.IComparable {
        protected string m_key;
        protected System.Xml.XmlNode m_node;

        public int CompareTo(object obj) {
            // check for valid object
            if (obj is SortClass) {
			    SortClass testObj = (SortClass) obj;
				    return m_key.CompareTo(testObj.m_key);
				} else
					throw new System.ArgumentException("object is not a SortClass");
            }

        public string Key {
            get {
                return m_key;
            }
            set {
                m_key = value;
            }
        }

        public System.Xml.XmlNode Node {
            get {
                return m_node;
            }
            set {
                m_node = value;
            }
        }
    }

    public class D2AttributeComparer : IComparer<D2Attribute>
    {
        public int Compare(D2Attribute x, D2Attribute y)
        {
            // the result is sorted on name only!
            return x.name.CompareTo(y.name);
        }
    } 

    public class D2AttributeNameComparer : IComparer<D2Attribute>
    {
        public int Compare(D2Attribute x, D2Attribute y)
        {
			int result = x.Component.name.CompareTo(y.Component.name);
			if ( result == 0 ) 
			   return x.name.CompareTo(y.name);
			else
				return result;
        }
    } 

    public class D2ComponentNameComparer : IComparer<D2Component>
    {
        public int Compare(D2Component x, D2Component y)
        {
            // the result is sorted on name only!
            return x.name.CompareTo(y.name);
        }
    } 

    public class D2ComponentNamePackageComparer : IComparer<D2Class>
    {
        public int Compare(D2Class x, D2Class y)
        {
            int result = x.package.name.CompareTo(y.package.name);
			if ( result == 0 )
				return x.name.CompareTo(y.name);
			else
				return result;
        }
    } 

	public class D2PackageNameComparer : IComparer<D2Package>
	{
		public int Compare(D2Package x, D2Package y)
		{
			// the result is sorted on name only!
			return x.name.CompareTo(y.name);
		}
	} 
	
    public class D2LitteralNameComparer : IComparer<D2Litteral>
    {
        public int Compare(D2Litteral x, D2Litteral y)
        {
            // the result is sorted on name only!
            return x.name.CompareTo(y.name);
        }
    } 

    public class D2EnumNameComparer : IComparer<D2Enumeration>
	{
        public int Compare(D2Enumeration x, D2Enumeration y)
        {
            // the result is sorted on name only!
            return x.name.CompareTo(y.name);
        }
    } 

    public class D2DataTypeNameComparer : IComparer<D2DataType>
    {
        public int Compare(D2DataType x, D2DataType y)
        {
            // the result is sorted on name only!
            return x.name.CompareTo(y.name);
        }
    } 

    public class D2RelationNameComparer : IComparer<D2Relation>
    {
        public int Compare(D2Relation x, D2Relation y)
        {
            if (x == y) return 0;
			int result = x.Component.name.CompareTo(y.Component.name);
			if ( result == 0 )
			   // an empty role sorts first
			   return string.Compare(x.role, y.role);
			else
				return result;
        }
    } 

    public class D2RelationComparer : IComparer<D2Relation>
    {
        public int Compare(D2Relation x, D2Relation y)
        {
            if (x == y) return 0;
            // an empty role sorts first
            if (x.role == "" || x.role == null) return string.IsNullOrEmpty(y.role) ? 0 : -1;
            // the result is sorted on role only!
            return x.role.CompareTo(y.role);
        }
    } 
}
