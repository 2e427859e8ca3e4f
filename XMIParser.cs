/*
 * Abstract base for XMI readers: a subclass implements LoadXMIData to build a UmlModel from the
 * XmlDocument held in XDoc. The protected helpers read attributes, select single elements, parse
 * multiplicities and resolve namespaces. Progress goes out through RuleSetProgressBarChangedEvent.
 * GetElement uses both m_xNS and m_log, so a subclass must set them before calling it.
 */
using System;
using System.Xml;

namespace D2_Conversion
{
    abstract internal class XMIParser
    {
        /// <summary>
        /// define generic progress handler
        /// </summary>
        public delegate void progressAction(object sender, RuleSetEventArgs e);
        /// <summary>
        /// Raised only through doProgress, with a percent value and a state flag.
        /// </summary>
        public event progressAction RuleSetProgressBarChangedEvent;
        protected Logging m_log;
        protected XmlNamespaceManager m_xNS;

        private bool holdOnError;
        protected int step;
        protected int max;
        
        protected XmlDocument xDoc;

        public abstract UmlModel LoadXMIData();

        public XmlDocument XDoc
        {
            get { return xDoc; }
            set { xDoc = value; }
        }
        public Logging Log
        {
            get { return m_log; }
            set { m_log = value; }
        }
        public bool HoldOnError
        {
            get { return holdOnError; }
            set { holdOnError = value; }
        }
        /// <summary>
        /// Returns null when the element is null, the attribute is absent, or its text is the
        /// literal "- null -" marker. Otherwise it returns the attribute's inner text unchanged.
        /// </summary>
        protected String GetAttribute(XmlElement xElement, String attributeName)
        {
            String value = null;
            if (xElement != null)
            {
                if (xElement.Attributes.GetNamedItem(attributeName) != null)
                {
                    value = xElement.Attributes.GetNamedItem(attributeName).InnerText;
                    if (value == "- null -")
                    {
                        return null;
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Resolves xPath against xNode with m_xNS and expects at most one match. Zero matches give
        /// null and one gives that element. Two or more log an error naming onValue and onElement,
        /// then return the first match.
        /// </summary>
        protected XmlElement GetElement(String xPath, XmlNode xNode, String onElement, String onValue)
        {
            XmlNodeList list;
            XmlElement xElement = null;

            list = xNode.SelectNodes(xPath, m_xNS);

            if (list == null)
            {
                return xElement;
            }

            // Counting stops at two, since only none, one or many matters. With five matches,
            // count ends at 2 and the default branch runs.
            int count = 0;
            foreach (XmlElement element in list)
            {
                count++;
                if (count > 1)
                { break; }
            }

            switch (count)
            {
                case 0:
                    {
                        return xElement;
                    }
                case 1:
                    {
                        xElement = (XmlElement)list[0];
                        return xElement;
                    }
                default:
                    {
                        if (count > 1)
                        {
                            m_log.write("Error reading tagged value. Found duplicate tagged value :'" + onValue + " on " + onElement + " first value will be used", logLevel.Error);
                            xElement = (XmlElement)list[0];
                            return xElement;
                        }
                        break;
                    }
            }
            return null;
        }
        /// <summary>
        /// Reads the lowerValue and upperValue children of boundaryElement. For example, lowerValue
        /// value="0" with an upperValue of type uml:LiteralUnlimitedNatural gives lower 0, upper -1
        /// and isUnlimited true. A LiteralInteger upper sets only upperBoundary and leaves
        /// isUnlimited as the caller passed it. Any other upper type leaves both upperBoundary and
        /// isUnlimited untouched. The method always returns true.
        /// </summary>
        protected bool GetMultiplicity(XmlNode boundaryElement, ref int upperBoundary, ref int lowerBoundary, ref bool isUnlimited)
        {
            try
            {
                XmlElement containedElement = (XmlElement)boundaryElement.SelectSingleNode("lowerValue");

                if (containedElement != null)
                {
                    lowerBoundary = Convert.ToInt32(containedElement.GetAttribute("value"));

                    containedElement = (XmlElement)boundaryElement.SelectSingleNode("upperValue");
                    if (containedElement.GetAttribute("xmi:type") == "uml:LiteralInteger")
                    {
                        upperBoundary = Convert.ToInt32(containedElement.GetAttribute("value"));
                    }
                    else if (containedElement.GetAttribute("xmi:type") == "uml:LiteralUnlimitedNatural")
                    {
                        isUnlimited = true;
                        upperBoundary = -1;
                    }
                }
                else
                {
                    // Without a lowerValue child the multiplicity defaults to exactly one.
                    upperBoundary = 1;
                    lowerBoundary = 1;
                    isUnlimited = false;
                }

            }
            catch
            {
                // Any exception, such as a non-numeric or missing value attribute or an absent
                // upperValue, falls back to the same 1..1 default.
                upperBoundary = 1;
                lowerBoundary = 1;
                isUnlimited = false;
            }
            return true;
        }
        protected void doProgress(int percent, state flag)
        {
            if (RuleSetProgressBarChangedEvent != null)
            {
                RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
            }
        }
        /// <summary>
        /// Looks up ns by key in model.namespaces; an unknown key falls back to the parent
        /// package's namespace.
        /// </summary>
        protected Namespace GetNamespace(string ns, UmlModel model, D2Package parent)
        {
            if (model.namespaces.ContainsKey(ns))
            {
                return model.namespaces[ns];
            }
            else
            {
                return parent.Namespace;
            }
        }
    }
}
