/*
 * Builds one XML Schema document per model namespace. Each document gets an xs:schema root,
 * imports of its reference namespaces and, in one chosen namespace, an open _ExtensionType.
 * Generation walks the package tree from the root and writes each selected component as a
 * complexType, together with the superclasses, association targets, enumerations, data types,
 * reference wrappers and extension types it needs. isGenerated flags stop repeats and cycles, and
 * cross-namespace references add imports as needed. Root elements are then placed after the
 * imports, every non-external namespace is saved as an .xsd file in TargetPath, and progress is
 * reported per package through the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace D2_Conversion
{
    /// <summary>
    /// generates one XML Schema document per namespace of the model
    /// </summary>
    public class SchemaGenerationManager
    {
        /// <summary>
        /// handlers receive the percentage and the phase flag packed in RuleSetEventArgs.
        /// </summary>
        public delegate void progressAction(object sender, RuleSetEventArgs e);

        /// <summary>
        /// every schema element created here uses this namespace with the prefix xs.
        /// </summary>
        private const string XS = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// number of packages finished by GeneratePackage; together with max it gives the progress
        /// percentage.
        /// </summary>
        private int step = 0;
        /// <summary>
        /// set to the package count just before generation starts.
        /// </summary>
        private int max = 0;

        private Logging m_log;
        private UmlModel m_Umlmodel;
        private string m_targetNamespace;
        private string m_targetPath;
        /// <summary>
        /// cleared and refilled on each GenerateSchema call; generation code reaches each document
        /// through Namespace.file instead.
        /// </summary>
        private ArrayList xDocList = new ArrayList();
        private ArrayList nsList;
        /// <summary>
        /// the namespace whose schema holds _ExtensionType: the one whose package name matches the
        /// configuration, else the first namespace.
        /// </summary>
        private Namespace extensionTypeNs;
        private ArrayList packages;

        /// <summary>
        /// when true, AddDocumentation writes model definitions into xs:annotation blocks.
        /// </summary>
        public bool showComments = false;

        //for observers
        public event progressAction RuleSetProgressBarChangedEvent;

        private bool holdOnError;

        /// <summary>
        /// cache of the generated Reference wrapper types, keyed "prefix:name", so each wrapper is
        /// written only once for the life of this manager.
        /// </summary>
        private SortedList<string, D2Type> referencesList = new SortedList<string, D2Type>();
        /// <summary>
        /// the same kind of cache for VersionedReference wrappers, kept separate from the plain
        /// Reference cache.
        /// </summary>
        private SortedList<string, D2Type> versionedReferencesList = new SortedList<string, D2Type>();
        /// <summary>
        /// root element declarations collected during generation and inserted only at the end,
        /// after all imports of their document exist.
        /// </summary>
        private List<XmlElement> rootElements = new List<XmlElement>();

        /// <summary>
        /// when true, unreferenced types are not added, so only what the selection marked with
        /// generate and what it references ends up in the schemas.
        /// </summary>
        public bool selectionFeature;

        /// <summary>
        /// used for the error message boxes, so this class does not show dialogs directly.
        /// </summary>
        private IDialogService dialogService;
        /// <summary>
        /// supplies ExtensionTypeNamespace, the package name that picks the namespace for
        /// _ExtensionType.
        /// </summary>
        private Configuration config;

        public bool HoldOnError
        {
            get { return holdOnError; }
            set { holdOnError = value; }
        }

        public ArrayList NsList
        {
            get { return nsList; }
            set { nsList = value; }
        }

        public string TargetPath
        {
            get { return m_targetPath; }
            set { m_targetPath = value; }
        }

        public string TargetNamespace
        {
            get { return m_targetNamespace; }
            set { m_targetNamespace = value; }
        }

        public UmlModel Umlmodel
        {
            get { return m_Umlmodel; }
            set { m_Umlmodel = value; }
        }

        public Logging Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        public SchemaGenerationManager(IDialogService dialogService, Configuration config)
        {
            this.dialogService = dialogService;
            this.config = config;
        }

        /// <summary>
        /// returns false after logging and showing a message when a component fails or anything
        /// throws, and true once every file is written. Every namespace must have its document and
        /// root before any type is generated, because generation writes across namespaces.
        /// </summary>
        public bool GenerateSchema()
        {
            try
            {
                //Create single schema document for each namespace
                if (xDocList.Count > 0)
                    xDocList.Clear();
                // each namespace gets a fresh document through x.file, which all later steps use.
                foreach (Namespace x in m_Umlmodel.namespaces.Values)
                {
                    XmlDocument xTDoc = new XmlDocument();
                    x.file = xTDoc;
                    xDocList.Add(xTDoc);

                    //extension type instance must be created to add nessessary namespace
                    if (x.package.name == config.ExtensionTypeNamespace) extensionTypeNs = x;
                }

                // without a matching package name the first namespace takes _ExtensionType, and a
                // warning is logged.
                if (extensionTypeNs == null)
                {
                    extensionTypeNs = m_Umlmodel.namespaces.Values[0];
                    m_log.write("Could not map or find configured namespace for ExtensionType. First Namespace will be used ", logLevel.Warning);
                }

                packages = new ArrayList();
                foreach (Namespace ns in m_Umlmodel.namespaces.Values)
                {
                    XmlDocument xSchema = ns.file;
                    m_log.write("creation of XML Schema file for namespace " + ns.namespacedef, logLevel.Debug);

                    // the declaration goes in first, so the schema element then becomes the
                    // document element used everywhere below.
                    xSchema.AppendChild(xSchema.CreateXmlDeclaration("1.0", "UTF-8", null));
                    XmlElement xRoot = xSchema.CreateElement("xs", "schema", XS);
                    xSchema.AppendChild(xRoot);
                    // declares the schema's own prefix, so qualified references to its own types
                    // resolve.
                    xRoot.SetAttribute("xmlns:" + ns.nsPrefix, ns.namespacedef);
                    xRoot.SetAttribute("targetNamespace", ns.namespacedef);
                    // local elements are namespace-qualified, while attributes stay unqualified.
                    xRoot.SetAttribute("elementFormDefault", "qualified");
                    xRoot.SetAttribute("attributeFormDefault", "unqualified");
                    if (ns.package is D2Namespace && ((D2Namespace)ns.package).version != null)
                        xRoot.SetAttribute("version", ((D2Namespace)ns.package).version);

                    // declared reference namespaces are imported up front; GetQualifiedName adds
                    // any further imports while types are generated.
                    foreach (Namespace refNs in ns.ReferenceNamespaces)
                    {
                        AddImport(ns, refNs);
                    }

                    if (ns == extensionTypeNs)
                    {
                        // _ExtensionType accepts any number of elements from any namespace, and
                        // lax processing validates them only where a schema is known.
                        XmlElement extType = CreateXsElement(xSchema, "complexType", "_ExtensionType");
                        XmlElement xAny = CreateXsElement(xSchema, "any", null);
                        xAny.SetAttribute("namespace", "##any");
                        xAny.SetAttribute("processContents", "lax");
                        xAny.SetAttribute("minOccurs", "0");
                        xAny.SetAttribute("maxOccurs", "unbounded");
                        extType.AppendChild(CreateXsElement(xSchema, "sequence", null)).AppendChild(xAny);
                        xRoot.AppendChild(extType);
                    }
                }

                // GeneratePackage raises step once per visited package, so the percentage
                // approaches 100 as the tree is walked.
                max = m_Umlmodel.packages.Count;
                //Generation process starts here
                if (!GeneratePackage(m_Umlmodel.rootPackage))
                    return false;

                if (!selectionFeature)
                {
                    //Add unused Types to Model
                    //can't be done in rootPackage.GeneratePackage because unused Types might not have a package
                    AddUnusedTypes(m_Umlmodel);
                }

                //root elements are placed after the imports
                foreach (XmlElement xRootElement in rootElements)
                {
                    // InsertAfterImports puts each element right after the last import, so the
                    // elements end up in reverse order. For example, with root elements A then B,
                    // the document reads imports, B, A.
                    InsertAfterImports(xRootElement);
                }

                m_log.write("XML Schema output path " + m_targetPath, logLevel.Debug);
                foreach (Namespace ns in m_Umlmodel.namespaces.Values)
                {
                    //schemas of external namespaces are not generated
                    if (ns.package is D2ExternalNamespace) continue;

                    // the file name is the namespace's schemaFileName plus ".xsd" inside
                    // TargetPath; for example, TargetPath "out" and schemaFileName "core" give
                    // "out\core.xsd" on Windows.
                    string sTargetPath = Path.Combine(m_targetPath, ns.schemaFileName + ".xsd");
                    ns.file.Save(sTargetPath);
                    m_log.write("XML Schema file " + sTargetPath + " written", logLevel.Info);
                }

                try
                {
                    // the class count is only logged, and a failure while counting does not fail
                    // the generation.
                    m_log.write("number of classes = " + CalculateNumberOfGeneratedClasses(m_Umlmodel).ToString(), logLevel.Debug);
                }
                catch (Exception e2)
                {
                    //no Uml model Info available
                    m_log.write("no model info available - " + e2.Message, logLevel.Debug);
                }
            }
            catch (Exception e)
            {
                // files already saved before the exception stay on disk.
                m_log.write("error while creating the XML Schema documents. " + e.Message, logLevel.Error);
                dialogService.ShowMessageBox
                    (
                        "Error while creating the XML Schema documents. Conversion cancelled",
                        "Error XML Schema documents",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );

                return false;
            }
            return true;
        }

        private void AddUnusedTypes(UmlModel umlmodel)
        {
            // types not yet written whose package is selected are written into their package's
            // namespace; doTypeRules only emits enumerations and data types.
            foreach (D2Type paType in umlmodel.d2Types.Values)
            {
                if (!paType.isGenerated && paType.package.generate)
                {
                    doTypeRules(paType, paType.package.Namespace);
                }
            }
        }

        private int CalculateNumberOfGeneratedClasses(UmlModel model)
        {
            // counts classes flagged isGenerated, including external components, which get the
            // flag without any schema output.
            int counter = 0;
            foreach (D2Class paClass in model.d2Components.Values)
            {
                if (paClass.isGenerated) counter++;
            }
            return counter;
        }

        //iterate through packages and classes
        private bool GeneratePackage(D2Package package)
        {
            // depth first: this package's classes, then its subpackages, then one progress step. A
            // class is generated here only when it is selected, not yet generated, and its package
            // name equals this package's name.
            foreach (D2Class paClass in package.classes)
            {
                if (paClass.generate)
                {
                    if (!paClass.isGenerated && paClass.package.name == package.name)
                    {
                        // components get a complexType; external components are only flagged,
                        // since their type lives in their external schema.
                        if (paClass is D2Component)
                        {
                            if (!this.GenerateD2Component((D2Component)paClass, package.Namespace))
                                return false;
                        }
                        if (paClass is D2ExternalComponent)
                        {
                            this.GenerateD2ExternalComponent((D2ExternalComponent)paClass, package.Namespace.file);
                        }
                    }
                }
            }

            foreach (D2Package paPackage in package.packages)
            {
                if (!this.GeneratePackage(paPackage))
                    return false;
            }
            // for example, with max 4, the first finished package reports (int)(1/4*100) = 25.
            step++;
            this.doProgress((int)((float)step / (float)max * 100), state.conversion);
            return true;
        }

        /// <summary>
        /// Handles the generation of ExternalComponents: they are defined in their external schema
        /// </summary>
        /// <param name="d2Comp">d2component which should be transformed</param>
        /// <returns>boolean if the generation fails</returns>
        private bool GenerateD2ExternalComponent(D2ExternalComponent d2Comp, XmlDocument xTDoc)
        {
            // nothing is written; the flag only stops later passes from handling the component
            // again.
            d2Comp.isGenerated = true;
            return true;
        }

        /// <summary>
        /// writes the component's complexType into ns. The order is: flag, optional root element,
        /// type shell, optional extension of the superclass, attribute elements sorted, then
        /// association and extension elements sorted and appended after, then xs:attributes, id and
        /// version, and for root components the version attributes. Returns false if nested
        /// generation or a sequence fails; exceptions are logged, shown and give false.
        /// </summary>
        private bool GenerateD2Component(D2Component d2Comp, Namespace ns)
        {
            ArrayList orderSeq, orderAttributes;
            XmlDocument xSchema = ns.file;
            try
            {
                //set first, so that associations back to this class do not generate it again
                d2Comp.isGenerated = true;
                orderSeq = new ArrayList();
                orderAttributes = new ArrayList();

                //the model root (or in XMI 1.1 the class with a rootElement) gives the root element
                if (d2Comp.rootElement != null)
                {
                    // the root element is declared in the root package's namespace, and its type
                    // reference may add an import of the component's namespace there.
                    Namespace rootNs = m_Umlmodel.rootPackage.Namespace;
                    XmlElement xRootElement = CreateXsElement(rootNs.file, "element", d2Comp.rootElement);
                    xRootElement.SetAttribute("type", CreateTypeElementForComponent(d2Comp, rootNs));
                    rootElements.Add(xRootElement);
                }

                //1. write type definition
                XmlElement xElement = CreateXsElement(xSchema, "complexType", d2Comp.name);
                // an abstract class yields an abstract complexType that can only be used through
                // derived types.
                if (d2Comp.isAbstract)
                    xElement.SetAttribute("abstract", "true");
                // appended before its content is built, so superclass and target types generated
                // on demand below come after it in the document.
                xSchema.DocumentElement.AppendChild(xElement);
                AddDocumentation(xElement, d2Comp.definition);

                XmlElement xContent = xElement;
                // level B extensions do not derive from their superclass in the schema; instead
                // they appear inside the superclass's extension type.
                if (d2Comp.SuperD2Component != null && d2Comp.extension != "levelb")
                {
                    D2Class d2Sub = m_Umlmodel.d2Components[d2Comp.SuperD2Component];
                    if (!d2Sub.isGenerated && d2Sub is D2Component)
                    {
                        if (!GenerateD2Component((D2Component)d2Sub, d2Sub.package.Namespace))
                            return false;
                    }
                    // the derived type's own content goes into the extension element instead of
                    // directly into the complexType.
                    XmlElement xComplexContent = CreateXsElement(xSchema, "complexContent", null);
                    xContent = CreateXsElement(xSchema, "extension", null);
                    xContent.SetAttribute("base", CreateTypeElementForComponent(d2Sub, ns));
                    xElement.AppendChild(xComplexContent).AppendChild(xContent);
                }
                XmlElement xSequence = CreateXsElement(xSchema, "sequence", null);
                xContent.AppendChild(xSequence);

                // attribute elements are sorted and appended as one batch and association elements
                // as a second batch, so every attribute precedes every association whatever their
                // order numbers; for example, an attribute with order 5 still comes before a
                // relation with order 2.
                if (doElementRules(d2Comp, ns, orderSeq, orderAttributes) == -1)
                    return false;
                if (!createSequence(xSequence, orderSeq))
                    return false;

                // the elements already moved into the sequence are dropped from the list so it can
                // collect the associations.
                orderSeq.Clear();
                if (doAssociationRules(d2Comp, ns, orderSeq) == -1)
                    return false;

                // the extension element carries order 9999, so it sorts after associations with
                // lower order numbers.
                CreateExtensionElement(d2Comp, ns, orderSeq);
                if (!CreateExtensionType(d2Comp, ns))
                    return false;

                if (!createSequence(xSequence, orderSeq))
                    return false;

                // attribute declarations follow the sequence, as XML Schema requires attributes
                // after the content model.
                foreach (XmlElement xAttribute in orderAttributes)
                {
                    xContent.AppendChild(xAttribute);
                }
                // id and version come after the modelled attributes; CheckAndCreateID skips them
                // where a superclass already adds them.
                CheckAndCreateID(d2Comp, xContent);
                if (d2Comp.rootElement != null)
                {
                    CreateVersionAndExtensionAttributes(d2Comp, xContent);
                }
                return true;
            }
            catch (Exception e)
            {
                m_log.write("an error occured while transforming the classes. " + e.Message, logLevel.Error);
                dialogService.ShowMessageBox
                    (
                        "An error occured while transforming the classes.",
                        "Conversion error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );

                return false;
            }
        }

        /// <summary>
        /// creates the wrapper type of a qualified association: the target and the qualifier as attribute
        /// </summary>
        private void doQualifierRules
            (
                D2Component d2Comp,
                D2Class target,
                D2Relation relation,
                Namespace ns,
                ref string relationName
            )
        {
            //1. Qualifier rule
            if (relation.role != "" && relation.role != null)
            {
                // with a role the wrapper type name is "_" plus the role with its first letter
                // uppercased; for example, role "items" gives "_Items".
                relationName = "_" + relation.role.Substring(0, 1).ToUpper() + relation.role.Substring(1);
            }
            else
            {
                // without a role, the name joins the class name, the capitalised qualifier and the
                // target name; for example, class Order, qualifier "pos" and target Line give
                // "_OrderPosLine".
                relationName = "_" + d2Comp.name + relation.qualifier.Substring(0, 1).ToUpper() + relation.qualifier.Substring(1) + target.name;
            }
            XmlDocument xSchema = ns.file;
            XmlElement qComplexType = CreateXsElement(xSchema, "complexType", relationName);
            // the wrapper holds one element for the target, named with Util.getLCC of the target
            // name.
            XmlElement refElem = CreateXsElement(xSchema, "element", Util.getLCC(target.name));
            refElem.SetAttribute("type", CreateTypeElementForComponent(target, ns));
            qComplexType.AppendChild(CreateXsElement(xSchema, "sequence", null)).AppendChild(refElem);

            // the qualifier becomes a required xs:int attribute of the wrapper.
            XmlElement qAttribute = CreateXsElement(xSchema, "attribute", relation.qualifier);
            qAttribute.SetAttribute("type", "xs:int");
            qAttribute.SetAttribute("use", "required");
            qComplexType.AppendChild(qAttribute);
            // the wrapper is written into the namespace of the class that owns the relation, which
            // is where the caller's prefix points.
            xSchema.DocumentElement.AppendChild(qComplexType);
        }

        /// <summary>
        /// the qualified name of a class for use in the schema of the namespace ns
        /// </summary>
        private string CreateTypeElementForComponent(D2Class target, Namespace ns)
        {
            string name = target.name;
            // an external component's schemaName overrides its model name, so the reference
            // matches the external schema.
            if (target is D2ExternalComponent && ((D2ExternalComponent)target).schemaName != null)
                name = ((D2ExternalComponent)target).schemaName;
            return GetQualifiedName(target.package.Namespace, name, ns);
        }

        /// <summary>
        /// the qualified name of a type for use in the schema of the namespace ns,
        /// an enumeration is used through its complex type
        /// </summary>
        private string CreateTypeElementForType(D2Type target, Namespace ns)
        {
            // an enumeration is referenced through its "_"-prefixed complex type, which carries
            // _extendedValue; attributes use the simple type directly instead.
            if (target is D2Enumeration)
                return GetQualifiedName(target.package.Namespace, "_" + target.name, ns);
            return GetQualifiedName(target.package.Namespace, GetTypeString(target), ns);
        }

        /// <summary>
        /// prefix:name of a type of namespace typeNs, imported into the schema of ns where needed
        /// </summary>
        private string GetQualifiedName(Namespace typeNs, string name, Namespace ns)
        {
            // besides building the name, this adds an import when the type lives in another
            // namespace, so imports appear only where they are used.
            if (typeNs != ns)
            {
                AddImport(ns, typeNs);
            }
            // for example, a type Address in a namespace with prefix cmn gives "cmn:Address".
            return typeNs.nsPrefix + ":" + name;
        }

        private void AddImport(Namespace ns, Namespace refNs)
        {
            XmlElement xRoot = ns.file.DocumentElement;
            string uri = refNs.namespacedef;
            string location = refNs.schemaFileName + ".xsd";
            // an external namespace is imported with its own URI and schema location instead of
            // its definition and generated file name.
            if (refNs.package is D2ExternalNamespace)
            {
                uri = ((D2ExternalNamespace)refNs.package).nameSpaceURI;
                location = ((D2ExternalNamespace)refNs.package).schemaLocation;
            }
            // a prefix already declared on the root means the import exists, so each namespace is
            // imported at most once per document.
            if (refNs == ns || xRoot.HasAttribute("xmlns:" + refNs.nsPrefix)) return;

            xRoot.SetAttribute("xmlns:" + refNs.nsPrefix, uri);
            XmlElement xImport = CreateXsElement(ns.file, "import", null);
            xImport.SetAttribute("namespace", uri);
            xImport.SetAttribute("schemaLocation", location);
            // keeps all imports together at the start of the schema, each new one after the last.
            InsertAfterImports(xImport);
        }

        /// <summary>
        /// places the element after the imports of its schema, at its start where it has none
        /// </summary>
        private void InsertAfterImports(XmlElement xElement)
        {
            // works on whichever document owns the element, so root elements land in their own
            // schema.
            XmlElement xRoot = xElement.OwnerDocument.DocumentElement;
            XmlNode xLastImport = null;
            foreach (XmlNode xNode in xRoot.ChildNodes)
            {
                if (xNode.LocalName == "import") xLastImport = xNode;
            }
            // with no import yet, a null reference makes InsertAfter put the element first among
            // the children.
            xRoot.InsertAfter(xElement, xLastImport);
        }

        private XmlElement CreateXsElement(XmlDocument xSchema, string localName, string name)
        {
            XmlElement xElement = xSchema.CreateElement("xs", localName, XS);
            if (name != null)
                xElement.SetAttribute("name", name);
            return xElement;
        }

        /// <summary>
        /// adds the definition as documentation when the schema is generated with definitions
        /// </summary>
        private void AddDocumentation(XmlElement xElement, string definition)
        {
            // empty or null definitions add nothing; the annotation is prepended because XML
            // Schema wants it as the first child.
            if (showComments && definition != null && definition != "")
            {
                XmlElement xDocumentation = CreateXsElement(xElement.OwnerDocument, "documentation", null);
                xDocumentation.InnerText = definition;
                xElement.PrependChild(CreateXsElement(xElement.OwnerDocument, "annotation", null)).AppendChild(xDocumentation);
            }
        }

        /// <summary>
        /// sets minOccurs and maxOccurs from the multiplicity, a new multiplicity where it is set
        /// </summary>
        private void SetOccurs(XmlElement xElement, int lowerBound, int upperBound, bool upperBoundUnlimited, int newLowerBound, int newUpperBound)
        {
            // new bounds override the model; a new upper bound also ends an unlimited bound. For
            // example, a model of 0..* with a new upper bound of 3 gives minOccurs="0"
            // maxOccurs="3".
            if (newLowerBound > -1)
                lowerBound = newLowerBound;
            if (newUpperBound > -1)
            {
                upperBound = newUpperBound;
                upperBoundUnlimited = false;
            }
            // the schema default of 1 is left out, so a plain 1..1 element carries neither
            // attribute.
            if (lowerBound != 1)
                xElement.SetAttribute("minOccurs", lowerBound.ToString());
            if (upperBoundUnlimited)
                xElement.SetAttribute("maxOccurs", "unbounded");
            else if (upperBound != 1)
                xElement.SetAttribute("maxOccurs", upperBound.ToString());
        }

        /// <summary>
        /// returns the number of association elements created, or -1 when generating a target
        /// fails; an unresolvable target is skipped with a warning.
        /// </summary>
        private int doAssociationRules(D2Component d2Comp, Namespace ns, ArrayList orderSeq)
        {
            string message;
            int createdElements = 0;
            order columnTO;

            //Iterate through the relations and create
            //neccessary elements to reference
            //the target type
            foreach (D2Relation relation in d2Comp.relations)
            {
                //if relation.generate is false, the targetClass is not selected in the selection feature
                if (!relation.generate) continue;

                D2Class target = null;
                m_Umlmodel.d2Components.TryGetValue(relation.target, out target);
                if (target == null)
                {
                    message = "an Association relating class '" + d2Comp.name + "'";
                    message += " could not be resolved!";
                    m_log.write(message, logLevel.Warning);
                    continue;
                }

                //generate classes that are missing
                if (!target.isGenerated && target is D2Component)
                {
                    if (!GenerateD2Component((D2Component)target, target.package.Namespace))
                        return -1;
                }

                createdElements++;
                //has to be an uml association so it must have a role definition, else a composition
                XmlElement xElement;
                // the element is named after the role if there is one, else after the target
                // class.
                if (relation.role != null)
                    xElement = CreateXsElement(ns.file, "element", Util.getLCC(relation.role));
                else
                    xElement = CreateXsElement(ns.file, "element", Util.getLCC(target.name));
                AddDocumentation(xElement, relation.definition);

                //check for qualifier
                //"Under Qualifier" should create new type and reference into the type and the alias
                if (relation.qualifier != null && relation.qualifier != "")
                {
                    string tn = "";
                    doQualifierRules(d2Comp, target, relation, ns, ref tn);
                    xElement.SetAttribute("type", ns.nsPrefix + ":" + tn);
                    xElement.SetAttribute("minOccurs", "0");
                    xElement.SetAttribute("maxOccurs", "unbounded");
                }
                else
                {
                    xElement.SetAttribute("type", CreateTypeElementForComponent(target, ns));
                    SetOccurs(xElement, relation.lowerBound, relation.upperBound, relation.upperBoundUnlimited, relation.newLowerBound, relation.newUpperBound);
                }

                // Add sequence element to order container
                columnTO = new order();
                // the relation's order number decides its place when createSequence sorts the
                // batch.
                columnTO.nr = relation.order;
                columnTO.cElem = xElement;
                orderSeq.Add(columnTO);
            }
            return createdElements;
        }

        private D2Type CreateReferenceType(D2Attribute d2Attribute, D2Type d2RefType, SortedList<string, D2Type> createdTypes)
        {
            D2Type newType = null;
            Namespace ns = d2Attribute.Component.package.Namespace;
            // the wrapper name is "_" plus the target class without its prefix plus the base type
            // name; for example, targetClass "abc:Person" with Reference gives "_PersonReference".
            string name = "_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
            string schemaFullRef = ns.nsPrefix + ":" + name;

            //.first check if the needed type was already created.
            if (!createdTypes.ContainsKey(schemaFullRef))
            {
                // the base type is generated first so the extension base exists.
                if (!d2RefType.isGenerated)
                {
                    doTypeRules(d2RefType, d2RefType.package.Namespace);
                }

                XmlDocument xSchema = ns.file;
                XmlElement refType = CreateXsElement(xSchema, "complexType", name);
                // a base built from a schema include is a complexType, so it needs complexContent;
                // other bases are simple types.
                bool complexBase = d2RefType is D2DataType && ((D2DataType)d2RefType).schemaTypeInclude != null;
                XmlElement xExtension = CreateXsElement(xSchema, "extension", null);
                xExtension.SetAttribute("base", CreateTypeElementForType(d2RefType, ns));
                refType.AppendChild(CreateXsElement(xSchema, complexBase ? "complexContent" : "simpleContent", null)).AppendChild(xExtension);

                // the fixed attribute pins the referenced class, prefix included, in every
                // instance.
                XmlElement targetClass = CreateXsElement(xSchema, "attribute", "targetClass");
                targetClass.SetAttribute("type", "xs:string");
                targetClass.SetAttribute("use", "required");
                targetClass.SetAttribute("fixed", d2Attribute.targetClass);
                xExtension.AppendChild(targetClass);
                xSchema.DocumentElement.AppendChild(refType);

                //adding new reference Type to List
                newType = new D2Type();
                newType.name = name;
                newType.package = d2Attribute.Component.package;
                newType.isGenerated = true;
                createdTypes.Add(schemaFullRef, newType);
            }
            else
            {
                //get created reference type from list
                newType = createdTypes[schemaFullRef];
            }
            return newType;
        }

        private string GetNameWithoutPrefix(string instr)
        {
            // drops everything up to and including the first colon; without a colon IndexOf gives
            // -1, so Remove(0, 0) keeps the whole string.
            return instr.Remove(0, instr.IndexOf(":") + 1);
        }

        private string GetTypeString(D2Type d2Type)
        {
            //needed to preserve name of typedef in external data types (e.g. MultiLingualString)
            if (d2Type is D2ExternalType && ((D2ExternalType)d2Type).schemaName != null)
                return ((D2ExternalType)d2Type).schemaName;
            return d2Type.name;
        }

        /// <summary>
        /// Appends the schema elements for the Attributes to the order container,
        /// the attributes with tagged value attribute = yes to the attribute list
        /// </summary>
        /// <param name="d2Comp">the component containing the rules to check</param>
        /// <param name="ns">the namespace of the schema which should receive the elements</param>
        /// <returns>number of attributes, -1 on failure</returns>
        private int doElementRules(D2Component d2Comp, Namespace ns, ArrayList orderSeq, ArrayList orderAttributes)
        {
            order columnTO;

            // the count returned at the end includes attributes skipped as unselected.
            foreach (D2Attribute attr in d2Comp.attributes)
            {
                //if attr.generate is false, the typespecifier is not selected in the selection feature
                if (!attr.generate) continue;

                // a schemaName overrides the model name in the schema.
                string name = attr.schemaName != null ? attr.schemaName : attr.name;
                XmlElement xElement = CreateXsElement(ns.file, attr.attribute ? "attribute" : "element", name);
                AddDocumentation(xElement, attr.definition);

                D2Type refType = null;
                // when the type is missing or unknown, the declaration stays without a type
                // attribute and only a warning is logged.
                if (attr.type != null && m_Umlmodel.d2Types.TryGetValue(attr.type, out refType))
                {
                    // only references with a targetClass get a wrapper type; other Reference
                    // attributes are typed like any other type.
                    if (attr.targetClass != null && (refType.name == "VersionedReference" || refType.name == "Reference"))
                    {
                        if (refType.name == "VersionedReference")
                            refType = CreateReferenceType(attr, refType, versionedReferencesList);
                        else
                            refType = CreateReferenceType(attr, refType, referencesList);
                        xElement.SetAttribute("type", GetQualifiedName(refType.package.Namespace, refType.name, ns));
                    }
                    else
                    {
                        if (!refType.isGenerated)
                        {
                            doTypeRules(refType, refType.package.Namespace);
                        }
                        //an attribute has a simple type: the enumeration itself
                        if (attr.attribute && refType is D2Enumeration)
                            xElement.SetAttribute("type", GetQualifiedName(refType.package.Namespace, refType.name, ns));
                        else
                            xElement.SetAttribute("type", CreateTypeElementForType(refType, ns));
                    }
                }
                else
                {
                    m_log.write("the type of the element '" + attr.name + "' in class '" + d2Comp.name + "' was not found.", logLevel.Warning);
                }

                // the new lower bound wins when set; for example, model 0 with new 1 makes the
                // attribute required.
                int lowerBound = attr.newLowerBound > -1 ? attr.newLowerBound : attr.lowerBound;
                if (attr.attribute)
                {
                    if (lowerBound > 0)
                        xElement.SetAttribute("use", "required");
                    // attributes are collected separately and appended after the sequence by the
                    // caller, so they skip the order sorting.
                    orderAttributes.Add(xElement);
                    continue;
                }
                SetOccurs(xElement, attr.lowerBound, attr.upperBound, attr.upperBoundUnlimited, attr.newLowerBound, attr.newUpperBound);

                columnTO = new order();
                columnTO.nr = attr.order;
                columnTO.cElem = xElement;
                orderSeq.Add(columnTO);
            }

            return d2Comp.attributes.Count;
        }

        /// <summary>
        /// Main switch for validation rules/ type Transformation methods
        /// </summary>
        /// <param name="d2Type">the type to check</param>
        /// <param name="ns">the namespace of the schema document to write in</param>
        private void doTypeRules(D2Type d2Type, Namespace ns)
        {
            // only enumerations and data types produce output; any other type kind is left
            // unwritten.
            if (d2Type is D2Enumeration)
            {
                doEnumRules((D2Enumeration)d2Type, ns);
            }
            if (d2Type is D2DataType)
            {
                doDataTypeRules((D2DataType)d2Type, ns);
            }
        }

        /// <summary>
        /// the enumeration as simple type of its literals, and the complex type with the extended value
        /// </summary>
        private bool doEnumRules(D2Enumeration d2Enum, Namespace ns)
        {
            // flagged first so another reference to the enumeration does not write it twice.
            d2Enum.isGenerated = true;
            XmlDocument xSchema = ns.file;
            XmlElement xSimpleType = CreateXsElement(xSchema, "simpleType", d2Enum.name);
            AddDocumentation(xSimpleType, d2Enum.definition);
            XmlElement xRestriction = CreateXsElement(xSchema, "restriction", null);
            xRestriction.SetAttribute("base", "xs:string");
            xSimpleType.AppendChild(xRestriction);

            foreach (D2Litteral litteral in d2Enum.d2Litteral)
            {
                if (litteral.generate)
                {
                    XmlElement xEnum = CreateXsElement(xSchema, "enumeration", null);
                    xEnum.SetAttribute("value", litteral.name);
                    AddDocumentation(xEnum, litteral.definition);
                    xRestriction.AppendChild(xEnum);
                }
            }
            // "_extended" is always allowed; the complex type's _extendedValue then holds the
            // actual value.
            XmlElement xExtended = CreateXsElement(xSchema, "enumeration", null);
            xExtended.SetAttribute("value", "_extended");
            xRestriction.AppendChild(xExtended);
            xSchema.DocumentElement.AppendChild(xSimpleType);

            // the complex wrapper is written right after the simple type, and
            // CreateTypeElementForType refers to it.
            CreateEnumComplexType(d2Enum, ns);
            return true;
        }

        private bool CreateEnumComplexType(D2Enumeration d2Enum, Namespace ns)
        {
            XmlDocument xSchema = ns.file;
            XmlElement xComplexType = CreateXsElement(xSchema, "complexType", "_" + d2Enum.name);
            XmlElement xExtension = CreateXsElement(xSchema, "extension", null);
            xExtension.SetAttribute("base", ns.nsPrefix + ":" + d2Enum.name);
            xComplexType.AppendChild(CreateXsElement(xSchema, "simpleContent", null)).AppendChild(xExtension);

            XmlElement xExtendedValue = CreateXsElement(xSchema, "attribute", "_extendedValue");
            // an extended enumeration restricts _extendedValue to the literals of its extending
            // children; otherwise any string is allowed.
            if (d2Enum.isExtended)
                xExtendedValue.SetAttribute("type", ns.nsPrefix + ":" + CreateExtendedEnumType(ns, d2Enum));
            else
                xExtendedValue.SetAttribute("type", "xs:string");
            xExtension.AppendChild(xExtendedValue);
            xSchema.DocumentElement.AppendChild(xComplexType);
            return true;
        }

        /// <summary>
        /// checks whether the data type should be  for schema include or data type
        /// </summary>
        private bool doDataTypeRules(D2DataType d2DataType, Namespace ns)
        {
            try
            {
                // set before the work, so an exception below leaves the type flagged and it is not
                // tried again.
                d2DataType.isGenerated = true;
                XmlDocument xSchema = ns.file;
                //LevelA constraint - switch type & correct DataType could be moved to constraints section later on
                if (d2DataType.schemaTypeInclude != null)
                {
                    // include types become complexTypes built from the include name, not simple
                    // restrictions.
                    CreateSchemaIncludeTypes(ns, d2DataType);
                    return true;
                }

                XmlElement xSimpleType = CreateXsElement(xSchema, "simpleType", d2DataType.name);
                AddDocumentation(xSimpleType, d2DataType.definition);
                XmlElement xRestriction = CreateXsElement(xSchema, "restriction", null);

                // a schemaType starting with "<" is markup for the simpleType's content; the
                // restriction and the facets are then dropped.
                if (d2DataType.schemaType != null && d2DataType.schemaType.StartsWith("<"))
                {
                    //if the schemaType has a starting "<" it has been defined as the content of the simple type
                    AppendFragment(xSimpleType, d2DataType.schemaType, d2DataType.name);
                    xRestriction = null;
                }
                else if (d2DataType.schemaType != null)
                {
                    // otherwise the schemaType is a built-in type name; for example, "decimal"
                    // gives base xs:decimal.
                    xRestriction.SetAttribute("base", "xs:" + d2DataType.schemaType);
                }
                else if (d2DataType.superD2Type != null && m_Umlmodel.d2Types.ContainsKey(d2DataType.superD2Type))
                {
                    D2Type xDT = m_Umlmodel.d2Types[d2DataType.superD2Type];
                    if (!xDT.isGenerated)
                    {
                        // the parent data type is generated first, so the base exists when the
                        // restriction refers to it.
                        doTypeRules(xDT, xDT.package.Namespace);
                    }
                    xRestriction.SetAttribute("base", CreateTypeElementForType(xDT, ns));
                }
                else
                {
                    m_log.write("no standard data type for the derived data type '" + d2DataType.name + "' found!", logLevel.Warning);
                    xRestriction.SetAttribute("base", "xs:string");
                }

                if (xRestriction != null)
                {
                    xSimpleType.AppendChild(xRestriction);
                    // facets go into the restriction element, after its base is set.
                    if (d2DataType.facets != null)
                        AppendFragment(xRestriction, d2DataType.facets, d2DataType.name);
                }
                xSchema.DocumentElement.AppendChild(xSimpleType);
                return true;
            }
            catch (Exception e)
            {
                m_log.write("an error occured while transforming the data type '" + d2DataType.name + "'. " + e.Message, logLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// appends an XML Schema fragment of the model (e.g. facets like &lt;xs:maxLength value="1024"/&gt;)
        /// </summary>
        private void AppendFragment(XmlElement xParent, string fragment, string typeName)
        {
            try
            {
                XmlDocument xFragment = new XmlDocument();
                // the wrapper declares xs, so fragments written with the xs prefix parse; only
                // element children are copied, deep, into the target document.
                xFragment.LoadXml("<fragment xmlns:xs=\"" + XS + "\">" + fragment + "</fragment>");
                foreach (XmlNode xNode in xFragment.DocumentElement.ChildNodes)
                {
                    if (xNode is XmlElement)
                        xParent.AppendChild(xParent.OwnerDocument.ImportNode(xNode, true));
                }
            }
            catch (XmlException e)
            {
                // a fragment that does not parse adds nothing, and the type is still written
                // without it.
                m_log.write("the facets '" + fragment + "' of the data type '" + typeName + "' are no valid XML and are left out. " + e.Message, logLevel.Warning);
            }
        }

        /// <summary>
        /// Add Id-Attributes to all types that are identifiable, unless their base type has them
        /// </summary>
        private void CheckAndCreateID(D2Component d2Comp, XmlElement xContent)
        {
            // only identifiable classes get id and version attributes.
            if (!(d2Comp is D2Identifiable) && !(d2Comp is D2VersionedIdentifiable))
                return;

            // level B extensions do not derive from their superclass in the schema, so for them
            // the superclass chain is not checked.
            D2Class d2Super = d2Comp.extension != "levelb" ? d2Comp.SuperD2ComponentObject : null;
            while (d2Super != null)
            {
                // an identifiable ancestor already provides id and version through the schema
                // extension.
                if (d2Super is D2Identifiable || d2Super is D2VersionedIdentifiable)
                    return;
                d2Super = d2Super.SuperD2ComponentObject;
            }

            XmlElement xId = CreateXsElement(xContent.OwnerDocument, "attribute", "id");
            xId.SetAttribute("type", "xs:string");
            xId.SetAttribute("use", "required");
            xContent.AppendChild(xId);

            // versioned identifiables also get a required version next to the id.
            if (d2Comp is D2VersionedIdentifiable)
            {
                XmlElement xVersion = CreateXsElement(xContent.OwnerDocument, "attribute", "version");
                xVersion.SetAttribute("type", "xs:string");
                xVersion.SetAttribute("use", "required");
                xContent.AppendChild(xVersion);
            }
        }

        /// <summary>
        /// Creates the Sequence element and appends
        /// </summary>
        /// <param name="sequence">the sequence element</param>
        /// <param name="orderSeq">the order-container</param>
        private bool createSequence(XmlElement sequence, ArrayList orderSeq)
        {
            try
            {
                // sorts by ascending nr with pairwise swaps; for example, [3,1,2] becomes [1,3,2]
                // after the first pass and [1,2,3] after the second. Equal numbers keep no
                // guaranteed order.
                order tmp, tmp2;

                //bubblesort the order
                for (int i = 0; i < orderSeq.Count; i++)
                {
                    tmp = (order)orderSeq[i];
                    for (int j = i + 1; j < orderSeq.Count; j++)
                    {
                        tmp2 = (order)orderSeq[j];
                        if (tmp.nr > tmp2.nr)
                        {
                            orderSeq[i] = tmp2;
                            orderSeq[j] = tmp;
                            tmp = tmp2;
                        }
                    }
                }

                foreach (order column in orderSeq)
                {
                    // AppendChild moves each element into the sequence; an exception in the sort
                    // or here gives false.
                    sequence.AppendChild(column.cElem);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// create types according to include declaration
        /// </summary>
        /// <param name="ns">the namespace of the target schema document</param>
        /// <param name="d2Type">the d2DataType</param>
        private void CreateSchemaIncludeTypes(Namespace ns, D2DataType d2Type)
        {
            //in ouput schema, the version and extension will be represented by
            //unified CE_B schema => default
            //no special treatment necessary. Versioning and extensions are part of the type
            XmlDocument xSchema = ns.file;
            XmlElement newType = CreateXsElement(xSchema, "complexType", d2Type.name);
            AddDocumentation(newType, d2Type.definition);

            // the shape depends on the include file name: Reference gets a required id,
            // VersionedReference an id and a version, MultiLingualString a list of language-tagged
            // values, and any other include a plain string.
            switch (d2Type.schemaTypeInclude)
            {
                case "Reference.xsd":
                case "VersionedReference.xsd":
                    XmlElement xId = CreateXsElement(xSchema, "attribute", "id");
                    xId.SetAttribute("type", "xs:string");
                    xId.SetAttribute("use", "required");
                    newType.AppendChild(xId);
                    if (d2Type.schemaTypeInclude == "VersionedReference.xsd")
                    {
                        XmlElement xVersion = CreateXsElement(xSchema, "attribute", "version");
                        xVersion.SetAttribute("type", "xs:string");
                        xVersion.SetAttribute("use", "required");
                        newType.AppendChild(xVersion);
                    }
                    break;

                case "MultiLingualString.xsd":
                    // the value element refers to MultiLingualStringValue by this namespace's
                    // prefix, and that type is written into the same document below.
                    XmlElement xValue = CreateXsElement(xSchema, "element", "value");
                    xValue.SetAttribute("type", ns.nsPrefix + ":MultiLingualStringValue");
                    xValue.SetAttribute("maxOccurs", "unbounded");
                    XmlElement xValues = CreateXsElement(xSchema, "element", "values");
                    xValues.AppendChild(CreateXsElement(xSchema, "complexType", null)).AppendChild(CreateXsElement(xSchema, "sequence", null)).AppendChild(xValue);
                    newType.AppendChild(CreateXsElement(xSchema, "sequence", null)).AppendChild(xValues);

                    XmlElement mlsDataType = CreateXsElement(xSchema, "complexType", "MultiLingualStringValue");
                    XmlElement xExtension = CreateXsElement(xSchema, "extension", null);
                    xExtension.SetAttribute("base", "xs:string");
                    XmlElement xLang = CreateXsElement(xSchema, "attribute", "lang");
                    xLang.SetAttribute("type", "xs:language");
                    xLang.SetAttribute("use", "required");
                    mlsDataType.AppendChild(CreateXsElement(xSchema, "simpleContent", null)).AppendChild(xExtension).AppendChild(xLang);
                    xSchema.DocumentElement.AppendChild(mlsDataType);
                    break;

                default:
                    // replaces the complexType begun above with a simple string restriction; the
                    // first element is never appended.
                    newType = CreateXsElement(xSchema, "simpleType", d2Type.name);
                    AddDocumentation(newType, d2Type.definition);
                    XmlElement xRestriction = CreateXsElement(xSchema, "restriction", null);
                    xRestriction.SetAttribute("base", "xs:string");
                    newType.AppendChild(xRestriction);
                    break;
            }
            xSchema.DocumentElement.AppendChild(newType);
        }

        /// <summary>
        /// the element for the extensions of a class: the level B extension type of the class where
        /// it has level B extensions, the configured _ExtensionType where the class is no extension itself
        /// </summary>
        private void CreateExtensionElement(D2Component d2Component, Namespace ns, ArrayList orderSeq)
        {
            string typeName;
            // a class with level B extensions gets its own extension type, and a class that is not
            // an extension gets the shared _ExtensionType. An extension class without its own
            // extensions gets no element.
            if (GetLevelBExtensions(d2Component).Count > 0)
                typeName = ns.nsPrefix + ":_" + d2Component.name + "ExtensionType";
            else if (!d2Component.isExtension)
                typeName = GetQualifiedName(extensionTypeNs, "_ExtensionType", ns);
            else
                return;

            // for example, class Order gives an optional element named with "_", Util.getLCC of
            // "Order", then "Extension".
            XmlElement xExtElement = CreateXsElement(ns.file, "element", "_" + Util.getLCC(d2Component.name) + "Extension");
            xExtElement.SetAttribute("type", typeName);
            xExtElement.SetAttribute("minOccurs", "0");
            order columnTO = new order();
            // 9999 places the element after associations with lower order numbers in the sorted
            // batch.
            columnTO.nr = 9999;
            columnTO.cElem = xExtElement;
            orderSeq.Add(columnTO);
        }

        private List<D2Component> GetLevelBExtensions(D2Component d2Component)
        {
            List<D2Component> extensions = new List<D2Component>();
            // scans every component on each call; a match must extend this class, be a selected
            // extension, and be marked level B.
            foreach (D2Class child in m_Umlmodel.d2Components.Values)
            {
                D2Component childComp = child as D2Component;
                if (childComp != null && childComp.SuperD2Component == d2Component.ID
                    && childComp.isExtension && childComp.extension == "levelb" && childComp.generate)
                {
                    extensions.Add(childComp);
                }
            }
            return extensions;
        }

        private string CreateExtendedEnumType(Namespace ns, D2Enumeration d2Enum)
        {
            // collects the selected literals of every extending enumeration; unlike the base
            // enumeration, no "_extended" value is added.
            string name = "_" + d2Enum.name + "ExtensionType";
            XmlDocument xSchema = ns.file;
            XmlElement xSimpleType = CreateXsElement(xSchema, "simpleType", name);
            XmlElement xRestriction = CreateXsElement(xSchema, "restriction", null);
            xRestriction.SetAttribute("base", "xs:string");
            xSimpleType.AppendChild(xRestriction);

            foreach (D2Enumeration d2EnumExt in d2Enum.extendedChildren)
            {
                foreach (D2Litteral litteral in d2EnumExt.d2Litteral)
                {
                    if (litteral.generate)
                    {
                        XmlElement xEnum = CreateXsElement(xSchema, "enumeration", null);
                        xEnum.SetAttribute("value", litteral.name);
                        AddDocumentation(xEnum, litteral.definition);
                        xRestriction.AppendChild(xEnum);
                    }
                }
                // flagged so the extending enumerations are not also written as enumerations of
                // their own.
                d2EnumExt.isGenerated = true;
            }
            xSchema.DocumentElement.AppendChild(xSimpleType);
            return name;
        }

        /// <summary>
        /// the type of the level B extensions of a class
        /// </summary>
        private bool CreateExtensionType(D2Component d2Component, Namespace ns)
        {
            // must yield the same list as in CreateExtensionElement, so the element is only typed
            // by this name when the type is written.
            List<D2Component> extensions = GetLevelBExtensions(d2Component);
            if (extensions.Count == 0) return true;

            XmlDocument xSchema = ns.file;
            XmlElement xExtType = CreateXsElement(xSchema, "complexType", "_" + d2Component.name + "ExtensionType");
            XmlElement xExtSeq = CreateXsElement(xSchema, "sequence", null);
            xExtType.AppendChild(xExtSeq);
            foreach (D2Component childComp in extensions)
            {
                if (!childComp.isGenerated)
                {
                    // each extension is generated first so the element can refer to its type.
                    if (!GenerateD2Component(childComp, childComp.package.Namespace))
                        return false;
                }
                XmlElement childRef = CreateXsElement(xSchema, "element", Util.getLCC(childComp.name));
                childRef.SetAttribute("type", CreateTypeElementForComponent(childComp, ns));
                childRef.SetAttribute("minOccurs", "0");
                xExtSeq.AppendChild(childRef);
            }
            xSchema.DocumentElement.AppendChild(xExtType);
            return true;
        }

        /// <summary>
        /// the version, model base version, extension and profile of the model as attributes of the model root
        /// </summary>
        private void CreateVersionAndExtensionAttributes(D2Component d2Comp, XmlElement xContent)
        {
            D2ModelRoot d2Root = d2Comp as D2ModelRoot;
            // six rows of name and value; the last three have values only for a model root.
            string[,] values = new string[,]
            {
                { "modelBaseVersion", d2Comp.modelBaseVersion },
                { "extensionName", d2Comp.extensionName },
                { "extensionVersion", d2Comp.extensionVersion },
                { "version", d2Root != null ? d2Root.version : null },
                { "profileName", d2Root != null ? d2Root.profileName : null },
                { "profileVersion", d2Root != null ? d2Root.profileVersion : null }
            };
            for (int i = 0; i < values.GetLength(0); i++)
            {
                XmlElement xAttribute = CreateXsElement(xContent.OwnerDocument, "attribute", values[i, 0]);
                xAttribute.SetAttribute("type", "xs:string");
                // modelBaseVersion is always required and fixed when known; the other rows get a
                // default only when they have a value. For example, an empty modelBaseVersion
                // gives a required attribute without fixed.
                if (i == 0)
                {
                    xAttribute.SetAttribute("use", "required");
                    if (!String.IsNullOrEmpty(values[i, 1]))
                        xAttribute.SetAttribute("fixed", values[i, 1]);
                }
                else if (!String.IsNullOrEmpty(values[i, 1]))
                {
                    xAttribute.SetAttribute("default", values[i, 1]);
                }
                xContent.AppendChild(xAttribute);
            }
        }

        private void doProgress(int percent, state flag)
        {
            // raised only when an observer is subscribed.
            if (RuleSetProgressBarChangedEvent != null)
                RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
        }
    }
}
