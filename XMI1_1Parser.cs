/*
 * Reads an XMI 1.1 file into an in-memory UmlModel and offers separate consistency checks on the
 * loaded XML. LoadXMIData loads the document, registers the "UML" prefix in m_xNS and reads model
 * metadata. It then descends from the first UML:Package through nested packages, classes,
 * attributes, enumeration literals and associations, mostly through tagged values located with
 * GetElement. The check methods reuse m_xNS, so they only work after a load has registered the
 * prefix. Progress is reported through RuleSetProgressBarChangedEvent as packages finish. Problems
 * are written to the Logging object, and some are also shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace D2_Conversion
{
    /// <summary>
    /// version of the XMI Parser for the XMI format 1.1!
    /// </summary>
    class XMI1_1Parser
    {

        #region fields

        // a logging object
        private Logging m_log;
        // a XMLNamespaceManager
        private XmlNamespaceManager m_xNS;

        /// <summary>
        /// Read only by checkConstraints: when true, violations are logged as Error and the summary
        /// box uses the stop icon and text; when false they are logged as Warning. Either way, a
        /// violation makes that check return false.
        /// </summary>
        private bool holdOnError = false;

        /// <summary>
        /// Counts finished packages for the progress percentage. It starts at zero for a new
        /// instance and is changed only by the increment at the end of LoadPackage.
        /// </summary>
        private int step;        //Fortschrittsbalken
        /// <summary>
        /// Denominator of the progress percentage, set in LoadXMIData to the number of UML:Package
        /// elements anywhere in the file.
        /// </summary>
        private int max;
        
        #endregion

        /// <summary>
        /// Replaced by a new XmlDocument on every LoadXMIData call, so a document assigned through
        /// XDoc beforehand does not survive a load.
        /// </summary>
        private XmlDocument xDoc;

        /// <summary>
        /// Gets or Sets the document handling the loaded XML
        /// </summary>
        public XmlDocument XDoc
        {
            get { return xDoc; }
            set { xDoc = value; }
        }

        /// <summary>
        /// sets or gets the log object
        /// </summary>
        public Logging Log
        {
            // Must be assigned before LoadXMIData or any check runs, because every error path and
            // most success paths write to it.
            get { return m_log;}
            set {m_log = value;}
        }
        /// <summary>
        /// gets or sets the switch which indicates a violation 
        /// of the constrains for Aggregations etc
        /// </summary>
        public bool HoldOnError
        {
            // Changing this after a load still takes effect, because checkConstraints reads the
            // field each time it reports.
            get { return holdOnError; }
            set { holdOnError = value; }
        }

        #region Public Methods

        /// <summary>
        /// reads a XMI file and converts it to internal used object
        /// </summary>
        /// <param name="source">the path and name of the source file</param>
        /// <remarks>Throws an general exception wen found forbidden multiple inheritance</remarks>
        public UmlModel LoadXMIData(string source)
        {
            // The namespace manager is built on the new document's name table and kept in m_xNS
            // for every later query, including the public check methods.
            xDoc = new XmlDocument();
            m_xNS = new XmlNamespaceManager(xDoc.NameTable);

            XmlNodeList nodeList;
            XmlNode xNode;
            string msg;
            FileInfo fi;
            try
            {
                // FileInfo is used here only to get the bare file name for the log. It throws on a
                // malformed path but not on a missing file; a missing file fails later in
                // xDoc.Load and reaches the second catch.
                fi = new FileInfo(source);
                m_log.write("Start loading '" + fi.Name + "'",logLevel.Info);
            }
            catch (Exception ex)
            {
                m_log.write("Error while starting the conversion. " + ex.Message,logLevel.Error);
                MessageBox.Show("Error while starting the conversion. Conversion cancelled",
                    "Start Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Each failure path shows a message box and returns null instead of a model, so
                // callers must test the result for null.
                return null;
            }
            try
            {
                xDoc.Load(source);
                // The prefix is registered after loading, but before the first XPath that uses
                // "UML:". Elements match only if the file declares exactly this namespace URI;
                // otherwise every query below finds nothing.
                m_xNS.AddNamespace("UML", "omg.org/UML1.3");
                // A file with no UML:Diagram element anywhere is rejected before any model object
                // is built.
                if (xDoc.DocumentElement.SelectNodes("//UML:Diagram", m_xNS).Count == 0)
                {
                    msg = "no diagram information found in the selected XMI file.";
                    m_log.write(msg,logLevel.Error);
                    msg += "\nPlease export a XMI file also containing diagram information!";
                    msg += "\nConversion will be stopped!";
                    MessageBox.Show(msg, "No diagrams found", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }

            }
            catch (Exception ex)
            {
                m_log.write("Error while loading the XMI file. " + ex.Message,logLevel.Error);
                MessageBox.Show("Error while loading the XMI file. Conversion cancelled",
                    "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
            // The count covers every UML:Package in the document at any depth, and it becomes the
            // 100 % mark for doProgress.
            nodeList = xDoc.SelectNodes("//UML:Package", m_xNS);
            max = nodeList.Count;
            nodeList = xDoc.SelectNodes("//UML:Package", m_xNS);
            // The first UML:Package in document order becomes the root package; every other
            // package is reached only through its Namespace.ownedElement nesting.
            xNode = (XmlElement)nodeList.Item(0);
            UmlModel u = new UmlModel();
            // Metadata is read from document-wide tagged values before the package tree is built,
            // so the model's version fields do not depend on any package.
            GetModelMetaData(xDoc, u);
            u.rootPackage = new D2Package();
            // Only the name is copied for the root. Its ID, definition and parent are not set
            // here, unlike nested packages in LoadPackage.
            u.rootPackage.name = xNode.Attributes.GetNamedItem("name").Value.ToString();
            u.packages = new List<D2Package>();
            // The root goes into the flat list first. LoadPackage adds each nested package only
            // after its own subtree is done, so root R holding A, which holds B, gives the list R,
            // B, A.
            u.packages.Add(u.rootPackage);
            // Exceptions raised while building the tree are not caught in this method, so they
            // reach the caller instead of producing a null result. Examples are the
            // multiple-inheritance exception from LoadClass and a non-numeric order value.
            LoadPackage(ref u.rootPackage, xNode, u, xDoc);
            return u;
        }
        #endregion

        #region private Methods
        
        /// <summary>
        /// recursivly reads the structure model in XMI file
        /// also reads the informations for the packages and classes
        /// </summary>
        /// <param name="parentPackage">the package the read node should be placed into</param>
        /// <param name="xNode">the XML node containing the nodes to parse</param>
        /// <param name="model">the model containing the package</param>
        /// <param name="xmlDocument">the XMLDocument to work on</param>
        private void LoadPackage(ref D2Package parentPackage,XmlNode xNode,UmlModel model,XmlDocument xmlDocument)
        {

            // Every package visited, including the root, is flagged for generation; nothing in
            // this parser clears the flag.
            parentPackage.generate = true;
            // check if the node exists
            XmlNodeList nodeListPackages = xNode.SelectNodes("UML:Namespace.ownedElement/UML:Package", m_xNS);
            XmlElement xmlNodePackage;
            string xPath, ID;
            D2Package package;

            // Only UML:Package elements directly under this node's Namespace.ownedElement are
            // handled here; deeper ones are reached through the recursive call.
            foreach (XmlNode node in nodeListPackages)
            {
                package = new D2Package();
                package.name = node.Attributes.GetNamedItem("name").Value.ToString();
                package.ID = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                package.parent = parentPackage;
                // The tagged value of a package is looked up under a rewritten ID: a leading
                // "EAPK" is cut off with Substring(4) and replaced by "EAID". For example,
                // "EAPK_1" becomes "EAID_1". Any other ID is used unchanged.
                if (package.ID.StartsWith("EAPK"))
                    ID = "EAID" + package.ID.Substring(4);
                else
                    ID = package.ID;
                // The path begins with "//", so it searches the whole document no matter which
                // node is passed to GetElement; xNode only labels nothing here. The match comes
                // from the modelElement and tag attributes alone.
                xPath = "//UML:TaggedValue[@modelElement = '" + ID + "' ";
                xPath += "and @tag = 'definition']";
                xmlNodePackage = GetElement(xPath, xNode, package.name, "definition");

                if (xmlNodePackage != null)
                {
                    // A definition tagged value without a value attribute leaves the package's
                    // definition unset instead of failing.
                    if (xmlNodePackage.Attributes.GetNamedItem("value") != null)
                        package.definition = xmlNodePackage.Attributes.GetNamedItem("value").InnerText;
                }
             
                // Recursing before the two Add calls means every descendant package is fully
                // loaded, and counted in step, before this child is attached to its parent and to
                // the model list.
                LoadPackage(ref package, node, model, xmlDocument);
                parentPackage.packages.Add(package);
                model.packages.Add(package);
            }

            // Like packages, only classes that are direct children of this package's
            // Namespace.ownedElement belong to it, which keeps each class in exactly one package.
            XmlNodeList nodeListClasses = xNode.SelectNodes("UML:Namespace.ownedElement/UML:Class", m_xNS);
            D2Enumeration enumeration;
            D2DataType datatype;
            D2Identifiable identifiable;
            D2Component roleClass;
            D2VersionedIdentifiable versionedIdentifiable;
            D2Component component;
            foreach (XmlNode node in nodeListClasses)
            {
                // A class without a stereotype element skips the switch and is loaded as a plain
                // D2Component in the else branch.
                if (node.SelectSingleNode("UML:ModelElement.stereotype",m_xNS)!=null)
                {
                    xmlNodePackage = (XmlElement)node.SelectSingleNode("UML:ModelElement.stereotype/UML:Stereotype",m_xNS);
                    // The stereotype name is compared as an exact, case-sensitive string, so
                    // "Enumeration" or "DataType" fall through to the default plain-component
                    // case.
                    switch (xmlNodePackage.Attributes.GetNamedItem("name").InnerText)
                    {
                        case "enumeration":
                            enumeration = new D2Enumeration();
                            enumeration.name = node.Attributes.GetNamedItem("name").Value.ToString();
                            enumeration.id = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                            enumeration.package = parentPackage;
                            LoadEnum(ref enumeration, node, model, xmlDocument);
                            // Enumerations and data types are keyed by their xmi.id in d2Types and
                            // are not added to the package's classes list; only component kinds go
                            // there.
                            model.d2Types.Add(enumeration.id, enumeration);
                            break;
                        case "datatype":
                            datatype = new D2DataType();
                            datatype.name = node.Attributes.GetNamedItem("name").Value.ToString();
                            datatype.id = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                            datatype.package = parentPackage;
                            LoadDataType(ref datatype, node, model, xmlDocument);
                            // The same d2Types map holds both enumerations and data types, so
                            // their IDs share one key space.
                            model.d2Types.Add(datatype.id, datatype);
                            break;
                        case "identifiable":
                            identifiable = new D2Identifiable();
                            identifiable.name = node.Attributes.GetNamedItem("name").Value.ToString();
                            identifiable.ID = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                            identifiable.generate = true;
                            identifiable.package = parentPackage;
                            // due to olverloads not allowed the first paramater has to be casted!
                            roleClass = (D2Component)identifiable;
                            // roleClass and identifiable refer to the same object, so whatever
                            // LoadClass writes through the ref parameter is visible on
                            // identifiable when it is stored below.
                            LoadClass(ref roleClass, node, model, xmlDocument);
                            model.d2Components.Add(identifiable.ID,identifiable);
                            parentPackage.classes.Add(identifiable);
                            break;
                        case "versionedIdentifiable":
                            versionedIdentifiable = new D2VersionedIdentifiable();
                            versionedIdentifiable.name = node.Attributes.GetNamedItem("name").Value.ToString();
                            versionedIdentifiable.ID = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                            versionedIdentifiable.generate = true;
                            versionedIdentifiable.package = parentPackage;
                            // due to olverloads not allowed the first paramater has to be casted!
                            roleClass = (D2Component)versionedIdentifiable;
                            // As in the identifiable case, LoadClass fills the shared object,
                            // which is then stored under its ID in d2Components and in the
                            // package's classes.
                            LoadClass(ref roleClass, node, model, xmlDocument);
                            model.d2Components.Add(versionedIdentifiable.ID, versionedIdentifiable);
                            parentPackage.classes.Add(versionedIdentifiable);
                            break;
                        // Any stereotype other than the four named ones produces an ordinary
                        // D2Component, with the stereotype name itself discarded.
                        default:
                            component = new D2Component();
                            component.name = node.Attributes.GetNamedItem("name").Value.ToString();
                            component.ID = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                            component.generate = true;
                            component.package = parentPackage;
                            LoadClass(ref component, node, model, xmlDocument);
                            model.d2Components.Add(component.ID, component);
                            parentPackage.classes.Add(component);
                            break;
                    }
                }
                else
                {
                    // Same steps as the default case, for classes that carry no stereotype at all.
                    component = new D2Component();
                    component.name = node.Attributes.GetNamedItem("name").Value.ToString();
                    component.ID = node.Attributes.GetNamedItem("xmi.id").Value.ToString();
                    component.generate = true;
                    component.package = parentPackage;
                    LoadClass(ref component, node, model, xmlDocument);
                    model.d2Components.Add(component.ID, component);
                    parentPackage.classes.Add(component);
                }
            }
            // Progress advances once per package, after its subpackages and classes are finished.
            // With max = 4, the second package to finish reports (2 / 4) * 100 = 50. When every
            // UML:Package is nested under the first one, the root call finishes last and reports
            // 100.
            step++;
            doProgress((int)(((float)step / (float)max) * 100.0), state.load);
        }



        /// <summary>
        /// extracts the tagged value element
        /// </summary>
        /// <param name="xPath">XPath to the tagged value element to get</param>
        /// <param name="xNode">the node to work on</param>
        /// <param name="onElement">the element the tagged value comes from e.g. class (optional)</param>
        /// <param name="onValue">the tagged value to get from the element e.g root element (optional)</param>
        private XmlElement GetElement(string xPath, XmlNode xNode, string onElement, string onValue)
        {
            XmlNodeList nodeList;
            XmlElement xmlElement = null;
            // Returns null when nothing matches, the only match when there is one, and the first
            // match in document order when there are several. The duplicate case is logged but is
            // not an error for the caller.
            nodeList = xNode.SelectNodes(xPath, m_xNS);
            if (nodeList.Count == 0)
            {
                return xmlElement;
            }
            else if (nodeList.Count > 1)
            {
                // onValue and onElement are used only to build this log line; they have no effect
                // on the search.
                m_log.write("Error reading tagged value. Found duplicate tagged value :'" +
                    onValue + " on " + onElement + " first value will be used", logLevel.Error);
                xmlElement = (XmlElement)nodeList[0];
                return xmlElement;
            }
            else
            {
                xmlElement = (XmlElement)nodeList[0];
                return xmlElement;
            }
        }

        /// <summary>
        /// reads the enumeration informations from one XMI class node and writes them
        /// to an <see cref="D2Enumeration"/>
        /// </summary>
        /// <param name="parentEnum"></param>
        /// <param name="xNode"></param>
        /// <param name="model"></param>
        /// <param name="xDocument"></param>
        private void LoadEnum(ref D2Enumeration parentEnum, XmlNode xNode, UmlModel model, XmlDocument xDocument)
        {
            XmlNodeList xmlNodeList;
            XmlElement xmlNodeClass;
            string xPath = "";

            #region load class special tagged values

            // The path is absolute, so the enumeration's tagged values are found anywhere in the
            // document by its xmi.id, not only inside the class node.
            xPath = "//UML:TaggedValue[@modelElement = '" + parentEnum.id + "' ";
            xPath += "and @tag = 'definition']";
            xmlNodeClass = GetElement(xPath, xNode, parentEnum.name, "definition");

            if (xmlNodeClass != null)
            {
                //class has a definition set as tagged value
                try
                {
                    // The try keeps a failure while reading the definition from aborting the
                    // enumeration; the error is logged and loading goes on with the literals.
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null)
                        parentEnum.definition = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }
                catch (Exception)
                {
                    m_log.write("Error reading definition for enum'" + parentEnum.name, logLevel.Error);
                }
            }

            xPath = "//UML:TaggedValue[@modelElement = '" + parentEnum.id + "' ";
            xPath += "and @tag = 'kernelModel']";
            xmlNodeClass = GetElement(xPath, xNode, parentEnum.name, "kernelModel");

            if (xmlNodeClass != null)
            {
                // Only the exact text "yes" sets the flag. Any other value sets it to false, and a
                // missing tag leaves kernelModel at whatever the new D2Enumeration holds.
                if (xmlNodeClass.Attributes.GetNamedItem("value").InnerText == "yes")
                {
                    parentEnum.kernelModel = true;
                }
                else
                {
                    parentEnum.kernelModel = false;
                }
            }
            #endregion

            #region load attributes
            //first get all attributes
            xmlNodeList = xNode.SelectNodes("UML:Classifier.feature/UML:Attribute", m_xNS);
            D2Litteral litteral;
            // Each UML:Attribute of an enumeration becomes one literal, appended to d2Litteral in
            // document order.
            foreach (XmlNode node in xmlNodeList)
            {
                litteral = new D2Litteral();
                litteral.generate = true;
                litteral.name = node.Attributes.GetNamedItem("name").Value.ToString();
                // Literal tags use a relative path, so they are looked up only among this
                // attribute node's own tagged values, not across the document.
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'kernelModel']";
                xmlNodeClass = GetElement(xPath, node, litteral.name, "kernelModel");
                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value").InnerText == "yes")
                    {
                        litteral.kernelModel = true;

                    }
                    else
                    {
                        litteral.kernelModel = false;

                    }
                }
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'definition']";
                xmlNodeClass = GetElement(xPath, node, litteral.name, "definition");

                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null)
                        litteral.definition = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }
                
                //extract order information
                xmlNodeClass = GetElement("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'order']", node, litteral.name, "order");
                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value")!=null)
                    {
                        // A non-numeric order text makes Convert.ToInt32 throw. Nothing in this
                        // method catches it, so the exception leaves LoadXMIData.
                        litteral.order = Convert.ToInt32(xmlNodeClass.Attributes.GetNamedItem("value").InnerText);
                    }
                    else
                    {
                        litteral.order = -1;
                    }
                }
                else
                {
                    // -1 marks "no order given", both when the tag is missing and when it has no
                    // value attribute.
                    litteral.order = -1;
                }

                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'origin']";
                xmlNodeClass = GetElement(xPath, node, litteral.name, "origin");

                if (xmlNodeClass != null)
                {
                    // The literal text "- null -" is treated like a missing value, so origin stays
                    // unset.
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null
                        && xmlNodeClass.Attributes.GetNamedItem("value").InnerText != "- null -")
                        litteral.origin = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'originalCode']";
                xmlNodeClass = GetElement(xPath, node, litteral.name, "originalCode");

                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null
                        && xmlNodeClass.Attributes.GetNamedItem("value").InnerText != "- null -")
                        litteral.originalCode = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }

                // The literal is stored even if none of its tags were present; only name and
                // generate are always set.
                parentEnum.d2Litteral.Add(litteral);
            }
            #endregion
        }
        /// <summary>
        /// Fills a data type from document-wide tagged values keyed by its id: definition,
        /// schemaType (or, failing that, a supertype), schemaTypeInclude and facets.
        /// </summary>
        private void LoadDataType(ref D2DataType parentDataType, XmlNode xNode, UmlModel model, XmlDocument xDocument)
        {
            XmlElement xmlElement;
            StringBuilder xPath = new StringBuilder();
            #region load parent Datatype special tagged values
            //now get the definition for the given class
            xPath.Append("//UML:TaggedValue[@modelElement = '" + parentDataType.id + "' ");
            xPath.Append("and @tag = 'definition']");
            // The definition's value attribute is read without a presence check, unlike the
            // package and class readers.
            xmlElement = GetElement(xPath.ToString(), xNode, parentDataType.name, "definition");

            if (xmlElement != null)
            {
                // class has a definition set as tagged value
                parentDataType.definition = xmlElement.Attributes.GetNamedItem("value").InnerText;
            }

            //check for schemaType
            xPath = new StringBuilder();
            xPath.Append("//UML:TaggedValue[@modelElement = '" + parentDataType.id + "' ");
            xPath.Append("and @tag = 'schemaType']");
            // Passing the document element instead of xNode changes nothing for this absolute "//"
            // path; both search the whole file.
            xmlElement = GetElement(xPath.ToString(), xDocument.DocumentElement, parentDataType.name, "schemaType");


            // A schemaType tagged value stops the generalization lookup, so superD2Type is filled
            // only for data types without schemaType.
            if (xmlElement != null)
            {
                // found instruction to use only one property ignoring all inheritance 
                //on generation time
                parentDataType.schemaType = xmlElement.Attributes.GetNamedItem("value").InnerText;
            }
            else
            {
                xPath = new StringBuilder();
                xPath.Append("//UML:Generalization[@subtype = '" + parentDataType.id + "']");
                // SelectSingleNode returns the first generalization in document order. A data type
                // with several supertypes keeps only that one and, unlike LoadClass, raises no
                // error.
                xmlElement = (XmlElement)xDocument.DocumentElement.SelectSingleNode(xPath.ToString(), m_xNS);
                if (xmlElement != null)
                {
                    parentDataType.superD2Type = xmlElement.Attributes.GetNamedItem("supertype").InnerText;
                }
            }

            //check for schemaTypeInclude
            xPath = new StringBuilder();
            xPath.Append("//UML:TaggedValue[@modelElement = '" + parentDataType.id + "' ");
            xPath.Append("and @tag = 'schemaTypeInclude']");
            // Read independently of schemaType, so a data type can carry both a schemaType and a
            // schemaTypeInclude.
            xmlElement = GetElement(xPath.ToString(), xDocument.DocumentElement, parentDataType.name, "schemaTypeInclude");

            if (xmlElement != null)
            {
                // found instruction to use only one property ignoring all inheritance 
                //on generation time
                parentDataType.schemaTypeInclude = xmlElement.Attributes.GetNamedItem("value").InnerText;
            }
            // DataType is true here, so CheckFacets searches the whole document for a facets tag
            // keyed by this node's xmi.id.
            string facets = CheckFacets(xDocument, xNode, true,parentDataType);
            // CheckFacets returns "" when no tag exists, and then facets keeps its default instead
            // of being set to an empty string.
            if (facets != "")
            {
                parentDataType.facets = facets;
            }
            #endregion
        }

        /// <summary>
        /// reads the class informations from one XMI class node and writes them
        /// to an <see cref="D2Component"/>
        /// </summary>
        /// <remarks>
        /// throws a general Exception when more than one generalisation was found!
        /// </remarks>
        /// <param name="parentClass"></param>
        /// <param name="xNode"></param>
        /// <param name="model"></param>
        /// <param name="xDocument"></param>
        private void LoadClass(ref D2Component parentClass, XmlNode xNode, UmlModel model, XmlDocument xDocument)
        {
            XmlNodeList xmlNodeList;
            XmlNode xmlNodeBoundary;
            XmlElement xmlNodeClass;
            XmlAttribute xmlNodeTarget;
            string xPath = "";

            parentClass.generate = true;
            // The ID is taken again from the node's xmi.id, the same value LoadPackage already
            // set, so every lookup below uses the node's own ID.
            parentClass.ID = xNode.Attributes.GetNamedItem("xmi.id").InnerText;

            #region load class special tagged values
            //now get the kernelModel for the given class
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'kernelModel']";
            // As in LoadEnum, only "yes" sets kernelModel true, any other value false, and a
            // missing tag leaves the default.
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "kernelModel");

            if (xmlNodeClass != null)
            {
                if (xmlNodeClass.Attributes.GetNamedItem("value").InnerText == "yes")
                {
                    parentClass.kernelModel = true;

                }
                else
                {
                    parentClass.kernelModel = false;

                }
            }

            //now get the definition for the given class
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'definition']";
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "definition");

            if (xmlNodeClass != null)
            {
                //class has a definition set as tagged value
                if (xmlNodeClass.Attributes.GetNamedItem("value") != null)
                    parentClass.definition = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
            }

            //now get the rootElement for the given class
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'rootElement']";
            // Any value text is stored as rootElement; no particular value is required for a class
            // to be marked.
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "rootElement");

            if (xmlNodeClass != null)
            {
                //class has a rootElement set as tagged value and value true is not neccecary!
                parentClass.rootElement = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
            }
            // Only the exact text "true" marks the class abstract; other values leave isAbstract
            // unchanged.
            if (xNode.Attributes.GetNamedItem("isAbstract").InnerText=="true")
            {
                parentClass.isAbstract = true;
            }

            //now get the extension/reference for the given class 
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'extension']";
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "extension");

            if (xmlNodeClass != null)
            {
                // Any extension tag, whatever its value, also sets isExtension.
                parentClass.extension = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                parentClass.isExtension = true;
            }

            //now get the modelBaseVersion for the given class 
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'modelBaseVersion']";
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "modelBaseVersion");

            if (xmlNodeClass != null)
            {
                parentClass.modelBaseVersion = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                
            }

            //now get the extension/reference for the given class 
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'extensionName']";
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "extensionName");

            XmlAttribute al ;
            if (xmlNodeClass != null)
            {
                // The value attribute is checked before use, so an extensionName tag without a
                // value leaves the field unset.
                al = (XmlAttribute)xmlNodeClass.Attributes.GetNamedItem("value");
                if (al != null)
                    parentClass.extensionName = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
            }
                

            //now get the extension/reference for the given class 
            xPath = "//UML:TaggedValue[@modelElement = '" + parentClass.ID + "' ";
            xPath += "and @tag = 'extensionVersion']";
            xmlNodeClass = GetElement(xPath, xNode, parentClass.name, "extensionVersion");

            if (xmlNodeClass != null)
            {
                al = (XmlAttribute)xmlNodeClass.Attributes.GetNamedItem("value");
                if (al != null)
                    parentClass.extensionVersion = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
            }
            #endregion
            
            #region load superclass
            //check if the class has superClass
            xPath = "//UML:Generalization[@subtype = '" + parentClass.ID + "']";
            // The search covers the whole document. No generalization leaves SuperD2Component
            // unset, exactly one supplies its supertype ID, and two or more are rejected.
            xmlNodeList = xDocument.DocumentElement.SelectNodes(xPath, m_xNS);
            if (xmlNodeList != null && xmlNodeList.Count > 0)
            {
                if (xmlNodeList.Count == 1)
                {
                    parentClass.SuperD2Component = xmlNodeList[0].Attributes.GetNamedItem("supertype").InnerText;
                }
                else
                {
                    m_log.write("forbidden multiple inheritance found on Class '" + parentClass.name, logLevel.Error);
                    MessageBox.Show("forbidden multiple inheritance found on Class '" + parentClass.name,"Error",MessageBoxButtons.OK,MessageBoxIcon.Hand);
                    // The class loading stops after the message box, and the exception is not
                    // caught anywhere in this class, so it leaves LoadXMIData.
                    throw new Exception("Forbidden multiple inheritance found");
                }
            }
            #endregion

            #region load attributes
            //load all attributes
            xmlNodeList = xNode.SelectNodes("UML:Classifier.feature/UML:Attribute", m_xNS);
            D2Attribute attribute;
            XmlAttribute messageAttribute;
            string boolString;
            // Each UML:Attribute of the class becomes a D2Attribute that points back to the class,
            // appended to attributes in document order.
            foreach (XmlNode node in xmlNodeList)
            {
                attribute = new D2Attribute();
                attribute.generate = true;
                attribute.Component = parentClass;
                attribute.name = node.Attributes.GetNamedItem("name").Value.ToString();
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'kernelModel']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "kernelModel");
                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value").InnerText == "yes")
                    {
                        attribute.kernelModel = true;

                    }
                    else
                    {
                        attribute.kernelModel = false;

                    }
                }
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'attribute']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "attribute");

                if (xmlNodeClass != null)
                {
                    // "yes" sets attribute true and "no" sets it false silently. Any other text
                    // also sets false but logs a warning naming the attribute and class.
                    boolString = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                    if (boolString == "yes")
                    {
                        attribute.attribute = true;
                    }
                    else
                    {
                        attribute.attribute = false;
                        if (boolString != "no")
                        {
                            m_log.write("illegal value found in tagged value attribute in attribute'" +
                                attribute.name + " in class " + parentClass.name, logLevel.Warning);
                        }
                    }
                }

                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'schemaName']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "schemaName");
                if (xmlNodeClass != null)
                {
                    // schemaName is copied as given, with no "- null -" filtering, unlike origin
                    // and originalCode below.
                    attribute.schemaName = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }


                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'definition']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "definition");

                if (xmlNodeClass != null)
                {
                    //class has a definition set as tagged value
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null)
                        attribute.definition = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }
                //extract order information
                xmlNodeClass = GetElement("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'order']", node, attribute.name, "order");
                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null)
                    {
                        // Same rule as for literals: a missing tag or value gives -1, and a
                        // non-numeric value throws out of the load.
                        attribute.order = Convert.ToInt32(xmlNodeClass.Attributes.GetNamedItem("value").InnerText);
                    }
                    else
                    {
                        attribute.order = -1;
                    }
                }
                else
                {
                    attribute.order = -1;
                }

                // The attribute's type comes from the xmi.idref of its StructuralFeature.type
                // classifier.
                xmlNodeClass = (XmlElement)node.SelectSingleNode("UML:StructuralFeature.type/UML:Classifier", m_xNS);
                messageAttribute = (XmlAttribute)xmlNodeClass.Attributes.GetNamedItem("xmi.idref");
                if (messageAttribute != null)
                {
                    // References containing "eaxmiid" are skipped, so such attributes keep no type
                    // at all.
                    if (messageAttribute.Value.IndexOf("eaxmiid") == -1)
                        attribute.type = messageAttribute.Value;
                }

                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'lowerBound']";
                xmlNodeBoundary = (XmlElement)node.SelectSingleNode(xPath, m_xNS);
                // GetLowerBoundary returns false when the tag is missing or not a number, and the
                // lower bound then becomes 1. For example, no lowerBound tag gives 1, and "0"
                // gives 0.
                if (!GetLowerBoundary(xmlNodeBoundary, ref attribute.lowerBound))
                {
                    attribute.lowerBound = 1;
                }

                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'upperBound']";
                xmlNodeBoundary = (XmlElement)node.SelectSingleNode(xPath, m_xNS);
                // Upper bound traces: a missing tag gives 1 and not unlimited; "*" gives -1 and
                // unlimited; "5" gives 5. A non-numeric text like "n" returns false with unlimited
                // already set to true, and the line below then sets the bound to 1.
                if (!GetUpperBoundary(xmlNodeBoundary, ref attribute.upperBound, ref attribute.upperBoundUnlimited))
                {
                    attribute.upperBound = 1;
                }


                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'origin']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "origin");

                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null
                        && xmlNodeClass.Attributes.GetNamedItem("value").InnerText != "- null -")
                        attribute.origin = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'originalCode']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "originalCode");

                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null
                        && xmlNodeClass.Attributes.GetNamedItem("value").InnerText != "- null -")
                        attribute.originalCode = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }

                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'targetClass']";
                xmlNodeClass = GetElement(xPath, node, attribute.name, "targetClass");

                if (xmlNodeClass != null)
                {
                    // targetClass follows the same rule as origin: copied only when a value exists
                    // and is not "- null -".
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null
                        && xmlNodeClass.Attributes.GetNamedItem("value").InnerText != "- null -")
                        attribute.targetClass = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }

                parentClass.attributes.Add(attribute);
            }
            #endregion
            
            #region load relations
            //check association

            xPath = "//UML:Association[UML:Association.connection/UML:AssociationEnd[2]/@type = '" + parentClass.ID + "']";
            // The path starts with "//", so despite the parent-node context it finds every
            // association in the file whose second end's type is this class. That second end acts
            // as the owning side here.
            xmlNodeList = xNode.ParentNode.SelectNodes(xPath, m_xNS);

            D2Relation relation;
            string s_Value;
            foreach (XmlNode node in xmlNodeList)
            {
                #region checking for direction value
                //only relations with the direction Source -> Destination are read
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'direction']";
                xmlNodeClass = (XmlElement)node.SelectSingleNode(xPath, m_xNS);

                // Associations with any direction other than exactly "Source -> Destination" are
                // skipped for this class.
                if (xmlNodeClass.Attributes.GetNamedItem("value").InnerText != "Source -> Destination")
                {
                    continue;
                }
                #endregion
                
                relation = new D2Relation();
                relation.generate = true;
                relation.ID = node.Attributes.GetNamedItem("xmi.id").InnerText;
                if (node.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]/@name", m_xNS) != null)
                {
                    // The role name comes from the first end's name, passed through Util.getLCC;
                    // an end without a name leaves role unset.
                    relation.role = Util.getLCC(node.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]/@name", m_xNS).InnerText);
                }
                xPath = "UML:Association.connection/UML:AssociationEnd[1]/@type";
                xmlNodeTarget = (XmlAttribute)node.SelectSingleNode(xPath, m_xNS);
                if (xmlNodeTarget != null)
                {
                    // The relation points to the type of the first end, the class at the other
                    // side from this one.
                    relation.target = xmlNodeTarget.Value;
                }
                #region load the qualifier
                //extract qualifier
                xPath = "UML:Association.connection/UML:AssociationEnd[2]/UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'qualifier']";
                // The qualifier is read from the second end, the side belonging to this class, not
                // from the target end.
                xmlNodeClass = (XmlElement)node.SelectSingleNode(xPath, m_xNS);
                if (xmlNodeClass != null)
                {
                    relation.qualifier = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;
                }
                #endregion

                #region load the multiplicity
                //extract multiplicity
                xmlNodeClass = (XmlElement)node.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]", m_xNS);
                #endregion
                
                #region load the multiplicity

                
                try
                {
                    // Multiplicity of the first end: "1" gives lower and upper 1; "0..*" gives
                    // lower 0, and then "*" fails to convert, so it is marked unlimited.
                    s_Value = xmlNodeClass.Attributes.GetNamedItem("multiplicity").InnerText;
                    try
                    {
                        Int32 intBoundary = Convert.ToInt32(s_Value);
                        relation.lowerBound = intBoundary;
                        relation.upperBound = intBoundary;
                    }
                    catch
                    {
                        // A range is split at "..". For "2..5", the left side gives lower 2 and
                        // the right side gives upper 5.
                        string leftBoundary = s_Value.Substring(0, s_Value.IndexOf(".."));
                        string rightBoundary = s_Value.Substring(s_Value.IndexOf("..") + 2);
                        Int32 intBoundary;
                        intBoundary = Convert.ToInt32(leftBoundary);
                        relation.lowerBound = intBoundary;
                        try
                        {
                            intBoundary = Convert.ToInt32(rightBoundary);
                            relation.upperBound = intBoundary;
                        }
                        catch
                        {
							// For an unlimited range, upperBound keeps its previous value; only
							// the flag records that there is no limit.
							relation.upperBoundUnlimited = true;
                        }
                    }
                }
                catch
                {
                    // A missing multiplicity attribute, or text that is neither a number nor a
                    // numeric-left range, falls back to exactly 1..1.
                    relation.lowerBound = 1;
                    relation.upperBound = 1;
                }
                #endregion
                #region load order

                //extract order information
                xPath = "UML:Association.connection/UML:AssociationEnd[2]/UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'order']";
                // The order is taken from the second end's tagged values; role is passed only so a
                // duplicate-tag log line can name the relation.
                xmlNodeClass = GetElement(xPath, node, relation.role, "order");

                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value") != null)
                    {
                        relation.order = Convert.ToInt32(xmlNodeClass.Attributes.GetNamedItem("value").InnerText);
                    }
                    else
                    {
                        relation.order = -1;
                    }
                }
                else
                {
                    relation.order = -1;
                }
                #endregion



                #region load the kernelModel
                //now get the kernelModel for the given class
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'kernelModel']";
                // kernelModel and definition are read from the association element itself, not
                // from either end.
                xmlNodeClass = GetElement(xPath, node, relation.role, "kernelModel");

                if (xmlNodeClass != null)
                {
                    if (xmlNodeClass.Attributes.GetNamedItem("value").InnerText == "yes")
                    {
                        relation.kernelModel = true;
                    }
                    else
                    {
                        relation.kernelModel = false;
                    }
                }
                #endregion 

                #region load the definition
                //now get the definition for the given class
                xPath = "UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'definition']";
                xmlNodeClass = GetElement(xPath, node, relation.role, "definition");

                if (xmlNodeClass != null)
                {
                    try
                    {
                        //class has a definition set as tagged value
                        if(xmlNodeClass.Attributes.GetNamedItem("value")!=null)
                            relation.definition = xmlNodeClass.Attributes.GetNamedItem("value").InnerText;

                    }
                    catch
                    {
                    }
                }
                #endregion
                // Only associations that passed the direction filter reach this point, so the
                // relations list holds only the Source -> Destination links owned by this class.
                parentClass.relations.Add(relation);

                
            }
            #endregion
        }

        /// <summary>
        /// gets the informations for the lower and upper multiplicity of a boundary
        /// </summary>
        /// <param name="boundaryElement"></param>
        /// <param name="upperBoundary"></param>
        /// <param name="lowerBoundary"></param>
        /// <param name="isUnlimited"></param>
        /// <returns></returns>
        private bool GetMultiplicity(XmlNode boundaryElement, ref int upperBoundary, ref int lowerBoundary, ref bool isUnlimited)
        {
            // Parses a multiplicity attribute like the relation code in LoadClass, but after ".."
            // it takes only the single character that follows. It returns true on every path,
            // including the 1..1 fallback.
            string limits;
            try
            {
                limits = boundaryElement.Attributes.GetNamedItem("multiplicity").InnerText;
                try
                {
                    Int32 intBoundary = Convert.ToInt32(limits);
                    lowerBoundary = intBoundary;
                    upperBoundary = intBoundary;
                }
                catch
                {
                    string leftBoundary = limits.Substring(0, limits.IndexOf(".."));
                    string rightBoundary = limits.Substring(limits.IndexOf("..") + 2, 1);
                    Int32 intBoundary;
                    intBoundary = Convert.ToInt32(leftBoundary);
                    lowerBoundary = intBoundary;
                    try
                    {
                        intBoundary = Convert.ToInt32(rightBoundary);
                        upperBoundary = intBoundary;
                    }
                    catch
                    {
                        isUnlimited = true;
                    }
                }
            }
            catch
            {
                upperBoundary = 1;
                lowerBoundary = 1;
            }
            return true;
        }
        /// <summary>
        /// retrieves the upper boundary information
        /// </summary>
        private bool GetUpperBoundary(XmlNode boundarysElement, ref int boundary, ref bool isUnlimited)
        {
            // A missing upperBound tag means exactly one, not unlimited; the false result tells
            // the caller no value was read.
            if (boundarysElement == null)
            {
                isUnlimited = false;
                boundary = 1;
                return false;
            }
            string boundaryString = boundarysElement.Attributes.GetNamedItem("value").InnerText;
            // "*" is the only text treated as an explicit unlimited bound, and it stores -1 as the
            // number.
            if (boundaryString == "*")
            {
                boundary = -1;
                isUnlimited = true;
            }
            else
            {
                try
                {
                    boundary = Convert.ToInt32(boundaryString);
                    isUnlimited = false;
                }
                catch
                {
                    // Unparsable text is handled as unlimited but still reported as failure. This
                    // lets the caller overwrite the number while the flag stays true.
                    boundary = -1;
                    isUnlimited = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// retrieves the lower boundary information
        /// </summary>
        private bool GetLowerBoundary(XmlNode boundaryElement, ref int boundary)
        {
            // Both a missing tag and unparsable text store -1 and return false. LoadClass then
            // replaces the -1 with 1.
            if (boundaryElement == null)
            {
                boundary = -1;
                return false;
            }
            string lowerBoundaryString = boundaryElement.Attributes.GetNamedItem("value").InnerText;
            try
            {
                boundary = Convert.ToInt32(lowerBoundaryString);
            }
            catch
            {
                boundary = -1;
                return false;
            }
            return true;
        }

        /// <summary>
        /// reads the data of <see cref="UmlModel"/>
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="umlModel"></param>
        private void GetModelMetaData(XmlDocument xDoc,UmlModel umlModel)
        {
            // Any exception here is swallowed, so a malformed metadata tag never blocks loading.
            // Fields set before the failure keep their values.
            try
            {
                //get xmi version of the file for log only
                string mbv = null;
                string eNa = null;
                string eVe = null;

                XmlNode n;

                // Uses its own namespace manager with the same prefix and URI, so this method does
                // not depend on m_xNS.
                XmlNamespaceManager nm = new XmlNamespaceManager(xDoc.NameTable);
                nm.AddNamespace("UML", "omg.org/UML1.3");

                // try to find the xmi version
                n = xDoc.SelectSingleNode("/XMI/@xmi.version", nm);
                if (n!=null)
                {
                    umlModel.XMIVersion = n.InnerText;
                    m_log.write("XMI version is '"+umlModel.XMIVersion+"'",logLevel.Info);

                }
                /*for EA6 & EA 7 style xmi*/
                //try to find the model base version
                n = xDoc.SelectSingleNode("//UML:TaggedValue[@tag = 'modelBaseVersion']", nm);
                // The first modelBaseVersion tagged value anywhere in the document is taken as the
                // model's, whichever element it belongs to.
                if (n != null)
                {
                    mbv = n.Attributes.GetNamedItem("value").InnerText;
                    umlModel.modelBaseVersion=mbv;
                }
                //try to find the extension name
                n = xDoc.SelectSingleNode("//UML:TaggedValue[@tag = 'extensionName']", nm);
                if (n != null)
                {
                    // Extension name and version are stored only when their tag has a value
                    // attribute; the same holds for the version below.
                    XmlAttribute al = (XmlAttribute)n.Attributes.GetNamedItem("value");
                    if (al != null)
                    {
                        eNa = al.InnerText;
                        umlModel.extensionName = eNa;
                    }
                }
                //try to find the extension version
                n = xDoc.SelectSingleNode("//UML:TaggedValue[@tag = 'extensionVersion']", nm);
                if (n != null)
                {
                    XmlAttribute al = (XmlAttribute)n.Attributes.GetNamedItem("value");
                    if (al != null)
                    {
                        eVe = al.InnerText;
                        umlModel.extensionVersion = eVe;
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the facets tagged value of a node, or "" when there is none. DataType chooses
        /// between a document-wide search by the node's xmi.id and a search of the node's own
        /// taggedValue children.
        /// </summary>
        private string CheckFacets(XmlDocument xDoc, XmlNode xNode, bool DataType, D2DataType d2DataType)
        {
            //variables
            XmlElement e = null;

            StringBuilder stringBuilder = new StringBuilder();

            //return string
            string returnVal = "";

            //check for facets tagged value

            if (DataType)
            {
                // The node must carry an xmi.id attribute, because its value is embedded in the
                // absolute path.
                stringBuilder.Append("//UML:TaggedValue[@modelElement = '" + xNode.Attributes.GetNamedItem("xmi.id").InnerText + "' ");
                stringBuilder.Append("and @tag = 'facets']");
                e = GetElement(stringBuilder.ToString(), xNode, d2DataType.name, "facets");
            }
            else
            {
                // The relative path limits the search to tagged values nested directly inside this
                // node.
                stringBuilder.Append("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'facets']");
                e = GetElement(stringBuilder.ToString(), xNode, d2DataType.name, "facets");
            }

            //read the TaggedValue, if it exists
            if (e != null)
            {
                // The value attribute must exist once the tag is found; its text is returned
                // unchanged.
                string val = e.Attributes.GetNamedItem("value").InnerText;

                try
                {
                    returnVal = val;

                }
                catch
                {

                }
            }

            //return.
            return returnVal;
        }

        /// <summary>
        /// checks the file for violation against the constrains
        /// for Aggregations XMI 1.1 version
        /// </summary>
        /// <param name="xDoc"></param>
        /// <returns>true when no violation found, otherwise false</returns>
        public bool checkConstraints(XmlDocument xDoc)
        {
            // Relies on m_xNS from a prior LoadXMIData. Without that prefix registration, the
            // first query throws and the catch at the end returns false.
            StringBuilder xPath = new StringBuilder();
            XmlNodeList xmlNodeList;
            XmlNode xmlNode;
            StringBuilder msg = new StringBuilder();
            bool returnVal = true;
            string classID;
            XmlNode classNode;
            int index;
            try
            {
                // first checking for direction
                xPath.Append("//UML:Association[UML:ModelElement.taggedValue/");
                xPath.Append("UML:TaggedValue[@tag = 'ea_type']/@value != 'Aggregation']");
                // In XPath, != on a node set is true if any value differs. Associations with no
                // ea_type tag are therefore not selected, and only those with a value other than
                // 'Aggregation' are.
                xmlNodeList = xDoc.DocumentElement.SelectNodes(xPath.ToString(), m_xNS);

                if (xmlNodeList.Count > 0)
                {
                    for (index = 0; index < xmlNodeList.Count; index++)
                    {
                        msg = new StringBuilder();
                        xmlNode = (XmlElement)xmlNodeList[index];
                        // The connection is named after the class at the first end. If that is not
                        // a UML:Class, the second end's type is tried.
                        classID = xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]/@type", m_xNS).InnerText;
                        classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" + classID + "']", m_xNS);
                        if (classNode == null)
                        {
                            classID = xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[2]/@type", m_xNS).InnerText;
                            classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" + classID + "']", m_xNS);
                        }
                        if (classNode != null)
                        {
                            msg.Append("found a connection which is of the forbidden type ");
                            msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                            msg.Append(" relating class '" + classNode.Attributes.GetNamedItem("name").InnerText + "'");

                        }
                        else
                        {
                            // At this point classID holds the second end's type, so the package
                            // lookup by ClassifierRole uses only that end.
                            classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:ClassifierRole[@xmi.id = '" + classID + "']", m_xNS);
                            if (classNode != null)
                            {
                                msg.Append("found a connection which is of the forbidden type ");
                                msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                                msg.Append(" relating package '" + classNode.Attributes.GetNamedItem("name").InnerText + "'");
                            }
                            else
                            {
                                msg.Append("found a connection which is of the forbidden type ");
                                msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                            }
                        }
                        // Each violation is logged once; HoldOnError only decides whether it is an
                        // Error or a Warning entry.
                        if (holdOnError)
                            m_log.write(msg.ToString(),logLevel.Error);
                        else
                            m_log.write(msg.ToString(), logLevel.Warning);
                    }
                    // After the per-connection log lines, a single summary box reports the total
                    // for this rule.
                    msg = new StringBuilder();
                    msg.Append("Found " + xmlNodeList.Count.ToString() + " connections which are not of the type ");
                    msg.Append("Aggregation or Composition.");
                    if (holdOnError)
                    {
                        msg.Append("\nThe check will continue but conversion will be stopped.");
                        MessageBox.Show(msg.ToString(), "Constrains violation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        returnVal = false;
                    }
                    else
                    {
                        msg.Append("\nConversion will continue.");
                        MessageBox.Show(msg.ToString(), "Constrains violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Both branches return false, so any violation makes the whole check fail.
                        // HoldOnError changes only the wording and icon of the box.
                        returnVal = false;
                    }
                }


                //now checking direction orientation 
                xPath = new StringBuilder();
                // Second rule: associations tagged 'Aggregation' whose direction tag differs from
                // "Source -> Destination". An association missing either tag is not matched.
                xPath.Append("//UML:Association[(UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value = 'Aggregation') and ");
                xPath.Append("(UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'direction']/@value != 'Source -> Destination')]");
                // Checked even if the first rule already failed, so all three rules are always
                // reported in one pass.
                xmlNodeList = xDoc.SelectNodes(xPath.ToString(), m_xNS);

                if (xmlNodeList.Count > 0)
                {
                    for (index = 0; index < xmlNodeList.Count; index++)
                    {
                        msg = new StringBuilder();
                        xmlNode = (XmlElement)xmlNodeList[index];
                        classID = xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]/@type", m_xNS).InnerText;
                        classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" + classID + "']", m_xNS);
                        if (classNode == null)
                        {
                            classID = xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[2]/@type", m_xNS).InnerText;
                            classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" + classID + "']", m_xNS);
                        }
                        if (classNode != null)
                        {
                            msg.Append("found a connection of type ");
                            msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                            msg.Append(" which has a wrong direction relating class '");
                            msg.Append(classNode.Attributes.GetNamedItem("name").InnerText + "'");

                        }
                        else
                        {
                            msg.Append("found a connection of type ");
                            msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                            msg.Append(" which has a wrong direction");

                        }
                        if (holdOnError)
                            m_log.write(msg.ToString(), logLevel.Error);
                        else
                            m_log.write(msg.ToString(), logLevel.Warning);
                    }
                    msg = new StringBuilder();
                    msg.Append("Found " + xmlNodeList.Count.ToString() + " Aggregations or Compositions which are not of the correct direction ");
                    msg.Append("'Source -> Destination'.");
                    if (holdOnError)
                    {
                        msg.Append("\nThe check will continue but conversion will be stopped.");
                        MessageBox.Show(msg.ToString(), "Constrains violation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        returnVal = false;
                    }
                    else
                    {
                        msg.Append("\nConversion will continue.");
                        MessageBox.Show(msg.ToString(), "Constrains violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        returnVal = false;
                    }

                }

                // now reverse direction and multiplicity
                xPath = new StringBuilder();
                // Third rule: the second end's multiplicity must be exactly the text '1'. Ends
                // with no multiplicity attribute are not matched, and "1..1" counts as a
                // violation.
                xPath.Append("//UML:Association[UML:Association.connection/UML:AssociationEnd[2]/@multiplicity != '1']");
                xmlNodeList = xDoc.DocumentElement.SelectNodes(xPath.ToString(), m_xNS);

                if (xmlNodeList.Count > 0)
                {
                    for (index = 0; index < xmlNodeList.Count; index++)
                    {
                        msg = new StringBuilder();
                        xmlNode = (XmlElement)xmlNodeList[index];
                        // This rule names the class at the second end first, the reverse of the
                        // order used in the two rules above.
                        classID = xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[2]/@type", m_xNS).InnerText;
                        classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" + classID + "']", m_xNS);
                        if (classNode == null)
                        {
                            classID = xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]/@type", m_xNS).InnerText;
                            classNode = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" + classID + "']", m_xNS);
                        }
                        if (classNode != null)
                        {
                            msg.Append("found a connection of type ");
                            msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                            msg.Append(" which has a wrong multiplicity (" + xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[2]/@multiplicity", m_xNS).InnerText + ") at the source relating class '");
                            msg.Append(classNode.Attributes.GetNamedItem("name").InnerText + "'");

                        }
                        else
                        {
                            msg.Append("found a connection of type ");
                            msg.Append(xmlNode.SelectSingleNode("UML:ModelElement.taggedValue/UML:TaggedValue[@tag = 'ea_type']/@value", m_xNS).InnerText);
                            msg.Append(" which has a wrong multiplicity (" + xmlNode.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[2]/@multiplicity", m_xNS).InnerText + ") at the source.'");
                        }
                        if (holdOnError)
                            m_log.write(msg.ToString(), logLevel.Error);
                        else
                            m_log.write(msg.ToString(), logLevel.Warning);
                    }
                    msg = new StringBuilder();
                    msg.Append("Found " + xmlNodeList.Count.ToString() + " Aggregations or Compositions which has the false multiplicity");
                    msg.Append(" at the source.");
                    if (holdOnError)
                    {
                        msg.Append("\nThe check will continue but conversion will be stopped.");
                        MessageBox.Show(msg.ToString(), "Constrains violation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        returnVal = false;
                    }
                    else
                    {
                        msg.Append("\nConversion will continue.");
                        MessageBox.Show(msg.ToString(), "Constrains violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        returnVal = false;
                    }

                }
                // True only when none of the three rules matched anything.
                return returnVal;

            }
            catch (Exception ex)
            {
                // Any failure during the checks, such as a missing ea_type value while building a
                // message, is logged and counts as a failed check.
                m_log.write("Error while checking the constraints. " + ex.Message, logLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// checks the file for associations and generalisations pointing to a class which
        /// is not available within the XML file
        /// </summary>
        /// <param name="xDoc">the document object</param>
        /// <returns>true when no violation found, otherwise false and a message box is displayed!</returns>
        public bool checkDeadLinks(XmlDocument xDoc)
        {
            // controlVar counts both dead associations and dead generalizations. The check fails
            // when it is above zero, and a single box then reports the total.
            XmlNodeList associationNodeList, diagramNodeList;
            XmlElement associationElement, classElement, tmpClassElement;
            string sourceClassID, targetClassID, message;
            int controlVar=0;
            try
            {
                //test for associations
                associationNodeList = xDoc.DocumentElement.SelectNodes("//UML:Association", m_xNS);
                for (int i = 0; i < associationNodeList.Count; i++)
                {
                    associationElement = (XmlElement)associationNodeList[i];
                    // An association drawn on at least one diagram, that is, referenced by a
                    // DiagramElement subject, is never reported.
                    diagramNodeList = xDoc.DocumentElement.SelectNodes("//UML:Diagram/UML:Diagram.element/UML:DiagramElement[@subject = '" +
                        associationElement.Attributes.GetNamedItem("xmi.id").InnerText + "']", m_xNS);
                    if (diagramNodeList.Count == 0)
                    {
                        sourceClassID = associationElement.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[1]/@type", m_xNS).InnerText;
                        targetClassID = associationElement.SelectSingleNode("UML:Association.connection/UML:AssociationEnd[2]/@type", m_xNS).InnerText;
                        // An undiagrammed association is reported only if neither end refers to a
                        // UML:ClassifierRole.
                        if (xDoc.DocumentElement.SelectSingleNode("//UML:ClassifierRole[@xmi.id = '" + sourceClassID + "']", m_xNS) == null)
                        {
                            if (xDoc.DocumentElement.SelectSingleNode("//UML:ClassifierRole[@xmi.id = '" + targetClassID + "']", m_xNS) == null)
                            {
                                tmpClassElement = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" +
                                                    sourceClassID + "']", m_xNS);
                                classElement = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" +
                                                    targetClassID + "']", m_xNS);
                                // Each end is named by its UML:Class name if one exists, otherwise
                                // by its raw ID.
                                message = "a dead link between '" + (tmpClassElement != null ? tmpClassElement.Attributes.GetNamedItem("name").InnerText : sourceClassID) + "' and '";
                                message += (classElement != null ? classElement.Attributes.GetNamedItem("name").InnerText : targetClassID) + "' found!";
                                m_log.write(message,logLevel.Warning);
                                controlVar += 1;
                            }
                        }
                    }
                }

                //test for generalisations
                associationNodeList = xDoc.DocumentElement.SelectNodes("//UML:Generalization", m_xNS);
                for (int i = 0; i < associationNodeList.Count; i++)
                {
                    associationElement = (XmlElement)associationNodeList[i];
                    diagramNodeList = xDoc.DocumentElement.SelectNodes("//UML:Diagram/UML:Diagram.element/UML:DiagramElement[@subject = '" +
                        associationElement.Attributes.GetNamedItem("xmi.id").InnerText + "']", m_xNS);
                    if (diagramNodeList.Count == 0)
                    {
                        // Unlike associations, an undiagrammed generalization is reported without
                        // any ClassifierRole test.
                        sourceClassID = associationElement.Attributes.GetNamedItem("supertype").InnerText;
                        targetClassID = associationElement.Attributes.GetNamedItem("subtype").InnerText;

                        tmpClassElement = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" +
                                            sourceClassID + "']", m_xNS);
                        classElement = (XmlElement)xDoc.DocumentElement.SelectSingleNode("//UML:Class[@xmi.id = '" +
                                            targetClassID + "']", m_xNS);
                        message = "a dead inheritance between " + (tmpClassElement != null ? tmpClassElement.Attributes.GetNamedItem("name").InnerText : sourceClassID) + " and ";
                        message += (classElement != null ? classElement.Attributes.GetNamedItem("name").InnerText : targetClassID) + " found!";
                        m_log.write(message, logLevel.Warning);
                        controlVar += 1;
                    }
                }
                //check if error found and continue
                if (controlVar > 0)
                {
                    // The box shows only the count; the individual links are in the warnings
                    // logged above.
                    MessageBox.Show(controlVar.ToString() + " dead links found in the model!",
                        "Dead links discovered",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_log.write("Error while checking for dead links. " + ex.Message, logLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// checks the file for diagrams pointing to a package which
        /// cannot be found within the XML file
        /// </summary>
        /// <param name="xDoc">the document object</param>
        /// <returns>true when no violation found, otherwise false and a message box is displayed!</returns>
        public bool checkDiagramForPackages(XmlDocument xDoc)
        {
            // For each UML:Package, a UML:Diagram with exactly the same name must exist. Every
            // package without one is logged as an error, and the count is shown in a box.
            XmlNodeList nodeList;
            XmlElement node, node2;
            string message;
            int anzError = 0;
            try
            {
                nodeList = xDoc.DocumentElement.SelectNodes("//UML:Package", m_xNS);
                for (int i = 0; i < nodeList.Count; i++)
                {
                    node = (XmlElement)nodeList[i];
                    node2 = null;
                    // All diagrams are queried again for each package, so the work grows with
                    // packages times diagrams. A diagram without a name attribute yields "" from
                    // GetAttribute and matches only a package named "".
                    foreach (XmlElement diagram in xDoc.DocumentElement.SelectNodes("//UML:Diagram", m_xNS))
                        if (diagram.GetAttribute("name") == node.Attributes.GetNamedItem("name").InnerText) node2 = diagram;
                    // Only missing diagrams are counted; several diagrams with the same name still
                    // count as one match.
                    if (node2 == null)
                    {
                        anzError++;
                        message = "no diagram for the package '" +
                            node.Attributes.GetNamedItem("name").InnerText + "' found!";
                        m_log.write(message, logLevel.Error);
                    }
                }

                if (anzError == 0)
                {
                    return true;
                }
                // The any-exception catch below returns false without logging or a message box.
                message = "Found " + anzError.ToString() +
                    " Packages which have no related Class diagram.";
                MessageBox.Show(message, "Package error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            catch { return false; }
        }
        #endregion

        #region FortschrittsBalkenmethode
        /// <summary>
        /// Raised by doProgress during loading; subscribers get the percentage and a state flag,
        /// which is always state.load in this class.
        /// </summary>
        public event progressAction RuleSetProgressBarChangedEvent;
        /// <summary>
        /// Handlers receive this parser as sender and a RuleSetEventArgs holding the percentage and
        /// flag.
        /// </summary>
        public delegate void progressAction(object sender, RuleSetEventArgs e);

        private void doProgress(int percent, state flag)
        {
            // With no subscriber the progress call does nothing, so loading works without a
            // progress display.
            if (RuleSetProgressBarChangedEvent != null)
            {
                RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
            }
        }
        #endregion 
    }
}
