/*
 * Reads an XMI 2.1 export that carries the DATEX II UML profile and builds a UmlModel of packages,
 * classes, data types, enumerations, literals, attributes and relations. LoadXMIData checks the
 * document, resolves the root package and its stereotype, and reads model metadata. It then hands
 * the root to LoadPackage, which walks package children recursively and dispatches each element to
 * LoadClass, LoadDataType, LoadEnum or LoadExternalType according to its stereotype. Stereotypes
 * are separate profile elements under uml:Model that point back at a model element through
 * base_Package, base_Class, base_Property and similar attributes holding its xmi:id, so most
 * lookups are absolute XPath queries keyed by an id. The namespace manager m_xNS set up in
 * LoadXMIData is used by every later query, so LoadXMIData must run first. Progress goes through
 * the inherited step and max counters, and user-facing errors go through the injected dialog
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;


namespace D2_Conversion
{
    class XMI2_1Parser : XMIParser
    {
        /// <summary>
        /// Receives every user-facing error message; LoadXMIData, LoadEnum and LoadClass show
        /// failures through it before returning null or throwing.
        /// </summary>
        private IDialogService dialogService;

        public XMI2_1Parser(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        /// <summary>
        /// parses the XMI document in xDoc and stores it in the resulting structure
        /// </summary>
        /// <returns>the resulting Model, null if a serious error in parsing occurred.</returns>
        public override UmlModel LoadXMIData()
        {
            // namespace for EA XMI
            // AddNamespace has to be called for every different namespace that appers in the XMI
            m_xNS = new XmlNamespaceManager(xDoc.NameTable);
            
            // Only the namespace registration and the diagram check are guarded here; exceptions
            // raised later by LoadPackage and the loaders it calls, such as the
            // multiple-inheritance exception, are not caught in this method and reach its caller.
            try
            {
                // XPath matches prefixes by namespace URI, so these URIs must equal the ones
                // declared in the exported file; if the DATEX profile URI differs, every
                // stereotype query finds nothing and the root package check below stops the load.
                m_xNS.AddNamespace("uml", "http://schema.omg.org/spec/UML/2.1");
                m_xNS.AddNamespace("xmi", "http://schema.omg.org/spec/XMI/2.1");
                m_xNS.AddNamespace("UML_Profile_for_DATEX_II", "http://www.sparxsystems.com/profiles/UML_Profile_for_DATEX_II/1.0");
                m_xNS.AddNamespace("thecustomprofile", "http://www.sparxsystems.com/profiles/thecustomprofile/1.0");
                // The export must contain the tool extension section with at least one diagram
                // element; without one the file is refused before any model content is read.
                if (xDoc.DocumentElement.SelectNodes("//xmi:XMI/xmi:Extension/diagrams/diagram", m_xNS).Count == 0)
                {
                    String messageString = "no diagram information found in the selected XMI file.";
                    // Only the short message is logged; the advice lines are appended for the
                    // dialog alone.
                    m_log.write(messageString, logLevel.Error);
                    messageString += "\nPlease export a XMI file also containing diagram information!";
                    messageString += "\nConversion will be stopped!";
                    dialogService.ShowMessageBox(messageString, "No diagrams found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
            }
            catch (Exception e) 
            {
                m_log.write("Error while loading the XMI file. " + e.Message, logLevel.Error);
                dialogService.ShowMessageBox("Error while loading the XMI file. Conversion cancelled", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            /*
             * Get first Package - this one is not necessarily called Common...
             * 
             */
            XmlNodeList xNList = xDoc.SelectNodes("//xmi:XMI/uml:Model//packagedElement[@xmi:type ='uml:Package']", m_xNS);

            // the number of packages is used as maximum in doProgress - prepare this here.
            max = xNList.Count;

            // fetch first package.
            xNList = xDoc.SelectNodes("//xmi:XMI/uml:Model//packagedElement[@xmi:type ='uml:Package']", m_xNS);
            // max, set just above to the count of every uml:Package element at any depth, is the
            // denominator of the progress percentage computed at the end of each LoadPackage call.
            if (xNList == null || xNList.Count == 0)
            {
                String messageString = "No packages found in selected XMI file.";
                m_log.write(messageString, logLevel.Error);
                messageString += "\nConversion will be stopped!";
                dialogService.ShowMessageBox(messageString, "No packages", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The descendant query returns nodes in document order, and an enclosing package
            // starts before its nested ones, so item 0 is the first outermost package; it becomes
            // the root whatever its name.
            XmlElement xElement = (XmlElement)xNList.Item(0);

            // create a result structure UmlModel in the Package UmlModel
            UmlModel result = new UmlModel();

            // Metadata is read before the package tree is walked; GetModelMetaData swallows its
            // own failures, so a missing ModelRoot stereotype does not stop loading.
            GetModelMetaData(xDoc, result);

            string Id = GetAttribute(xElement, "xmi:id");
            // The path is absolute, so xElement only serves as the context node and the whole
            // document is searched; for a package with xmi:id "P1" it matches any DATEX profile
            // element carrying base_Package='P1'.
            string nodeSelectString = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_Package = '" + Id + "' ";
            nodeSelectString += "]";
            XmlElement xElementStereotype = (XmlElement)xElement.SelectSingleNode(nodeSelectString, m_xNS);
            
            // Any other stereotype, or none, aborts with an error, so the switch below only ever
            // sees these two names.
            if (xElementStereotype != null && (xElementStereotype.LocalName == "D2Package" || xElementStereotype.LocalName == "D2Namespace"))
            {
                // Is the package a Pkg or a Package - not extremely important...
                switch (xElementStereotype.LocalName)
                {
                    case "D2Package":
                        result.rootPackage = new D2Package();
                        break;
                    case "D2Namespace":
                        // A D2Namespace also carries version and prefix tagged values, read from
                        // the stereotype element's attributes.
                        D2Namespace rootPackage = new D2Namespace();
                        result.rootPackage = rootPackage;
                        rootPackage.version = GetAttribute(xElementStereotype, "version");
                        rootPackage.prefix = GetAttribute(xElementStereotype, "prefix");
                        break;
                }
                // name and ID come from the package element itself, definition from its
                // stereotype.
                result.rootPackage.name = GetAttribute(xElement, "name");
                result.rootPackage.ID = Id;
                result.rootPackage.definition = GetAttribute(xElementStereotype, "definition");
            }
            else
            {
                String messageString = "The root of the exported model is not a D2Package or a D2Namespace!";
                m_log.write(messageString, logLevel.Error);
                messageString += "\nConversion will be stopped!";
                dialogService.ShowMessageBox(messageString, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The root is added to model.packages first; LoadPackage appends each nested package
            // only after its own children are loaded, so descendants come before their parent in
            // this list.
            result.packages = new List<D2Package>();
            result.packages.Add(result.rootPackage);
            // The root is passed by ref, but LoadPackage never reassigns its parameter, so
            // result.rootPackage keeps the same object.
            LoadPackage(ref result.rootPackage, xElement, result, xDoc);

            return result;

        }
        /// <summary>
        /// Load the content of a package into the Package structure
        /// </summary>
        /// <param name="parentPackage">the structure holding the converted XMI package info</param>
        /// <param name="xNode">the XMI data</param>
        /// <param name="xmlDocument">the XML document itself</param>
        private void LoadPackage(ref D2Package parentPackage, XmlNode xNode, UmlModel model, XmlDocument xmlDocument)
        {
            // Every package that is walked is marked for generation; packages whose stereotype is
            // missing or unrecognized are never walked, so neither they nor their contents enter
            // the model.
            parentPackage.generate = true;
            XmlElement xElementStereotype = null;
            string nodeSelectString;
            // Only direct children are visited here; nested packages are reached through the
            // recursive calls below.
            foreach (XmlNode node in xNode.ChildNodes)
            {
                xElementStereotype = null;
                // xmi:type decides which base_ attribute links the stereotype, but the stereotype
                // name then decides which object is built, so a uml:Class stereotyped D2Datatype
                // becomes a D2DataType.
                string type = node.Attributes.GetNamedItem("xmi:type").Value.ToString();
                string id = node.Attributes.GetNamedItem("xmi:id").Value.ToString();
				
                if (type == "uml:Package")
                {
                    nodeSelectString = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_Package='" + id + "' ";
                    nodeSelectString += "]";
                    xElementStereotype = (XmlElement)xNode.SelectSingleNode(nodeSelectString, m_xNS);
                }
                if (type == "uml:Class")
                {
                    nodeSelectString = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_Class='" + id + "' ";
                    nodeSelectString += "]";
                    xElementStereotype = (XmlElement)xNode.SelectSingleNode(nodeSelectString, m_xNS);
                }
                if (type == "uml:DataType")
                {
                    nodeSelectString = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_DataType='" + id + "' ";
                    nodeSelectString += "]";
                    xElementStereotype = (XmlElement)xNode.SelectSingleNode(nodeSelectString, m_xNS);
                }
				if (type == "uml:Enumeration")
                {
                    nodeSelectString = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_Enumeration='" + id + "' ";
                    nodeSelectString += "]";
                    xElementStereotype = (XmlElement)xNode.SelectSingleNode(nodeSelectString, m_xNS);
                }
                // Elements of other UML types, and elements of the four handled types that have no
                // DATEX stereotype, are skipped here without a log entry.
                if (xElementStereotype != null)
               {
					switch (xElementStereotype.LocalName)
					{
						case ("D2Package"):
							{
								// The new package is fully loaded, including its own subpackages
								// and classes, before it is attached to its parent and to
								// model.packages.
								D2Package package = new D2Package();
								package.name = GetAttribute((XmlElement)node, "name");
								package.ID = GetAttribute((XmlElement)node, "xmi:id");
								if (xElementStereotype != null)
								{
									package.definition = GetAttribute(xElementStereotype, "definition");
								}
								package.parent = parentPackage;
								LoadPackage(ref package, node, model, xmlDocument);
								parentPackage.packages.Add(package);
								model.packages.Add(package);
							}
							break;
						case ("D2Namespace"):
							{
								D2Namespace d2NameSpace = new D2Namespace();
								d2NameSpace.name = GetAttribute((XmlElement)node, "name");
								d2NameSpace.ID = GetAttribute((XmlElement)node, "xmi:id");
								if (xElementStereotype != null)
								{
									d2NameSpace.definition = GetAttribute(xElementStereotype, "definition");
									d2NameSpace.version = GetAttribute(xElementStereotype, "version");
									d2NameSpace.prefix = GetAttribute(xElementStereotype, "prefix");
								}
								d2NameSpace.parent = parentPackage;
								// A ref argument must be a variable of exactly the parameter type,
								// so the same object is held in a D2Package variable; LoadPackage
								// does not reassign it, so d2NameSpace receives all loaded
								// content.
								D2Package d2Package = d2NameSpace;
								LoadPackage(ref d2Package, node, model, xmlDocument);
								parentPackage.packages.Add(d2NameSpace);
								model.packages.Add(d2NameSpace);
							}
							break;
						case ("D2Datatype"):
							{
								D2DataType dataType = new D2DataType();
								dataType.name = GetAttribute((XmlElement)node, "name");
								dataType.id = GetAttribute((XmlElement)node, "xmi:id");
								dataType.package = parentPackage;
								LoadDataType(ref dataType, node, model, xmlDocument, xElementStereotype);
								// d2Types is keyed by xmi:id and is shared by data types, external
								// types and enumerations, so one id lookup covers all three kinds.
								model.d2Types.Add(dataType.id, dataType);
							}
							break;
						case ("ExternalType"):
							{
								D2ExternalType externalType = new D2ExternalType();
								externalType.name = GetAttribute((XmlElement)node, "name");
								externalType.id = GetAttribute((XmlElement)node, "xmi:id");
								// schemaName is read here; the definition is read inside
								// LoadExternalType.
								externalType.schemaName = GetAttribute(xElementStereotype, "schemaName");
								externalType.package = parentPackage;
								LoadExternalType(ref externalType, node, model, xmlDocument, xElementStereotype);
								model.d2Types.Add(externalType.id, externalType);
							}
							break;

						// D2 Identifiable class
						case ("D2Identifiable"):
							{
								D2Identifiable identifiableClass = new D2Identifiable();
								identifiableClass.name = GetAttribute((XmlElement)node, "name");
								identifiableClass.ID = GetAttribute((XmlElement)node, "xmi:id");
								identifiableClass.generate = true;
								identifiableClass.package = parentPackage;
								// Upcast into a D2Component variable to match the ref parameter;
								// the stereotype name passed alongside is used by LoadClass to
								// build its extension-tag query.
								D2Component d2Component = identifiableClass;
								LoadClass(ref d2Component, node, model, xmlDocument, null, "D2Identifiable", xElementStereotype);
								// Each class goes both into the id-keyed d2Components map and into
								// its package's class list.
								model.d2Components.Add(identifiableClass.ID, identifiableClass);
								parentPackage.classes.Add(identifiableClass);
							}
							break;
						// D2 Model Root  Structure
						case ("D2ModelRoot"):
							{
								D2ModelRoot modelRoot = new D2ModelRoot();
								modelRoot.name = GetAttribute((XmlElement)node, "name");
								modelRoot.ID = GetAttribute((XmlElement)node, "xmi:id");
								modelRoot.generate = true;
								modelRoot.package = parentPackage;
								D2Component d2Component = modelRoot;
								LoadClass(ref d2Component, node, model, xmlDocument, null, "D2ModelRoot", xElementStereotype);
								model.d2Components.Add(modelRoot.ID, modelRoot);
								parentPackage.classes.Add(modelRoot);
							}
							break;
						case ("D2VersionedIdentifiable"):
							{
								D2VersionedIdentifiable versionedIdentifiable = new D2VersionedIdentifiable();
								versionedIdentifiable.name = GetAttribute((XmlElement)node, "name");
								versionedIdentifiable.ID = GetAttribute((XmlElement)node, "xmi:id");
								versionedIdentifiable.generate = true;
								versionedIdentifiable.package = parentPackage;
								D2Component d2Component = versionedIdentifiable;
								LoadClass(ref d2Component, node, model, xmlDocument, null, "D2VersionedIdentifiable", xElementStereotype);
								model.d2Components.Add(versionedIdentifiable.ID, versionedIdentifiable);
								parentPackage.classes.Add(versionedIdentifiable);
							}
							break;

						case ("D2Class"):
							{
								D2Component d2Component = new D2Component();
								d2Component.name = GetAttribute((XmlElement)node, "name");
								d2Component.ID = GetAttribute((XmlElement)node, "xmi:id");
								d2Component.generate = true;
								d2Component.package = parentPackage;
								LoadClass(ref d2Component, node, model, xmlDocument, null, "D2Class", xElementStereotype);
								model.d2Components.Add(d2Component.ID, d2Component);
								parentPackage.classes.Add(d2Component);
							}
							break;
						case ("ExternalClass"):
							{
								// External classes get no LoadClass call, so their attributes,
								// relations, superclass and definition are not read; only name, ID
								// and schemaName are kept.
								D2ExternalComponent d2ExternalComponent = new D2ExternalComponent();
								d2ExternalComponent.name = GetAttribute((XmlElement)node, "name");
								d2ExternalComponent.ID = GetAttribute((XmlElement)node, "xmi:id");
								d2ExternalComponent.schemaName = GetAttribute(xElementStereotype, "schemaName");
								d2ExternalComponent.generate = true;
								d2ExternalComponent.package = parentPackage;
								model.d2Components.Add(d2ExternalComponent.ID, d2ExternalComponent);
								parentPackage.classes.Add(d2ExternalComponent);
							}
							break;
						case ("D2Enumeration"):
							{
								D2Enumeration dataEnum = new D2Enumeration();
								dataEnum.name = GetAttribute((XmlElement)node, "name");
								dataEnum.id = GetAttribute((XmlElement)node, "xmi:id");
								dataEnum.package = parentPackage;
								// LoadEnum's fallback stereotype queries use the id assigned
								// above, so it must be set before this call.
								LoadEnum(ref dataEnum, node, model, xmlDocument, xElementStereotype);
								model.d2Types.Add(dataEnum.id, dataEnum);
							}
							break;
						case ("ExternalNamespace"):
							{
								// External namespaces are walked like packages, so types declared
								// inside them are loaded too; the namespaceUri tag is stored in
								// nameSpaceURI.
								D2ExternalNamespace externalNameSpace = new D2ExternalNamespace();
								externalNameSpace.name = GetAttribute((XmlElement)node, "name");
								externalNameSpace.ID = GetAttribute((XmlElement)node, "xmi:id");
								if (xElementStereotype != null)
								{
									externalNameSpace.definition = GetAttribute(xElementStereotype, "definition");
									externalNameSpace.prefix = GetAttribute(xElementStereotype, "prefix");
									externalNameSpace.schemaLocation = GetAttribute(xElementStereotype, "schemaLocation");
									externalNameSpace.nameSpaceURI = GetAttribute(xElementStereotype, "namespaceUri");
								}
								externalNameSpace.parent = parentPackage;
								D2Package d2Package = externalNameSpace;
								LoadPackage(ref d2Package, node, model, xmlDocument);
								parentPackage.packages.Add(externalNameSpace);
								model.packages.Add(externalNameSpace);
							}
							break;

					    // An element of a handled UML type with an unknown DATEX stereotype is
					    // only logged at Debug level and dropped, together with anything nested in
					    // it.
					    default:
							m_log.write("Found a class named " + node.Attributes.GetNamedItem("name").Value.ToString() +
								" in package " + parentPackage.name + " with a stereotype that is not handled.", logLevel.Debug);
							break;
					}

				}
            }
            // step counts completed LoadPackage calls, including the root. The float casts avoid
            // integer division: with max 4 and step 2 the value is 0.5 * 100 = 50, whereas 2 / 4
            // in integers would give 0. Because max counts all packages, including ones that are
            // never walked, the final value can stay below 100.
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.load);
        }

        /// <summary>
        /// Given a stereotype element, returns the uml:Class whose xmi:id equals its base_Class
        /// attribute, or null when none matches; only classes that are direct children of uml:Model
        /// are searched, since the path uses a single slash there.
        /// </summary>
        private XmlNode GetBaseClass(XmlDocument xDoc, XmlNode xNode)
        {
            XmlNodeList xNList;
            XmlElement xElement = null;

            string BaseClass = xNode.Attributes.GetNamedItem("base_Class").Value.ToString();
            string selectString = "/xmi:XMI/uml:Model/packagedElement[@xmi:type='uml:Class' and @xmi:id ='" + BaseClass + "']";

            xNList = xDoc.SelectNodes(selectString, m_xNS);
            if (xNList.Count > 0)
            {
                xElement = (XmlElement)xNList[0];
            }
            return xElement;
        }

        /// <summary>
        /// Works the other way round from GetBaseClass: from a class element it returns the first
        /// D2Class stereotype whose base_Class holds the class's xmi:id, or null; stereotypes of
        /// other names are not matched.
        /// </summary>
        private XmlNode GetClassStereotype(XmlDocument xDoc, XmlNode xNode)
        {
            XmlNodeList xNList;
            XmlElement xElement = null;
            string id = xNode.Attributes.GetNamedItem("xmi:id").Value.ToString();
            string selectString = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Class[@base_Class='" + id + "']";

            xNList = xDoc.SelectNodes(selectString, m_xNS);
            if (xNList.Count > 0)
            {
                xElement = (XmlElement) xNList[0];
            }
            return xElement;
        }


		/// <summary>
		/// Load Enumeration
		/// </summary>
		private void LoadEnum(ref D2Enumeration parentEnum, XmlNode xNode, UmlModel model, XmlDocument xDocument, XmlElement xmlElementStereotype)
        {
            XmlNodeList xNList;
            XmlElement xE;
            string querystring = "";
			// The stereotype found by LoadPackage is preferred; only when the caller passes null
			// is a D2Enumeration stereotype looked up by base_Class, using the id already set on
			// parentEnum.
			XmlNode xNodeTemp = xmlElementStereotype;

            // Enumeration controleren en data opzoeken
            if (xNodeTemp == null)
            {
                querystring = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Enumeration[@base_Class='" + parentEnum.id + "']";
                xNodeTemp = xNode.SelectSingleNode(querystring.ToString(), m_xNS);
            }
			xE = (XmlElement)xNodeTemp;
            // As a last resort, a stereotype of any name attached through base_Class is fetched
            // through GetElement, which also receives the enumeration name and the wanted tag.
            if (xE == null)
            {
                m_log.write("Enumeration " + parentEnum.name + " has wrong stereotype", logLevel.Debug);
                querystring = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_Class='" + parentEnum.id + "']";
                xE = GetElement(querystring, xNode, parentEnum.name, "definition");
            }
            // The definition and the extension flag need a stereotype; the supertype and literals
            // below are read whether or not one was found.
            if (xE != null)
            {
                parentEnum.definition = GetAttribute(xE, "definition");
                // is this an Extension?
                querystring = "generalization[@xmi:type = 'uml:Generalization']";
                // Only the first generalization is checked for a D2LevelBExtension stereotype,
                // matched through its base_Generalization id; the presence of that stereotype
                // alone marks the enumeration as an extension.
                XmlNode xngeneralization = xNode.SelectSingleNode(querystring, m_xNS);
                if (xngeneralization != null)
                {
                    // is this an Extension?
                    querystring = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2LevelBExtension[@base_Generalization='" + xngeneralization.Attributes.GetNamedItem("xmi:id").InnerText + "']";
                    XmlNode xnExtension = xNode.SelectSingleNode(querystring, m_xNS);
                    if (xnExtension != null)
                    {
                        parentEnum.isExtension = true;
                    }
                }
            }
              
            querystring = "generalization[@xmi:type = 'uml:Generalization']";
            xNList = xNode.SelectNodes(querystring, m_xNS);
            if ((xNList != null) && (xNList.Count > 0))
            {
                // Exactly one generalization sets SuperD2Enum to its general attribute, the xmi:id
                // of the parent enumeration; two or more are logged, shown and thrown, which ends
                // the whole load.
                if (xNList.Count == 1)
                {
                    parentEnum.SuperD2Enum = xNList[0].Attributes.GetNamedItem("general").InnerText;
                }
                else
                {
                    m_log.write("forbidden multiple inheritance/extension found on Enum '" + parentEnum.name, logLevel.Error);
					dialogService.ShowMessageBox("forbidden multiple inheritance/extension found on Enum '" + parentEnum.name,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					throw new Exception("Forbidden multiple inheritance found");
                }
            }
              
            // Literals zoeken
            xNList = xNode.SelectNodes("ownedLiteral[@xmi:type = 'uml:EnumerationLiteral']", m_xNS);
            // Enumerations exported as classes hold their values as uml:Property attributes
            // instead of ownedLiteral elements, so those are used when no literal is found.
            if (xNList.Count == 0)
            {
                xNList = xNode.SelectNodes("ownedAttribute[@xmi:type = 'uml:Property']", m_xNS);
            }

            foreach (XmlNode xNEnum in xNList)
            {
                D2Litteral newLiteral = new D2Litteral();
                newLiteral.ID = xNEnum.Attributes.GetNamedItem("xmi:id").Value.ToString();
                newLiteral.name = xNEnum.Attributes.GetNamedItem("name").Value.ToString();
                newLiteral.generate = true;
                // The literal stereotype is tried by base_EnumerationLiteral, then base_Attribute,
                // then base_Property; the first match wins.
                string querystring2 = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Literal[@base_EnumerationLiteral = '" + xNEnum.Attributes.GetNamedItem("xmi:id").Value + "']";
                XmlNode xNStereotype2 = xNode.SelectSingleNode(querystring2, m_xNS);
                if (xNStereotype2 == null)
                {
                    querystring2 = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Literal[@base_Attribute = '" + xNEnum.Attributes.GetNamedItem("xmi:id").Value + "']";
                    xNStereotype2 = xNode.SelectSingleNode(querystring2, m_xNS);
                }
                if (xNStereotype2 == null)
                {
                    querystring2 = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Literal[@base_Property = '" + xNEnum.Attributes.GetNamedItem("xmi:id").Value + "']";
                    xNStereotype2 = xNode.SelectSingleNode(querystring2, m_xNS);
                }
				
				xE = (XmlElement) xNStereotype2;
                // Without a D2Literal stereotype, a stereotype of any name on the literal's id is
                // accepted through GetElement.
                if (xE == null)
                    {
                    m_log.write("Enumeration Literal " + newLiteral.name + " on enumeration " + parentEnum.name + " has wrong stereotype", logLevel.Debug);
                    querystring2 = "/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:*[@base_Attribute='" + xNEnum.Attributes.GetNamedItem("xmi:id").Value + "']";
                    xE = GetElement(querystring2, xNEnum, newLiteral.name, "attribute");
                 }
                // When no stereotype is found at all, definition, origin, originalCode and order
                // are not assigned, but the literal is still added to the enumeration below.
                if (xE != null)
                {
                    newLiteral.definition = GetAttribute(xE, "definition");
                    newLiteral.origin = GetAttribute(xE, "origin");
                    newLiteral.originalCode = GetAttribute(xE, "originalCode");
                    if (xE != null)
                    {
                        if (xE.Attributes.GetNamedItem("order") != null)
                        {
                            try
                            {
                                // The order tag must be integer text: "3" gives 3, while "3a", an
                                // empty value or a number too large for Int32 makes
                                // Convert.ToInt32 throw, which is logged and replaced by -1; an
                                // absent order tag also gives -1.
                                newLiteral.order = Convert.ToInt32(xE.Attributes.GetNamedItem("order").InnerText);
                            }
                            catch (Exception)
                            {
                                m_log.write("Error reading order number for enumeration literal " + parentEnum.name + "." + newLiteral.name, logLevel.Error);
                                newLiteral.order = -1;
                            }
                        }
                        else
                        {
                            newLiteral.order = -1;
                        }
                    }
                    else
                    {
                        newLiteral.order = -1;
                    }
                }
                // Hinzufügen Literal in struktur enum
                parentEnum.d2Litteral.Add(newLiteral);
            }

        }
       
        /// <summary>
        /// Only the definition tagged value is taken from the stereotype; a null stereotype is
        /// logged at Debug level and leaves the definition unset.
        /// </summary>
        private void LoadExternalType(ref D2ExternalType parentType, XmlNode xNode, UmlModel model, XmlDocument xDocument, XmlElement xmlElementStereotype)
		{
			XmlElement xElementStereotype = xmlElementStereotype;
			if (xElementStereotype == null)
			{
				m_log.write("ExternalType " + parentType.name + " has wrong stereotype", logLevel.Debug);
			}
			if (xElementStereotype != null)
			{
				parentType.definition = GetAttribute(xElementStereotype, "definition");
			}
		}
		
		private void LoadDataType(ref D2DataType parentDataType, XmlNode xNode, UmlModel model, XmlDocument xDocument, XmlElement xmlElementStereotype)
        {
            XmlElement xElementStereotype;
            StringBuilder querystring = new StringBuilder();
            string queryResult;

            // find and check stereotype
            xElementStereotype = xmlElementStereotype;
            // A missing stereotype is only logged; facets and the supertype below are still read.
            if (xElementStereotype == null)
            {
                m_log.write("Datatype " + parentDataType.name + " has wrong stereotype", logLevel.Debug);
            }
            if (xElementStereotype != null)
            {
                // read tagged values
                parentDataType.definition = GetAttribute(xElementStereotype, "definition");
                // schemaType and schemaTypeInclude are copied as raw tag text, with no check here.
                parentDataType.schemaType = GetAttribute(xElementStereotype, "schemaType");
                parentDataType.schemaTypeInclude = GetAttribute(xElementStereotype, "schemaTypeInclude");
            }

            //Facets
            queryResult = CheckFacets(xDocument, xNode, true, parentDataType);
            // CheckFacets returns an empty string when no facets tag exists, and in that case
            // facets keeps whatever value it already had.
            if (queryResult != "")
            {
                parentDataType.facets = queryResult;
            }

            // super datatype
            querystring.Append("generalization[@xmi:type = 'uml:Generalization']");
            // The first generalization in document order supplies superD2Type as the parent's
            // xmi:id; a data type with several generalizations takes the first without any error.
            xElementStereotype = (XmlElement)xNode.SelectSingleNode(querystring.ToString(), m_xNS);
            if (xElementStereotype != null)
            {
                parentDataType.superD2Type = xElementStereotype.Attributes.GetNamedItem("general").InnerText;
            }
        }

		private void LoadClass(ref D2Component parentClass, XmlNode xNode, UmlModel model, XmlDocument xDocument, XmlNode xNodeExtension, string stereotype, XmlElement xmlElementstereotype)
        {
            XmlNodeList xNList;
            StringBuilder queryString = new StringBuilder();
            XmlElement xElementStereotype;
            string result;

            // Basic properties
            parentClass.generate = true;
            // The ID is read again from the element, overwriting the value the caller set; the
            // extension and relation queries below depend on it.
            parentClass.ID = xNode.Attributes.GetNamedItem("xmi:id").InnerText;

            XmlNode xn;

			//-- TaggedValues -------------------
			// read tagged values
			xElementStereotype = xmlElementstereotype;
            {
                // Tagged values come from the stereotype the caller found; for a D2ModelRoot the
                // model version, extension and profile tags are also copied onto the class.
                parentClass.definition = GetAttribute(xElementStereotype, "definition");
          
                // ModelRoot specific TagValues
                if (parentClass is D2ModelRoot)
                {
                    D2ModelRoot m = (D2ModelRoot)parentClass;
                    m.rootElement = GetAttribute(xElementStereotype, "rootElement");
                    m.modelBaseVersion = GetAttribute(xElementStereotype, "modelBaseVersion");
                    m.version = GetAttribute(xElementStereotype, "version");
                    m.extensionName = GetAttribute(xElementStereotype, "extensionName");
                    m.extensionVersion = GetAttribute(xElementStereotype, "extensionVersion");
                    m.profileName = GetAttribute(xElementStereotype, "profileName");
                    m.profileVersion = GetAttribute(xElementStereotype, "profileVersion");
                }

			}

            // isAbstract is set only by the exact text "true"; any other value, or no attribute,
            // leaves the flag unchanged.
            if (xNode.Attributes.GetNamedItem("isAbstract") != null)
                {
                if (xNode.Attributes.GetNamedItem("isAbstract").InnerText == "true")
                {
                    parentClass.isAbstract = true;
                }
            }

            // For a D2Class with xmi:id "C1" the query reads
            // /xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Class[@base_Class='C1' and
            // @extension], so only a stereotype that carries an extension tag matches.
            queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:");
            queryString.Append(stereotype);
            queryString.Append("[@base_Class='" + parentClass.ID + "' ");
            queryString.Append("and @extension]");

            // Class	
            xElementStereotype = GetElement(queryString.ToString(), xNode, parentClass.name, "extension");
            if (xElementStereotype != null)
            {
                // The extension tag's text is stored as it is, and its presence marks the class as
                // an extension.
                XmlAttribute extensionValue = (XmlAttribute)xElementStereotype.Attributes.GetNamedItem("extension");
                if (extensionValue != null)
                {
                    parentClass.extension = extensionValue.InnerText;
                    parentClass.isExtension = true;
                }
            }

            // D2LevelbExtension
            // is this an Extension?
            queryString.Clear();
            queryString.Append("generalization[@xmi:type = 'uml:Generalization']");
            xn = xNode.SelectSingleNode(queryString.ToString(), m_xNS);
            // A D2LevelBExtension stereotype on the first generalization replaces any extension
            // tag read above with "levelb", since this check runs after it.
            if (xn != null)
            {
                queryString.Length = 0;
                queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2LevelBExtension[@base_Generalization='" + xn.Attributes.GetNamedItem("xmi:id").InnerText + "']");
                XmlNode xnExtension = xNode.SelectSingleNode(queryString.ToString(), m_xNS);
                if (xnExtension != null)
                {
                    parentClass.extension = "levelb";
                    parentClass.isExtension = true;
                }
            }

            // find direct super class
			queryString.Clear();
            queryString.Append("generalization[@xmi:type = 'uml:Generalization']");
            xNList = xNode.SelectNodes(queryString.ToString(), m_xNS);
            if ((xNList != null) && (xNList.Count > 0))
            {
                // Exactly one generalization sets SuperD2Component to the parent class's xmi:id;
                // more than one is logged, shown and thrown, and nothing in this parser catches
                // it, so the load ends.
                if (xNList.Count == 1)
                {
                    parentClass.SuperD2Component = xNList[0].Attributes.GetNamedItem("general").InnerText;
                }
                else
                {
                    m_log.write("forbidden multiple inheritance found on Class '" + parentClass.name, logLevel.Error);
					dialogService.ShowMessageBox("forbidden multiple inheritance found on Class '" + parentClass.name,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					throw new Exception("Forbidden multiple inheritance found");
                }

            }

			// uml2.1 ownedAttribute, but not association attribute
			xNList = xNode.SelectNodes("ownedAttribute[@xmi:type = 'uml:Property' and not(@association)]", m_xNS);
			// Properties with an association attribute are association ends and are handled as
			// relations further down, so only plain attributes are read in this loop.
			foreach (XmlNode xNAttribute in xNList)
			{
				D2Attribute newAttribute = new D2Attribute();
				newAttribute.generate = true;
				newAttribute.name = xNAttribute.Attributes.GetNamedItem("name").Value.ToString();
				newAttribute.ID = xNAttribute.Attributes.GetNamedItem("xmi:id").Value.ToString();
				newAttribute.Component = parentClass;
				queryString.Length = 0;
				// Attribute stereotypes are looked up by base_Property first, then by
				// base_Attribute.
				queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Attribute[@base_Property = '" + newAttribute.ID + "']");
				XmlNode xNStereotype = xNode.SelectSingleNode(queryString.ToString(), m_xNS);
				if (xNStereotype == null)
				{
					queryString.Length = 0;
					queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Attribute[@base_Attribute = '" + newAttribute.ID + "']");
					xNStereotype = xNode.SelectSingleNode(queryString.ToString(), m_xNS);
				}
				// From here on the parameter holds the attribute's stereotype; the class's own
				// stereotype was already read above and is not needed again.
				xmlElementstereotype = (XmlElement) xNStereotype;
				// A missing stereotype is only logged; the tag reads below still run, passing null
				// to GetAttribute, and order ends up as -1.
				if (xmlElementstereotype == null)
				{
					m_log.write("Attribute " + newAttribute.name + " on " + parentClass.name + " has wrong stereotype", logLevel.Debug);
				}
				{
                    result = GetAttribute(xmlElementstereotype, "schemaAttribute");
					// Only the exact text "yes" sets attribute to true; "no" or a missing tag
					// (null) give false silently, and any other value, such as "Yes", gives false
					// with a Debug log entry.
					if (result == "yes")
					{
						newAttribute.attribute = true;
					}
                    else
					{
						newAttribute.attribute = false;
						// Warning only once
						if ((result != "no") && (result != null))
						{
							m_log.write("illegal value found in tagged value schemaAttribute in attribute'" + newAttribute.name + " in class " + parentClass.name, logLevel.Debug);
						}
					}
                    newAttribute.schemaName = GetAttribute(xmlElementstereotype, "schemaName");
                    newAttribute.definition = GetAttribute(xmlElementstereotype, "definition");
					newAttribute.origin = GetAttribute(xmlElementstereotype, "origin");
					newAttribute.originalCode = GetAttribute(xmlElementstereotype, "originalCode");
					newAttribute.targetClass = GetAttribute(xmlElementstereotype, "targetClass");
                    if (xmlElementstereotype != null)
                    {
                        if (xmlElementstereotype.Attributes.GetNamedItem("order") != null)
                        {
                            try
                            {
                                // order follows the same rule as for literals: non-integer text is
                                // logged and becomes -1, and an absent tag or stereotype also
                                // gives -1.
                                newAttribute.order = Convert.ToInt32(xmlElementstereotype.Attributes.GetNamedItem("order").InnerText);
                            }
                            catch (Exception)
                            {
                                m_log.write("Error reading order number for attribute " + newAttribute.name + " on class " + parentClass.name, logLevel.Error);
                                newAttribute.order = -1;
                            }
                        }
                        else
                        {
                            newAttribute.order = -1;
                        }
                    }
                    else
                    {
                        newAttribute.order = -1;
                    }
                }

				//uml 2.1
				xmlElementstereotype = (XmlElement)xNAttribute.SelectSingleNode("type", m_xNS);
                // type holds the xmi:idref of the attribute's type child, the id of the referenced
                // type rather than its name; a missing reference becomes an empty string, never
                // null.
                newAttribute.type = GetAttribute(xmlElementstereotype, "xmi:idref");
                if(newAttribute.type == null) newAttribute.type = "";
                // GetMultiplicity fills both bounds and the unlimited flag through ref arguments,
                // reading them from xNAttribute.
                GetMultiplicity(xNAttribute, ref newAttribute.upperBound, ref newAttribute.lowerBound, ref newAttribute.upperBoundUnlimited);
				// Hinzufügen attribute in akutelle struktur
				parentClass.attributes.Add(newAttribute);
			}

            //check for Relation
            queryString.Length = 0;
			// Relations are found from the other side: every association-end property anywhere in
			// the model whose type points at this class. The path is absolute, so the ParentNode
			// context does not narrow it, and each match becomes a relation on this class whose
			// target is the class owning that property.
			queryString.Append("/xmi:XMI/uml:Model//ownedAttribute[@association and type/@xmi:idref= '" + parentClass.ID + "']");
            xNList = xNode.ParentNode.SelectNodes(queryString.ToString(), m_xNS);
            foreach (XmlNode xNRelation in xNList)
            {
                D2Relation newRelation = new D2Relation();
                newRelation.generate = true;
                // The relation ID is the association's xmi:id, which then locates its ownedEnd,
                // its connector and its D2Relation stereotype.
                newRelation.ID = GetAttribute((XmlElement)xNRelation, "association");
                queryString.Clear();
                queryString.Append("/xmi:XMI/uml:Model//packagedElement[@xmi:id='" + newRelation.ID + "']/ownedEnd");
                // The first ownedEnd of the association element supplies the role name and the
                // multiplicities; the name is passed through Util.getLCC, and an empty or absent
                // name leaves role unset.
                xElementStereotype = (XmlElement)xDoc.SelectSingleNode(queryString.ToString(), m_xNS);
                if((xElementStereotype != null) && (xElementStereotype.GetAttribute("name") != null) && (xElementStereotype.GetAttribute("name") != ""))
                {
                    newRelation.role = Util.getLCC(xElementStereotype.GetAttribute("name"));
                }
                newRelation.target = xNRelation.ParentNode.Attributes.GetNamedItem("xmi:id").Value;
                // for qualifier
				queryString.Clear();
				// The qualifier comes from the tool's connector extension, matched by this class
				// as target, the owning class as source and the association id; the constraints
				// form is tried first, then the qualifiers list.
				queryString.Append("/xmi:XMI/xmi:Extension/connectors/connector[target/@xmi:idref ='" + parentClass.ID);
				queryString.Append("' and source/@xmi:idref='" + newRelation.target);
				queryString.Append("' and @xmi:idref = '" + newRelation.ID);
				queryString.Append("']/target/constraints/@qualifier");

				XmlNode xnQualifier = xNRelation.SelectSingleNode(queryString.ToString(), m_xNS);
				if (xnQualifier == null)
				{
					queryString.Clear();
					queryString.Append("/xmi:XMI/xmi:Extension/connectors/connector[target/@xmi:idref ='" + parentClass.ID);
					queryString.Append("' and source/@xmi:idref='" + newRelation.target);
					queryString.Append("' and @xmi:idref = '" + newRelation.ID);
					queryString.Append("']/target/qualifiers/qualifier/@name");

					xnQualifier = xNRelation.SelectSingleNode(queryString.ToString(), m_xNS);
				}
                if (xnQualifier != null)
                {
                    // xnQualifier is an attribute node, so its Value is the qualifier text itself.
                    newRelation.qualifier = xnQualifier.Value;
                }
                // and multiplicities

                GetMultiplicity(xElementStereotype, ref newRelation.upperBound, ref newRelation.lowerBound, ref newRelation.upperBoundUnlimited);

				// A relation whose association has no ownedEnd is never added to the class.
				if (xElementStereotype != null)
				{
                    queryString.Clear();
                    // The relation stereotype is matched by base_Association, then
                    // base_Aggregation; without one, definition stays unset and order is -1, but
                    // the relation is still kept.
                    queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Relation[@base_Association='" + newRelation.ID + "']");
                    XmlNode xNStereotypeR = xNode.SelectSingleNode(queryString.ToString(), m_xNS);
                    if (xNStereotypeR == null)
                    {
                        queryString.Clear();
                        queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Relation[@base_Aggregation='" + newRelation.ID + "']");
                        xNStereotypeR = xNode.SelectSingleNode(queryString.ToString(), m_xNS);
                    }
                    xmlElementstereotype = (XmlElement)xNStereotypeR;
                    if (xmlElementstereotype == null)
					{
						m_log.write("Association on class " + parentClass.name + " has wrong stereotype", logLevel.Debug);
                        newRelation.order = -1;
                    }
					else
					{
                        newRelation.definition = GetAttribute(xmlElementstereotype, "definition");
                        {
                            if (xmlElementstereotype.Attributes.GetNamedItem("order") != null)
                            {
                                try
                                {
                                    newRelation.order = Convert.ToInt32(xmlElementstereotype.Attributes.GetNamedItem("order").InnerText);
                                }
                                catch (Exception)
                                {
                                    newRelation.order = -1;
                                    m_log.write("Error reading order number on relations  on class " + parentClass.name, logLevel.Error);
                                }
                            }
                            else
                            {
                                newRelation.order = -1;
                            }
                        }
                    }
 
                    parentClass.relations.Add(newRelation);
                }

			}
		}
        /// <summary>
        /// Load additional model properties such as which version of an DATEX model this represents and which
        /// DATEX extensions it contains.
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="umlModel"></param>
        private void GetModelMetaData(XmlDocument xDoc, UmlModel umlModel)
        {
            // Any exception here is caught and ignored: fields set before it keep their values,
            // the rest stay unset, and loading goes on either way.
            try
            {
                // get the version attribute from the Profile
                XmlNode xNode = xDoc.SelectSingleNode("/xmi:XMI/@xmi:version", m_xNS);
                if (xNode != null)
                {
                                umlModel.XMIVersion = xNode.InnerText;
                    m_log.write("XMI version is '" + umlModel.XMIVersion + "'", logLevel.Info);
                }

                // read the ModelRoot stereotype
                XmlNodeList xNList = xDoc.SelectNodes("//xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2ModelRoot", m_xNS);
                // Only the first D2ModelRoot stereotype in the document supplies the model
                // version, base version, extension and profile tags.
                XmlElement xElement = (XmlElement)xNList[0];

                // Version of the DATEX model
                umlModel.Version = GetAttribute(xElement, "version");
                umlModel.modelBaseVersion = GetAttribute(xElement, "modelBaseVersion");
                umlModel.extensionName = GetAttribute(xElement, "extensionName");
                umlModel.extensionVersion = GetAttribute(xElement, "extensionVersion");
                umlModel.profileName = GetAttribute(xElement, "profileName");
                umlModel.profileVersion = GetAttribute(xElement, "profileVersion");
            }
            catch (Exception e)
            {
            }

        }
        /// <summary>
        /// Returns the facets tag of the D2Datatype stereotype linked to d2DataType by
        /// base_DataType, or an empty string when the flag is false, no stereotype is found or the
        /// stereotype has no facets tag.
        /// </summary>
        private string CheckFacets(XmlDocument xDoc, XmlNode xNode, bool DataType, D2DataType d2DataType)
        {
            XmlElement xElement = null;
            string node;
			StringBuilder queryString = new StringBuilder();
			string result = "";
            if (DataType)
            {
                queryString.Append("/xmi:XMI/uml:Model/UML_Profile_for_DATEX_II:D2Datatype[@base_DataType='" + d2DataType.id + "']");
                // GetElement receives the data type name and the tag name along with the query.
                xElement = GetElement(queryString.ToString(), xNode, d2DataType.name, "facets");
            }
            if (xElement != null)
            {
                if (xElement.Attributes.GetNamedItem("facets") != null)
                {
                    node = xElement.Attributes.GetNamedItem("facets").InnerText;
                    try
                    {
						result = node;
                    }
                    catch
                    {
                    }
                }
            }
			return result;
        }

    }
}
