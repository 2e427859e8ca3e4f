/*
 * Converts a UML model of namespaces, packages, components, types and relations into one JSON
 * Schema draft-04 document per namespace, and writes each document to a .json file under the
 * target path. GenerateSchema first gives every namespace an empty schema with a definitions
 * object. It then walks the package tree from rootPackage, and each selected component becomes a
 * definition whose properties come from its attributes and relations. Referenced components,
 * enumerations and data types are generated on demand into their own namespace's definitions, and
 * isGenerated flags stop them being produced twice. References across files are strings of the
 * form schemaFileName.json#/definitions/name, and wrapper definitions carry a leading underscore.
 * When the walk ends, each namespace's definitions are sorted by name and written out, while a
 * progress event reports the share of packages finished.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace D2_Conversion
{
    /// <summary>
    /// Configured through its properties before GenerateSchema runs. Umlmodel, Log and TargetPath
    /// are dereferenced during generation, and showComments and selectionFeature change what is
    /// produced.
    /// </summary>
    public class JsonSchemaGenerationManager
    {
        /// <summary>
        /// Signature of RuleSetProgressBarChangedEvent. doProgress passes this manager as sender,
        /// with the percentage and the state flag wrapped in RuleSetEventArgs.
        /// </summary>
        public delegate void progressAction(object sender, RuleSetEventArgs e);

        /// <summary>
        /// step counts the packages GeneratePackage has finished, and max is set to the model's
        /// package count; their ratio gives the percentage sent to doProgress.
        /// </summary>
        private int step = 0;
        private int max = 0;

        private Logging m_log;
        private UmlModel m_Umlmodel;
        private string m_targetNamespace;
        private string m_targetPath;
        /// <summary>
        /// Holds one JSchema per namespace, added in the order of m_Umlmodel.namespaces.Values.
        /// GetJsonDocFromNamespace indexes it by a namespace's position in that sorted list, so the
        /// two must stay in step.
        /// </summary>
        private ArrayList xDocList = new ArrayList();
        private ArrayList nsList;
        /// <summary>
        /// Namespace whose definitions hold the shared _ExtensionType. CreateExtensionElement
        /// refers to it for components that have no level-b extension children.
        /// </summary>
        private Namespace extensionTypeNs;
        private ArrayList packages;

        /// <summary>
        /// When true, model names and definitions are kept as titles and descriptions. When false,
        /// most of those assignments are skipped, and createSequence clears property titles once it
        /// has used them as keys.
        /// </summary>
        public bool showComments = false;

        //for observers
        public event progressAction RuleSetProgressBarChangedEvent;

        private bool holdOnError;

        /// <summary>
        /// Caches of the reference definitions built by CreateReferenceType and
        /// CreateVersionedReferenceType, keyed by namespace prefix plus definition name, so each
        /// one is added to its definitions object only once.
        /// </summary>
        private SortedList<string, D2Type> referencesList = new SortedList<string, D2Type>();
        private SortedList<string, D2Type> versionedReferencesList = new SortedList<string, D2Type>();
        private List<XmlElement> rootElements = new List<XmlElement>();

        /// <summary>
        /// When true, GenerateSchema skips AddUnusedTypes. Attributes, relations and components
        /// whose generate flag is false are left out either way.
        /// </summary>
        public bool selectionFeature;

        private IDialogService dialogService;
        /// <summary>
        /// Supplies ExtensionTypeNamespace, the package name matched in GenerateSchema to pick
        /// extensionTypeNs.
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

        /// <summary>
        /// Only stores the collaborators. Umlmodel, Log and TargetPath are set through properties
        /// and must be assigned before GenerateSchema, which uses all three.
        /// </summary>
        public JsonSchemaGenerationManager(IDialogService dialogService, Configuration config) 
        {
            this.dialogService = dialogService;
            this.config = config;
        }
       

        /// <summary>
        /// Runs the conversion in three phases: create an empty schema for each namespace, generate
        /// definitions by walking the packages from rootPackage, then sort and write each non-empty
        /// schema file. Returns false when package generation reports a failure, in which case no
        /// files are written. Any exception that escapes is logged and shown in a message box, and
        /// false is returned as well.
        /// </summary>
        public bool GenerateSchema()
        {
            
            bool bErrorOccured = false;

            try
            {
                //Create single schema document for each namespace
                if (xDocList.Count > 0)
                    xDocList.Clear();
                // Each namespace gets a fresh JSchema, stored both on the namespace as jsonFile
                // and in xDocList at the same index it has in namespaces.Values.
                foreach (Namespace x in m_Umlmodel.namespaces.Values)
                {

                    JSchema xTDoc = new JSchema();
                    x.jsonFile = xTDoc;
                    xDocList.Add(xTDoc);

                    //extension type instance must be created to add nessessary namespace
                    if (x.package.name == config.ExtensionTypeNamespace) extensionTypeNs = x;
                }

                // If no namespace's package name matches the configured one, the first namespace
                // in sorted order hosts _ExtensionType. An empty model makes Values[0] throw, and
                // the outer catch reports that.
                if(extensionTypeNs == null)
                {
                    extensionTypeNs = m_Umlmodel.namespaces.Values[0];
                    m_log.write("Could not map or find configured namespace for ExtensionType. First Namespace will be used ", logLevel.Warning);
                }

                packages = new ArrayList();
                foreach (Namespace ns in m_Umlmodel.namespaces.Values)
                {
                    JSchema xSchema = ns.jsonFile;
                    m_log.write("creation of json Schema file for namespace " + ns.namespacedef, logLevel.Debug);

     

                        //create empty definitions object
                        JObject xList = new JObject();
                        // Every schema declares draft-04 and starts with an empty definitions
                        // object. The generators below look up this same object through
                        // ExtensionData["definitions"] and add their entries to it by name.
                        xSchema.ExtensionData.Add("$schema", "http://json-schema.org/draft-04/schema#");
                        xSchema.ExtensionData.Add("definitions", xList);

                        // _ExtensionType is an open object placeholder. Components with no level-b
                        // extension get a property that refers to it (see CreateExtensionElement).
                        if (ns == extensionTypeNs)
                        {
                            JSchema extType = new JSchema();
                            extType.Title = "_ExtensionType";
                            extType.Type = JSchemaType.Object;
                            extType.AllowAdditionalItems = true;
                            xList.Add(extType.Title, extType);

                        }
                    

                }



                // Progress is the share of packages completed. If every package in the model is
                // reached from rootPackage, a model with 4 packages reports 25, 50, 75 and finally
                // 100.
                max = m_Umlmodel.packages.Count;
                //Generation process starts here
                bErrorOccured = !GeneratePackage(m_Umlmodel.rootPackage);
                // Generation stops at the first component that fails, and none of the schema files
                // are written in that case.
                if (bErrorOccured)
                    return false;

                // AddUnusedTypes runs only when the selection feature is off.
                if (!selectionFeature)
                {
                //Add unused Types to Model
                //can't be done in rootPackage.GeneratePackage because unused Types might not have a package
                AddUnusedTypes(m_Umlmodel);
                }
           
                m_log.write("Json Schema output path " + m_targetPath, logLevel.Debug);
                // Writes one file per namespace, named schemaFileName plus .json inside
                // m_targetPath. A namespace with no definitions is skipped unless its prefix is
                // d2, so the d2 file is written even when it is empty.
                foreach (Namespace ns in m_Umlmodel.namespaces.Values)
                {
                    string sTargetPath = m_targetPath;
                    JSchema xdoc = ns.jsonFile;

                    // Path.Combine takes care of the separator; with target path "out" and
                    // schemaFileName "base" the file is out/base.json on Windows.
                    sTargetPath = Path.Combine(sTargetPath, ns.schemaFileName + ".json");

                    //check if schema contains one or more components
                    JObject xLi = (JObject)xdoc.ExtensionData["definitions"];
                    if (!xLi.HasValues && ns.nsPrefix != "d2")
                     {
                    }
                    else
                    {

                        //sort definitions alphabetically
                        IEnumerable<KeyValuePair<string, JToken>> sortedDefinitions = from KeyValuePair<string, JToken> p in xLi
                                                                                let key = p.Key
                                                                                orderby key
                                                                                select p;

                        // The definitions are re-added in key order into a new object that
                        // replaces the old one, so each file lists its definitions alphabetically.
                        // The orderby on string keys uses the default comparer, which is
                        // culture-aware.
                        JObject instance2 = new JObject();

                        foreach (KeyValuePair<string, JToken> elem in sortedDefinitions)
                        {
                            var schemaElem = (JSchema)elem.Value;
                            instance2.Add(elem.Key, schemaElem);
                        }

                        xdoc.ExtensionData["definitions"] = instance2;
                        
                        File.WriteAllText(sTargetPath, xdoc.ToString());

                        // write Json to file
                        using (StreamWriter file = File.CreateText(sTargetPath))
                        using (JsonTextWriter writer = new JsonTextWriter(file))
                            {
                                writer.Formatting =  Newtonsoft.Json.Formatting.Indented;
                                
                                // WriteTo serializes the schema with its ExtensionData, so
                                // $schema, the sorted definitions and any top-level $ref set for a
                                // model root are all written.
                                xdoc.WriteTo(writer);
                            
                            }


                        

                    }
                }
                

                // Counting generated classes only feeds a debug log entry. A failure here is
                // logged at debug level and does not change the result.
                try
                {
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
                // Reached for any exception during setup, generation or writing. Files written
                // before the failure stay on disk.
                m_log.write("error while creating the Json Schema documents. " + e.Message, logLevel.Error);
                dialogService.ShowMessageBox
                    (
                        "Error while creating the Json Schema documents. Conversion cancelled",
                        "Error Json Schema documents",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );

                return false;
            }
            return true;
        }

        private void AddUnusedTypes(UmlModel umlmodel)
        {
            foreach (D2Type paType in umlmodel.d2Types.Values)
            {
                if (!paType.isGenerated && paType.package.generate)
                {
                }
            }
        }


        /// <summary>
        /// Counts components whose isGenerated flag is set. That includes those reached by the
        /// package walk and those generated on demand through relations or inheritance.
        /// </summary>
        private int CalculateNumberOfGeneratedClasses(UmlModel model)
        {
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
            // Depth-first walk. Components of this package go into this package's namespace
            // schema, child packages are then visited recursively, and the progress step for this
            // package is counted only after all of its children have finished.
            JSchema xSchema = package.Namespace.jsonFile;

                foreach (D2Class paClass in package.classes)
                {
                    if (paClass.generate)
                    {
                        // Skips components that were already produced on demand by an earlier
                        // relation or by inheritance. It also skips listed components whose
                        // package name differs from this package, which are produced when their
                        // own package is walked. Only D2Component instances produce output here.
                        if (!paClass.isGenerated && paClass.package.name == package.name)
                        {
                            if (paClass is D2Component)
                            {
                                JObject defInstance =(JObject)xSchema.ExtensionData["definitions"];

                                // The definitions of this package's namespace are passed, so the
                                // component lands in its own namespace's file.
                                if (!this.GenerateD2Component((D2Component)paClass, defInstance))
                                    return false;
                            }
                        }
                    }
                }
            
            foreach (D2Package paPackage in package.packages)
            {
                // A failure anywhere below ends the walk at once, and the remaining packages are
                // not visited.
                if (!this.GeneratePackage(paPackage))
                    return false;
            }
            // Example: with max 8, finishing the second package gives 2/8*100 = 25.0, which is
            // truncated to 25.
            step++;
            this.doProgress((int)((float)step / (float)max * 100), state.conversion);
            return true; ;
        }

        /// <summary>
        /// Handles the generation of ExternalComponents
        /// </summary>
        /// <param name="d2Comp">d2component which should be transformed</param>
        /// <returns>boolean if the generation fails</returns>        
        private bool GenerateD2ExternalComponent(D2ExternalComponent d2Comp, XmlDocument xTDoc)
        {


            try
            {

                // Only sets isGenerated; nothing is added to xTDoc.
                d2Comp.isGenerated = true;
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
        /// Builds the definition for one component in xList and, recursively, everything it needs
        /// first: its super component, its attribute types and its relation targets. It returns
        /// false on failure, and exceptions are logged and shown in the catch below.
        /// </summary>
        private bool GenerateD2Component(D2Component d2Comp, JObject xList)
        {
            ArrayList orderSeq, orderAttributes;
            int bCount = 0;
            int indent = 0;
            try
            {
                //1. write type definition
                orderSeq = new ArrayList();
                orderAttributes = new ArrayList();

                // A model root also shapes the top level of the root package's schema document,
                // whichever package the root itself is in. Its title becomes rootElement and extra
                // properties are forbidden. A top-level $ref points either to the _Name wrapper,
                // when the root has subclasses, or to the component's own definition.
                if (d2Comp is D2ModelRoot)
                {
                    JSchema xTDoc = GetJsonDocFromNamespace(m_Umlmodel.rootPackage.Namespace);
                    xTDoc.Title = ((D2ModelRoot)d2Comp).rootElement;
                    xTDoc.Type = JSchemaType.Object;
                    xTDoc.AllowAdditionalProperties = false;




                    


                    
                    if (d2Comp.SuperD2ComponentChildren.Count > 0)
                    {
                        // Example: a root named Model in the namespace file base gives
                        // base.json#/definitions/_Model.
                        string wrapperName = d2Comp.package.Namespace.schemaFileName + ".json#/definitions/_" + d2Comp.name;
                    xTDoc.ExtensionData.Add("$ref", wrapperName);
                    }
                    else 
                        xTDoc.ExtensionData.Add("$ref", CreateTypeElementForComponent(d2Comp));
                }
                // The definition stays open to additional properties, and it is registered in
                // xList before its properties are built.
                JSchema xElement = new JSchema();
                
                xElement.AllowAdditionalProperties = true;

                xElement.Type = JSchemaType.Object;

                xList.Add(d2Comp.name, xElement);
                // isGenerated is set before any recursion. A relation or inheritance chain that
                // leads back to this component then finds the entry already in place instead of
                // recursing again; a second xList.Add under the same name would throw.
                d2Comp.isGenerated = true;

                // id and version properties, where they apply, are added before any attribute or
                // relation property.
                CheckAndCreateID(d2Comp, xElement);
                if (showComments)
                {
                    xElement.Description = d2Comp.definition;
                    xElement.Title = d2Comp.name;
                }

                // Inheritance: a super component is generated first, into its own namespace, and
                // then referenced through allOf. Level-b extensions skip this; they are reached
                // through their parent's _NameExtensionType instead.
                if (d2Comp.SuperD2Component != null)
                {
                    if (d2Comp.extension != "levelb")
                    {
                        // SuperD2Component holds the parent's key in d2Components.
                        D2Class d2Sub = m_Umlmodel.d2Components[d2Comp.SuperD2Component];
                        if (!d2Sub.isGenerated)
                        {
                            if (d2Sub is D2Component)
                            {
                                // The super component's definitions come from its own namespace's
                                // schema, which may be a different object from xList.
                                if (!GenerateD2Component((D2Component)d2Sub, (JObject)GetJsonDocFromNamespace(d2Sub.package.Namespace).ExtensionData["definitions"]))
                                    return false;
                            }
                        }

                        JSchema xSub = new JSchema();
                        xSub.ExtensionData.Add("$ref", CreateTypeElementForComponent(d2Sub));

                        // With allOf holding a single $ref, an instance must satisfy the parent's
                        // definition as well as this one's own properties.
                        xElement.AllOf.Add(xSub);
                    }
                }

                // Attributes and relations are queued and sorted separately. Attributes are
                // written into Properties first; relations then follow, together with the
                // extension property.
                orderSeq.Clear();
                orderAttributes.Clear();

                // Returns the attribute count, or -1 when an attribute could not be queued.
                indent = doElementRules(d2Comp, xElement, orderSeq, orderAttributes, xList);
                if (indent == -1)
                    return false;

                bCount += indent;

                // createSequence fails when two queued properties share a title, and this
                // component then returns false.
                if (!createSequence(xElement.Properties, orderSeq))
                {
                    return false;
                }

                orderSeq.Clear();
                // Relation targets that are not yet generated are produced inside this call,
                // possibly in other namespaces.
                indent = doAssociationRules(d2Comp, xElement, orderSeq, xList);
                if (indent == -1)
                    return false;

                bCount += indent;

                // The extension property is queued with order 9999, so it sorts after the
                // relations. CreateExtensionType then adds the _NameExtensionType definition that
                // the property refers to when level-b extensions exist.
                CreateExtensionElement(xElement, d2Comp, orderSeq, xList);
                CreateExtensionType(d2Comp, xElement, orderSeq, xList);

                if (!createSequence(xElement.Properties, orderSeq))
                {
                    return false;
                }

                // Components with subclasses also get the _Name wrapper that relations to them
                // point at.
                if (d2Comp.SuperD2ComponentChildren.Count > 0)
                {
                    CreateSuperD2ComponentWrapper(d2Comp, xElement, xList);
                }

                d2Comp.isGenerated = true;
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
        /// Builds a helper definition for a qualified relation: an object holding the target under
        /// Util.getLCC(target.name) and the qualifier as an integer, both required. It is added to
        /// jList under relationName, which is passed back through the ref parameter. With role
        /// "entries" the name is "_Entries"; with no role, component "Plan", qualifier "index" and
        /// target "Step" give "_PlanIndexStep". An empty qualifier in the no-role case makes
        /// Substring throw, and adding the same name to jList twice also throws.
        /// </summary>
        private void doQualifierRules
            (
                D2Component d2Comp,
                D2Class target,
                D2Relation relation,
                JObject jList,
                ArrayList orderSeq,
                ref string relationName
            )
        {


            //1. Qualifier rule
            if (relation.role != "" && relation.role != null)
            {
                relationName = "_" + relation.role.Substring(0, 1).ToUpper() + relation.role.Substring(1);
            }
            else
            {
                relationName = "_" + d2Comp.name + relation.qualifier.Substring(0, 1).ToUpper() + relation.qualifier.Substring(1) + target.name;
            }
            JSchema qComplexType = new JSchema();
            qComplexType.Type = JSchemaType.Object;
            if (showComments)
                qComplexType.Title = relationName;

            JSchema refElem = new JSchema();
            // The same name serves as the property key and as the required entry.
            string tchName = Util.getLCC(target.name);
            if (showComments)
                refElem.Title = tchName;

            qComplexType.Properties.Add(tchName, refElem);
            // The target reference points into the target's own namespace file, while the helper
            // definition itself goes into jList.
            refElem.ExtensionData.Add("$ref", target.package.Namespace.schemaFileName + ".json#/definitions/" + target.name);

            JSchema qElemStr = new JSchema();
            if (showComments)
                qElemStr.Title = relation.qualifier;
            qElemStr.Type = JSchemaType.Integer;
            qComplexType.Properties.Add(relation.qualifier, qElemStr);
            // Both properties are required, so each array item must carry the target and its
            // qualifier value.
            qComplexType.Required.Add(tchName);
            qComplexType.Required.Add(relation.qualifier);
            jList.Add(relationName, qComplexType);

        }

        /// <summary>
        /// Finds a namespace's schema by its position in the sorted namespaces list, which matches
        /// the xDocList order set up in GenerateSchema. A namespacedef that is not a key gives
        /// index -1, and the ArrayList access throws.
        /// </summary>
        private JSchema GetJsonDocFromNamespace(Namespace d2ns)
        {
            int nsIndex = m_Umlmodel.namespaces.IndexOfKey(d2ns.namespacedef);
            return (JSchema)xDocList[nsIndex];
        }

        /// <summary>
        /// Builds a reference into the target's namespace file. For example, schemaFileName "base"
        /// and name "Site" give base.json#/definitions/Site. The target need not be generated yet,
        /// because the reference is only a string.
        /// </summary>
        private string CreateTypeElementForComponent(D2Class target)
        {

            string d2Type = target.package.Namespace.schemaFileName + ".json#/definitions/" + target.name;
            return d2Type;
        }

        /// <summary>
        /// Enumerations are referenced through their _Name object wrapper from
        /// CreateEnumComplexType rather than through the plain string definition. For example,
        /// enumeration Color in base gives base.json#/definitions/_Color.
        /// </summary>
        private string CreateTypeElementForType(D2Type target)
        {
            //same as CreateTypeElementForComponent but since 
            //Enumerations have not object as type but string
            //an additional check is needed
            string d2Type;
            if (target is D2Enumeration)
                d2Type=  target.package.Namespace.schemaFileName + ".json#/definitions/_" + target.name;
            else
                d2Type = target.package.Namespace.schemaFileName + ".json#/definitions/" + target.name;
            

            return d2Type;
        }

        /// <summary>
        /// This overload is chosen at compile time when the argument's static type is D2DataType,
        /// as for xDT in doDataTypeRules, and it never adds the underscore.
        /// </summary>
        private string CreateTypeElementForType(D2DataType target)
        {
            string d2Type = target.package.Namespace.schemaFileName + ".json#/definitions/" + target.name;

            return d2Type;
        }

        /// <summary>
        /// Turns each selected relation into a property schema queued in orderSeq under the
        /// relation's order number. Relations with a role are treated as associations and named
        /// Util.getLCC(role); relations without one are treated as compositions and named
        /// Util.getLCC(target.name). Returns the number of properties queued, or -1 when generating
        /// a target fails. A target that cannot be resolved only logs a warning.
        /// </summary>
        private int doAssociationRules(D2Component d2Comp, JSchema schema, ArrayList orderSeq, JObject xList)
        {
            string message;

            int createdElements = 0;

            orderjson columnTO;
            D2Relation relation = null;
            //Iterate through the relations and create
            //neccessary elements to reference
            //the target type
            if (d2Comp.relations.Count > 0)
            {
                for (int i = 0; i < d2Comp.relations.Count; i++)
                {
                    relation = d2Comp.relations[i];

                    //if relation.generate is false, the targetClass is not selected in the selection feature
                    if (relation.generate)
                    {
                        //has to be an uml association so it must have a role definition
                        if (relation.role != null)
                        {
                            // Targets are looked up by relation.target among all components. Only
                            // D2Component targets are generated on demand; other kinds are just
                            // referenced.
                            D2Class target = m_Umlmodel.d2Components[relation.target];
                            if (target != null)
                            {
                                //generate classes that are missing
                                if (!target.isGenerated)
                                {
                                    if (target is D2Component)
                                    {
                                        JSchema targetDoc = GetJsonDocFromNamespace(target.package.Namespace);
                                        JObject definitions = (JObject)targetDoc.ExtensionData["definitions"];
                                        if (!GenerateD2Component((D2Component)target, definitions))
                                            return -1;
                                    }
                                }

                                createdElements++;
                                JSchema xElement = new JSchema();



                                // The title doubles as the property name, because createSequence
                                // later uses it as the key.
                                xElement.Title = Util.getLCC(relation.role);
                                if (showComments)
                                {
                                    if (relation.definition != null)
                                    {
                                        xElement.Description = relation.definition;
                                    }
                                }


                                //check for qualifier
                                //"Under Qualifier" should create new type and reference into the type and the alias                                  
                                if (relation.qualifier != null)
                                {
                                    // A qualified relation becomes an array, with no upper limit,
                                    // of the helper object from doQualifierRules, which is stored
                                    // in the current component's namespace. The relation's bounds
                                    // are not used and the property is not made required.
                                    string tn = "";
                                    doQualifierRules(d2Comp, target, relation, xList, orderSeq, ref tn);

                                    JSchema typeReference = new JSchema();
                                    typeReference.ExtensionData.Add("$ref", d2Comp.package.Namespace.schemaFileName + ".json#/definitions/" + tn);
                                    xElement.Type = JSchemaType.Array;
                                    xElement.MinimumItems = 0;
                                    xElement.Items.Add(typeReference);


                                }
                                else
                                {
                                    
                                    // newLowerBound and newUpperBound override the model bounds
                                    // when they are 0 or more; -1 means no override. A lower bound
                                    // of 1 or more makes the property required, and one above 1
                                    // makes it an array with that minimum.
                                    int lowerBound = 0;
                                    if(relation.newLowerBound > -1)
                                    {
                                        lowerBound = relation.newLowerBound;
                                    }
                                    else
                                    {
                                        lowerBound = relation.lowerBound;
                                    }

                                    if (lowerBound > 0)
                                    {
                                        schema.Required.Add(xElement.Title);
                                    }

                                    if (lowerBound > 1)
                                    {
                                        xElement.Type = JSchemaType.Array;
                                        xElement.MinimumItems = lowerBound;
                                    }

                                    // With no override, an unlimited upper bound leaves upperBound
                                    // at 0, and the array case is chosen through
                                    // upperBoundUnlimited. For example, 0..1 gives an optional
                                    // single $ref; 1..* gives a required array with minItems 1 and
                                    // no maxItems; 2..5 gives a required array with minItems 2 and
                                    // maxItems 5.
                                    int upperBound = 0;
                                    if (relation.newUpperBound > -1)
                                    {
                                        upperBound = relation.newUpperBound;
                                    }
                                    else
                                    {
                                        //only add value if no unbounded set
                                        //otherwise value is 0
                                        if (relation.upperBoundUnlimited)
                                        {
                                        }
                                        else
                                        {
                                            upperBound = relation.upperBound;
                                        }
                                    }

                                    if (upperBound > 1 || relation.upperBoundUnlimited)
                                {

                                        xElement.Type = JSchemaType.Array;
                                        xElement.MinimumItems = lowerBound;
                                        JSchema classRef = new JSchema();

                                    // Targets that have subclasses are referenced through their
                                    // _Name wrapper, which lists the concrete descendants (see
                                    // CreateSuperD2ComponentWrapper).
                                    if (target.SuperD2ComponentChildren.Count > 0)
                                    {
                                        string wrapperName = target.package.Namespace.schemaFileName + ".json#/definitions/_" + target.name;
                                        classRef.ExtensionData.Add("$ref", wrapperName);
                                    }
                                    else
                                        classRef.ExtensionData.Add("$ref", CreateTypeElementForComponent(target));
                                    xElement.Items.Add(classRef);
                                }
                                    else
                                    {
                                    //ref name = target class
                                    if (target.SuperD2ComponentChildren.Count > 0)
                                    {
                                    string wrapperName = target.package.Namespace.schemaFileName + ".json#/definitions/_" + target.name;
                                    xElement.ExtensionData.Add("$ref", wrapperName);
                                    }
                                    else
                                        xElement.ExtensionData.Add("$ref", CreateTypeElementForComponent(target));
                                    }

                                    if (upperBound > 1)
                                    {
                                        xElement.MaximumItems = upperBound;
                                    }
                                }
                                // The property is queued with the relation's order number, and
                                // createSequence later places it using its title as the key.
                                columnTO = new orderjson();
                                columnTO.nr = relation.order;

                                // Add sequence element to order container
                                try
                                {
                                    columnTO.cElem = xElement;
                           
                                    orderSeq.Add(columnTO);
                                }
                                catch
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                message = "an Association relating class '" + d2Comp.name + "'";
                                message += " could not be resolved!";
                                m_log.write(message, logLevel.Warning);
                            }
                        }
                        else
                        {
                            //handle compositions
                            D2Class target = m_Umlmodel.d2Components[relation.target];
                            // Composition branch: the same bounds, qualifier and wrapper rules as
                            // for associations apply, but the target is counted before it is
                            // generated.
                            if (target != null)
                            {
                                createdElements++;
                                //generate classes that are missing
                                if (!target.isGenerated)
                                {
                                    if (target is D2Component)
                                    {
                                        JSchema targetDoc = GetJsonDocFromNamespace(target.package.Namespace);
                                        JObject definitions = (JObject)targetDoc.ExtensionData["definitions"];
                                        if (!GenerateD2Component((D2Component)target, definitions))
                                            return -1;
                                    }
                                }
                                JSchema xElement = new JSchema();



                                // Without a role, the property is named after the target class, so
                                // two compositions to the same target in one component would share
                                // a key.
                                xElement.Title = Util.getLCC(target.name);
                                if (showComments)
                                {
                                    if (relation.definition != null)
                                    {
                                        xElement.Description = relation.definition;
                                    }
                                }


                                //check for qualifier
                                //"Under Qualifier" should create new type and reference into the type and the alias                                  
                                if (relation.qualifier != null)
                                {
                                    string tn = "";
                                    doQualifierRules(d2Comp, target, relation, xList, orderSeq, ref tn);
                                    JSchema typeReference = new JSchema();

                                    typeReference.ExtensionData.Add("$ref", d2Comp.package.Namespace.schemaFileName + ".json#/definitions/" + tn);

                                    xElement.MinimumItems = 0;
                                    xElement.Type = JSchemaType.Array;

                                    xElement.Items.Add(typeReference);

                                }
                                else
                                {
                                    int lowerBound = 0;
                                    if (relation.newLowerBound > -1)
                                    {
                                        lowerBound = relation.newLowerBound;
                                    }
                                    else
                                    {
                                        lowerBound = relation.lowerBound;
                                    }

                                    if (lowerBound > 0)
                                    {
                                        schema.Required.Add(xElement.Title);
                                    }

                                    if (lowerBound > 1)
                                    {
                                        xElement.Type = JSchemaType.Array;
                                        xElement.MinimumItems = lowerBound;
                                    }

                                    int upperBound = 0;
                                    if (relation.newUpperBound > -1)
                                    {
                                        upperBound = relation.newUpperBound;
                                    }
                                    else
                                    {
                                        //only add value if no unbounded set
                                        //otherwise value is 0
                                        if (relation.upperBoundUnlimited)
                                        {
                                        }
                                        else
                                        {
                                            upperBound = relation.upperBound;
                                        }
                                    }

                                    if (upperBound > 1 || relation.upperBoundUnlimited)
                                    {

                                        xElement.Type = JSchemaType.Array;
                                        xElement.MinimumItems = lowerBound;
                                        JSchema classRef = new JSchema();
                                        if (target.SuperD2ComponentChildren.Count > 0)
                                        {
                                            string wrapperName = target.package.Namespace.schemaFileName + ".json#/definitions/_" + target.name;
                                            classRef.ExtensionData.Add("$ref", wrapperName);
                                        }
                                        else
                                            classRef.ExtensionData.Add("$ref", CreateTypeElementForComponent(target));
                                        xElement.Items.Add(classRef);
                                    }
                                    else
                                    {
                                        //ref name = target class
                                        if (target.SuperD2ComponentChildren.Count > 0)
                                        {
                                            string wrapperName = target.package.Namespace.schemaFileName + ".json#/definitions/_" + target.name;
                                            xElement.ExtensionData.Add("$ref", wrapperName);
                                        }
                                        else
                                            xElement.ExtensionData.Add("$ref", CreateTypeElementForComponent(target));
                                    }

                                    if (upperBound > 1)
                                    {
                                        xElement.MaximumItems = upperBound;
                                    }
                                }
                                columnTO = new orderjson();
                                columnTO.nr = relation.order;

                                // Add sequence element to order container
                                try
                                {
                                    columnTO.cElem = xElement;

                                    orderSeq.Add(columnTO);
                                }
                                catch
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                message = "an Association relating class '" + d2Comp.name + "'";
                                message += " could not be resolved!";
                                m_log.write(message, logLevel.Warning);
                            }
                        }
                    }
                }

            }

            return createdElements;
        }

        /// <summary>
        /// Flattens the whole subclass tree below target into jElement. Each concrete, selected
        /// descendant becomes a property named Util.getLCC(child.name) that refers to the
        /// descendant's definition. Two descendants with the same property name make Properties.Add
        /// throw.
        /// </summary>
        private void CreateChildOf(D2Component target, JSchema jElement)
        {
            if (target.SuperD2ComponentChildren.Count > 0)
            {
                foreach (D2Component child in target.SuperD2ComponentChildren)
                {
                    if (!child.isAbstract && child.generate)
                    {
                        JSchema newElem = new JSchema();
                        newElem.ExtensionData.Add("$ref", CreateTypeElementForComponent(child));

                        jElement.Properties.Add(Util.getLCC(child.name), newElem);
                    }
                    // Recursion also continues below abstract or unselected children, so their
                    // concrete descendants still appear.
                    if (child.SuperD2ComponentChildren.Count > 0)
                    {
                        CreateChildOf(child, jElement);
                    }
                }
            }
        }

        /// <summary>
        /// Creates, once per key, a named subtype of the VersionedReference type that also fixes
        /// which class it points at. For a component in prefix d2 with targetClass "base:Site" and
        /// type VersionedReference, the key is "d2:_SiteVersionedReference" and the definition is
        /// "_SiteVersionedReference": an object whose allOf references the base type, plus a
        /// required string targetClass defaulting to "Site". The returned D2Type describes the new
        /// definition, with the component's package and isGenerated set, so doElementRules
        /// references it in the component's file without generating it again.
        /// </summary>
        private D2Type CreateVersionedReferenceType(D2Attribute d2Attribute, D2Type d2RefType, JSchema schema,JObject xList)
        {

            D2Type newType = null;
            JSchema refType;

            string schemaFullRef = d2Attribute.Component.package.Namespace.nsPrefix + ":_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
            //.first check if the needed type was already created.

            if (!versionedReferencesList.ContainsKey(schemaFullRef))
            {
                refType = new JSchema();
                refType.Type = JSchemaType.Object;

                string name = "_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
                if (showComments)
                    refType.Title = name;

                JSchema extRef = new JSchema();
                extRef.ExtensionData.Add("$ref", CreateTypeElementForType(d2RefType));

                refType.AllOf.Add(extRef);

                // The base Reference or VersionedReference type is generated into its own
                // namespace before it is referenced.
                if (!d2RefType.isGenerated)
                {
  
                    doTypeRules(d2RefType, GetJsonDocFromNamespace(d2RefType.package.Namespace));

                }

                JSchema targetClass = new JSchema();
                targetClass.Type = JSchemaType.String;
                targetClass.Default = GetNameWithoutPrefix(d2Attribute.targetClass);
                refType.Properties.Add("targetClass", targetClass);

                // Added to xList, the definitions passed in by doElementRules. A cache hit returns
                // the earlier D2Type and adds nothing, which keeps xList.Add from throwing on a
                // repeated name.
                xList.Add(name, refType);
                refType.Required.Add("targetClass");

                //adding new versioned Type to List
                newType = new D2Type();
                newType.name = "_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
                newType.package = d2Attribute.Component.package;
                newType.isGenerated = true;
                versionedReferencesList.Add(schemaFullRef, newType);
            }
            else
            {
                //get created reference type from list
                newType = versionedReferencesList[schemaFullRef];
            }


            return newType;
        }

        /// <summary>
        /// Same steps as CreateVersionedReferenceType but for the plain Reference type, with its
        /// own cache, referencesList. For example, targetClass "base:Site" gives the definition
        /// "_SiteReference".
        /// </summary>
        private D2Type CreateReferenceType(D2Attribute d2Attribute, D2Type d2RefType, JSchema schema,JObject xList)
        {

            D2Type newType = null;
            JSchema refType;

            string schemaFullRef = d2Attribute.Component.package.Namespace.nsPrefix + ":_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
            //.first check if the needed type was already created.

            if (!referencesList.ContainsKey(schemaFullRef))
            {
                refType = new JSchema();
                refType.Type = JSchemaType.Object;

                string name = "_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
                if (showComments)
                    refType.Title = name;

                JSchema extRef = new JSchema();
                extRef.ExtensionData.Add("$ref", CreateTypeElementForType(d2RefType));

                refType.AllOf.Add(extRef);

                if (!d2RefType.isGenerated)
                {
                    doTypeRules(d2RefType, GetJsonDocFromNamespace(d2RefType.package.Namespace));

                }

                JSchema targetClass = new JSchema();
                targetClass.Type =JSchemaType.String;
                targetClass.Default = GetNameWithoutPrefix(d2Attribute.targetClass);
                refType.Properties.Add("targetClass", targetClass);

                xList.Add(name, refType);
                refType.Required.Add("targetClass");

                //adding new reference Type to List
                newType = new D2Type();
                newType.name = "_" + GetNameWithoutPrefix(d2Attribute.targetClass) + d2RefType.name;
                newType.package = d2Attribute.Component.package;
                newType.isGenerated = true;
                referencesList.Add(schemaFullRef, newType);
            }
            else
            {
                //get created reference type from list
                newType = referencesList[schemaFullRef];
            }


            return newType;
        }

        /// <summary>
        /// Drops everything up to and including the first colon, so "base:Site" gives "Site".
        /// Without a colon IndexOf returns -1, Remove(0, 0) removes nothing, and the name is
        /// returned unchanged.
        /// </summary>
        private string GetNameWithoutPrefix(string instr)
        {
            return instr.Remove(0, instr.IndexOf(":")+1);
        }
        /// <summary>
        /// Builds a prefixed name "prefix:name". For external types, a schemaName, when present,
        /// replaces the model name.
        /// </summary>
        private string GetTypeString(D2Type d2Type)
        {
            //needed to preserve name of typedef in external data types (e.g. MultiLingualString)

            string sTypeString;
            if (d2Type is D2ExternalType)
            {
                D2ExternalType xType = (D2ExternalType)d2Type;
                if (xType.schemaName != null)
                    sTypeString = d2Type.package.Namespace.nsPrefix + ":" + xType.schemaName;
                else
                    sTypeString = d2Type.package.Namespace.nsPrefix + ":" + d2Type.name;
            }
            else
            {
                sTypeString = d2Type.package.Namespace.nsPrefix + ":" + d2Type.name;
            }

            return sTypeString;
        }

        /// <summary>
        /// Appends the schema elements for the Attributes to the order container
        /// </summary>
        /// <param name="d2Comp">the component containing the rules to check</param>
        /// <param name="schema">the type which should receive the elements</param>
        /// <returns>number of attributes, -1 on failure</returns>
        private int doElementRules(D2Component d2Comp, JSchema schema, ArrayList orderSeq, ArrayList orderAttributes, JObject xList)
        {

            // Each selected attribute becomes a property schema titled schemaName or, if that is
            // null, name, and is queued in orderSeq by its order value. Its type is generated on
            // demand and referenced through $ref, either directly or as array items. The count
            // returned covers all attributes, selected or not; -1 means an entry could not be
            // queued.
            string message;
            orderjson columnTO;

            D2Attribute attr = null;

            for (int i = 0; i < d2Comp.attributes.Count; i++)
            {
                attr = d2Comp.attributes[i];


                //if attr.generate is false, the typespecifier is not selected in the selection feature
                if (attr.generate)
                {
                    //comments
                    JSchema xElement = new JSchema();
                    if (showComments)
                    {
                        if (attr.definition != null && attr.definition != "")
                        {
                            xElement.Description = attr.definition;
                        }
                    }


                    if (attr.schemaName != null)
                    {
                        
                        // schemaName, when set, also becomes the property key and the required
                        // entry.
                        xElement.Title = attr.schemaName;
                    
                    }
                    else
                    {
                        xElement.Title = attr.name;
                    }



                        // Type resolution failures are caught per attribute and logged as
                        // warnings. The attribute is still queued, with whatever schema was built
                        // before the failure.
                        try
                    {
                        string typeString;
                        D2Type refType = null;
                        D2Type attType = m_Umlmodel.d2Types[attr.type];
                        // An attribute typed Reference or VersionedReference that has a
                        // targetClass gets a class-specific reference definition (see
                        // CreateReferenceType) instead of the generic type.
                        if (attr.targetClass != null &&
                            (attType.name == "VersionedReference" || attType.name == "Reference"))
                        {

                          
                            if (attType.name == "VersionedReference")
                            {
                                // Passing xList places the reference definition in the current
                                // component's namespace.
                                refType = CreateVersionedReferenceType(attr, attType, GetJsonDocFromNamespace(attr.Component.package.Namespace),xList);
                            }
                            if (attType.name == "Reference")
                            {
                                refType = CreateReferenceType(attr, attType,GetJsonDocFromNamespace(attr.Component.package.Namespace), xList);
                            }
                            
                            typeString = d2Comp.package.Namespace.nsPrefix + ":" + refType.name;
                        }
                        else
                        {
                            // Otherwise the model type itself is used; enumerations are later
                            // referenced through their _Name wrapper by CreateTypeElementForType.
                            refType = m_Umlmodel.d2Types[attr.type];
                            if (refType is D2Enumeration)
                            {
                                typeString = refType.package.Namespace.nsPrefix + ":_" + refType.name;
                            }
                            else
                            {
                                typeString = GetTypeString(refType);
                            }
                        }
                        // Types are generated lazily into their own namespace the first time an
                        // attribute uses them. doTypeRules writes only enumerations and data
                        // types.
                        if (!refType.isGenerated)
                        {
                            doTypeRules(refType, GetJsonDocFromNamespace(refType.package.Namespace));
                        }

                        
                        // The bounds follow the relation rules: an override of 0 or more wins, and
                        // a lower bound of at least 1 makes the property required.
                        int lowerBound = 0;
                        if (attr.newLowerBound > -1)
                        {
                            lowerBound = attr.newLowerBound;
                        }
                        else
                        {
                            lowerBound = attr.lowerBound;
                       }
                        if (lowerBound >= 1)
                        {
                            schema.Required.Add(xElement.Title);
                        }

                        // Unlike relations, the unlimited flag does not set upperBound to 0 here;
                        // it only forces the array case and suppresses maxItems. For example, 0..*
                        // gives an optional array with minItems 0; 1..3 gives a required array
                        // with minItems 1 and maxItems 3; 1..1 gives a required direct $ref.
                        int upperBound = 0;
                        if (attr.newUpperBound > -1)
                        {
                            upperBound = attr.newUpperBound;
                        }
                        else
                        { upperBound = attr.upperBound;
                       }
                        if(upperBound > 1 || attr.upperBoundUnlimited)
                            {
                        xElement.Type = JSchemaType.Array;
                        xElement.MinimumItems = lowerBound;
                        JSchema classRef = new JSchema();

                        classRef.ExtensionData.Add("$ref", CreateTypeElementForType (refType));
                        xElement.Items.Add(classRef);
                        if(!attr.upperBoundUnlimited)
                            xElement.MaximumItems = upperBound;
                    }
                        else
                        {

                        xElement.ExtensionData.Add("$ref", CreateTypeElementForType(refType));

                    }



            }
            catch (Exception e)
            {
                m_log.write("the type of the element '" + attr.name + "' in class '" + d2Comp.name + "' could not be generated. " + e.Message, logLevel.Warning);
                    }
                

                        // If reading attr.order throws, the attribute gets order -1 and
                        // createSequence places it before all the others.
                        columnTO = new orderjson();

                        try
                        {
                            columnTO.nr = attr.order;
                        }
                        catch
                        {
                            columnTO.nr = -1;
                            message = "the Element '" + attr.name + "' in class '" + d2Comp.name + "' has no value for the order tagged value.";
                            m_log.write(message, logLevel.Warning);
                        }

                        try
                        {
                            columnTO.cElem = xElement;
       


                            orderSeq.Add(columnTO);
                        }
                        catch
                        {
                            return -1;
                        }

                    

                }
            }

            return d2Comp.attributes.Count;
        }

        /// <summary>
        /// Main switch for validation rules/ type Transformation methods
        /// </summary>
        /// <param name="d2Type">the type to check</param>
        /// <param name="schema">the schema document to write in</param>
        private void doTypeRules(D2Type d2Type, JSchema schema)
        {
            // Only enumerations and data types produce definitions. Any other D2Type passes
            // through with nothing written.
            if (d2Type is D2Enumeration)
            {
                doEnumRules((D2Enumeration)d2Type, schema);
            }
            if (d2Type is D2DataType)
            {
                doDataTypeRules((D2DataType)d2Type, schema);
            }
        }

        /// <summary>
        /// validation rules on enumerations
        /// </summary>
        /// <param name="d2Enum">the enumeration which has to be validated</param>
        /// <param name="schema">the target schema document</param>
        /// <returns>boolean if creation works fine</returns>
        private bool doEnumRules(D2Enumeration d2Enum, JSchema schema)
        {

            // Writes two definitions for each enumeration. The first, Name, is a string schema
            // whose allowed values are the selected literal names in iteration order, plus
            // "_extended". The second, _Name, comes from CreateEnumComplexType. Selected literals
            // A and B give ["A","B","_extended"]. A literal's title is set only when the literal
            // has a definition.
            ArrayList orderSeq1 = new ArrayList();
            orderjson columnTO;

            JSchema xSimpleType = new JSchema();
            xSimpleType.Type = JSchemaType.String;

            if (showComments)
            {
                xSimpleType.Title = d2Enum.name;
                if (d2Enum.definition != null)
                {
                   

                    xSimpleType.Description = d2Enum.definition;
                }
            }


            orderSeq1.Clear();
            // Literals with generate false are left out of the allowed values.
            foreach (D2Litteral litteral in d2Enum.d2Litteral)
            {
                if (litteral.generate)
                {
                    columnTO = new orderjson();
                    JSchema xEnum = new JSchema();
                    if (showComments)
                    {
                        
                        if (litteral.definition != null)
                        {
                            xEnum.Description = litteral.definition;
                            xEnum.Title = litteral.name;
                        }
                    }

                    try
                    {
                        columnTO.nr = litteral.order;
                        columnTO.cElem = xEnum;
                    }
                    catch
                    {
                        columnTO.nr = -1;
                        columnTO.cElem = xEnum;
                        m_log.write("the literal '" + litteral.name + "' in Enumeration '" + d2Enum.name + "' has no value for the order tagged value.", logLevel.Warning);
                    }

                    xSimpleType.Enum.Add(JValue.CreateString(litteral.name));
                    orderSeq1.Add(columnTO);
                }
            }

            // "_extended" is appended to every enumeration's allowed values, whether or not the
            // enumeration has extensions.
            xSimpleType.Enum.Add(JValue.CreateString("_extended"));

            JObject xList = (JObject)schema.ExtensionData["definitions"];
            // Adding a name that is already present throws. Callers avoid this through
            // isGenerated, which is set only after both definitions exist.
            xList.Add(d2Enum.name, xSimpleType);

            CreateEnumComplexType(d2Enum, schema);

            d2Enum.isGenerated = true;
            return true;
        }

        /// <summary>
        /// Builds _Name, a closed object with a required value that refers to the plain enumeration
        /// and an optional _extendedValue. For an extended enumeration, _extendedValue refers to
        /// _NameExtensionType, which lists the literals of the extending enumerations; otherwise it
        /// accepts any string.
        /// </summary>
        private bool CreateEnumComplexType(D2Enumeration d2Enum, JSchema schema)
        {
            ArrayList orderSeq1 = new ArrayList();

            JSchema xComplexType = new JSchema();

            if (showComments)
            {
                xComplexType.Title = "_" + d2Enum.name;
            }

            xComplexType.AllowAdditionalProperties = false;
            xComplexType.Type = JSchemaType.Object;
            JSchema enumRef = new JSchema();

            // value refers to the plain string definition in the same namespace file, which
            // doEnumRules added just before this call.
            enumRef.ExtensionData.Add("$ref", d2Enum.package.Namespace.schemaFileName + ".json#/definitions/" + d2Enum.name);
            xComplexType.Properties.Add("value", enumRef);
            JSchema extEnumRef = new JSchema();
            xComplexType.Properties.Add("_extendedValue", extEnumRef);

            if (d2Enum.isExtended)
            {

                string extensionName = CreateExtendedEnumType(schema, d2Enum);
                string extensionFullName = d2Enum.package.Namespace.schemaFileName + ".json#/definitions/" + extensionName;
                extEnumRef.ExtensionData.Add("$ref", extensionFullName);
            }
            else
            {

                extEnumRef.Type = JSchemaType.String;
            }

            xComplexType.Required.Add("value");

            JObject xList = (JObject)schema.ExtensionData["definitions"];
            xList.Add("_" + d2Enum.name, xComplexType);
            return true;
        }

        /// <summary>
        /// checks whether the data type should be  for schema include or data type
        /// </summary>
        private bool doDataTypeRules(D2DataType d2DataType, JSchema schema)
        {

            // Data types with a schemaTypeInclude get an object or string definition from
            // CreateSchemaIncludeTypes. Others get a simple schema from schemaType or, lacking
            // that, a $ref to their super data type. Any exception, including a duplicate
            // definition name or a super type that is not a D2DataType, makes the method return
            // false with isGenerated left unset.
            try
            {
                //LevelA constraint - switch type & correct DataType could be moved to constraints section later on
                if (d2DataType.schemaTypeInclude != null)
                {
                    CreateSchemaIncludeTypes(schema, d2DataType);
                }
                else
                {

                    JSchema xSimpleType = new JSchema();

                    if (showComments)
                    {
                        if (d2DataType.definition != null)
                        {
                            xSimpleType.Title = d2DataType.name;
                            xSimpleType.Description = d2DataType.definition;
                        }
                    }

                    // A schemaType that begins with "<" leaves the definition without a type
                    // keyword.
                    if (d2DataType.schemaType != null)
                    {
                        //if the aggregation has a starting "<" it has been defined as a complex DataType
                        if (!d2DataType.schemaType.StartsWith("<"))
                        {
                            // int and the three integer kinds map to integer; float, double and
                            // decimal map to number; dateTime maps to a string with date-time
                            // format; unknown names map to string. nonNegativeInteger allows 0 and
                            // up, positiveInteger requires more than 0 through an exclusive
                            // minimum of 0, and negativeInteger requires less than 0 through an
                            // exclusive maximum of 0.
                            switch (d2DataType.schemaType)
                            {
                                case "string":
                                    xSimpleType.Type = JSchemaType.String;
                                    break;
                                case "int":
                                    xSimpleType.Type = JSchemaType.Integer;
                                    break;
                                case "float":
                                    xSimpleType.Type = JSchemaType.Number;
                                    break;
                                case "double":
                                    xSimpleType.Type = JSchemaType.Number;
                                    break;
                                case "decimal":
                                    xSimpleType.Type = JSchemaType.Number;
                                    break;
                                case "boolean":
                                    xSimpleType.Type = JSchemaType.Boolean;
                                    break;
                                case "dateTime":
                                    xSimpleType.Type = JSchemaType.String;
                                    xSimpleType.Format = "date-time";
                                    break;
                                case "nonNegativeInteger":
                                    xSimpleType.Type = JSchemaType.Integer;
                                    xSimpleType.ExclusiveMinimum = false;
                                    xSimpleType.Minimum = 0;
                                    break;
                                case "positiveInteger":
                                    xSimpleType.Type = JSchemaType.Integer;
                                    xSimpleType.Minimum = 0;
                                    xSimpleType.ExclusiveMinimum = true;
                                    break;
                                case "negativeInteger":
                                    xSimpleType.Type = JSchemaType.Integer;
                                    xSimpleType.Maximum = 0;
                                    xSimpleType.ExclusiveMaximum = true;
                                    break;
                                default:
                                    xSimpleType.Type = JSchemaType.String;
                                    break;
                            }
                        }
                        else
                        {
                        }
                    }

                    else
                    {
                        // Without a schemaType, the super data type is generated first and then
                        // referenced. With no super type, the definition falls back to string and
                        // a warning is logged.
                        if (d2DataType.superD2Type != null)
                        {
                            D2DataType xDT = (D2DataType)m_Umlmodel.d2Types[d2DataType.superD2Type];
                            if (xDT != null)
                            {
                                if (!xDT.isGenerated)
                                {
                                    doDataTypeRules(xDT, GetJsonDocFromNamespace(xDT.package.Namespace));
                                }
                                
                                xSimpleType.ExtensionData.Add("$ref", CreateTypeElementForType(xDT));
                            }
                            else
                            {
                                m_log.write("no standard data type for the derived data type '" + d2DataType.name + "' found!", logLevel.Warning);
                                xSimpleType.Type = JSchemaType.String;
                            }
                        }
                        else
                        {
                            m_log.write("no standard data type for the derived data type '" + d2DataType.name + "' found!", logLevel.Warning);
                            xSimpleType.Type = JSchemaType.String;
                        }
                    }
                    JObject xList = (JObject)schema.ExtensionData["definitions"];
                    xList.Add(d2DataType.name, xSimpleType);
                }
                // Set for include types and simple types alike, once the definition has been
                // added.
                d2DataType.isGenerated = true;


                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Add Id-Attributes to all type references that are id
        /// </summary>
        /// <param name="d2Comp"></param>
        /// <param name="schema"></param>
        private void CheckAndCreateID(D2Component d2Comp, JSchema schema)
        {

            // Identifiable components get a required string id, and versioned identifiable
            // components get both id and version. These are added to Properties before any
            // attribute or relation property.
            if (d2Comp is D2Identifiable)
            {

                JSchema value = new JSchema();
                value.Type = JSchemaType.String;
                schema.Properties.Add("id", value);
                schema.Required.Add("id");
            }

            if (d2Comp is D2VersionedIdentifiable)
            {
                JSchema valueid = new JSchema();
                valueid.Type = JSchemaType.String;
                schema.Properties.Add("id", valueid);
                schema.Required.Add("id");

                JSchema value1 = new JSchema();
                value1.Type = JSchemaType.String;
                schema.Properties.Add("version", value1);
                schema.Required.Add("version");
            }
        }
        /// <summary>
        /// Creates the Sequence element and appends
        /// </summary>
        /// <param name="sequence">the enumeration element</param>
        /// <param name="orderSeq">the order-container</param>
        private bool createSequence(IDictionary<string, JSchema> sequence, ArrayList orderSeq)
        {

            // Sorts the queued entries by nr in ascending order with an exchange sort, then adds
            // each schema to sequence under its title. Pass i swaps in any later, smaller entry,
            // so [3,1,2] becomes [1,3,2] and then [1,2,3]. Entries with equal nr are not
            // guaranteed to keep their queue order. A duplicate title throws, and the method
            // returns false.
            try
            {
                orderjson tmp, tmp2, tmp3;

                int i = 0;
                //bubblesort the order
                for (; i < orderSeq.Count; i++)
                {
                    tmp = (orderjson)orderSeq[i];
                    for (int j = i + 1; j < orderSeq.Count; j++)
                    {
                        tmp2 = (orderjson)orderSeq[j];
                        if (tmp.nr > tmp2.nr)
                        {
                            orderSeq[i] = tmp2;
                            orderSeq[j] = tmp;
                            tmp = tmp2;
                        }
                    }
                }

                for (int j = 0; j < orderSeq.Count; j++)
                {
                    tmp3 = (orderjson)orderSeq[j];

                    JSchema xSchema = tmp3.cElem;

                    sequence.Add(xSchema.Title, xSchema);

                    // The title is needed as the key above. Without showComments it is cleared
                    // afterwards, so it is not written into the property schema.
                    if (!showComments)
                    {
                        xSchema.Title = null;
                    }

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
        /// <param name="schema">the target schema document</param>
        /// <param name="d2Type">the d2DataType</param>
        private void CreateSchemaIncludeTypes(JSchema schema, D2DataType d2Type)
        {

                //in ouput schema, the version and extension will be represented by
                //unified CE_B schema => default
                //no special treatment necessary. Versioning and extensions are part of the type

                JSchema newType = new JSchema();


                // Builds a definition named after the data type, shaped by its include name.
                // Reference.xsd gives an object with a required id, VersionedReference.xsd one
                // with required id and version, MultiLingualString.xsd a closed object with a
                // values array of MultiLingualStringValue entries, and any other name a plain
                // string.
                if (showComments)
                {
                    newType.Title = d2Type.name;
                    newType.Description = d2Type.definition;
                }

                newType.Type = JSchemaType.Object;

                JObject xList;

            switch (d2Type.schemaTypeInclude)
            {

                case "Reference.xsd":
                    JSchema val2 = new JSchema();
                    val2.Type = JSchemaType.String;
                    newType.Properties.Add("id", val2);
                    newType.Required.Add("id");

                    break;
                case "VersionedReference.xsd":

                    JSchema val3 = new JSchema();
                    val3.Type = JSchemaType.String;
                    newType.Properties.Add("id", val3);
                    newType.Required.Add("id");

                    JSchema val4 = new JSchema();
                    val4.Type = JSchemaType.String;
                    newType.Properties.Add("version", val4);
                    newType.Required.Add("version");

                    break;


                case "MultiLingualString.xsd":

                // MultiLingualStringValue, a closed object with required lang and value strings,
                // is added to the same namespace's definitions. A second MultiLingualString.xsd
                // type in that namespace adds it again, which throws and makes doDataTypeRules
                // return false.
                JSchema mlsDataType = new JSchema();
                mlsDataType.Type = JSchemaType.Object;
                
                JSchema mlsLang = new JSchema();
                mlsLang.Type = JSchemaType.String;
                        JSchema mlsEl = new JSchema();
                mlsEl.Type = JSchemaType.String;

                mlsDataType.Properties.Add("lang", mlsLang);
                mlsDataType.Properties.Add("value", mlsEl);
                        mlsDataType.Required.Add("lang");
                        mlsDataType.Required.Add("value");
                        mlsDataType.AllowAdditionalProperties =false;
                        JSchema wrappingVal = new JSchema();
                JSchema valreference = new JSchema();
                string refName;


                // The values items refer to MultiLingualStringValue in the data type's own
                // namespace file, where it is added below.
                refName = d2Type.package.Namespace.schemaFileName + ".json#/definitions/MultiLingualStringValue";

                valreference.ExtensionData.Add("$ref", refName);
                wrappingVal.Items.Add(valreference);
                wrappingVal.Type = JSchemaType.Array;

                        newType.Type = JSchemaType.Object;

                        newType.Properties.Add("values", wrappingVal);
                       newType.AllowAdditionalProperties = false;
                        JObject xListMLS = (JObject)schema.ExtensionData["definitions"];
                        xListMLS.Add("MultiLingualStringValue", mlsDataType);
                        break;

                default:
                    newType.Type = JSchemaType.String;
                    break;    
                
            }
                       

            xList = (JObject)schema.ExtensionData["definitions"];
            xList.Add(d2Type.name, newType);


        }

        private void CreateExtensionElement(JSchema schema, D2Component d2Component, ArrayList orderSeq, JObject xList)
        {
            // Queues the extension property of a component with order 9999. A component with at
            // least one selected level-b extension child refers to its own _NameExtensionType. A
            // component that is not itself an extension and has no such child refers to the shared
            // _ExtensionType. An extension component without level-b children gets no extension
            // property, and the property is never made required.
            int numberOfExtensions = 0;
            foreach (D2Class child in m_Umlmodel.d2Components.Values)
            {
                if (child is D2Component)
                {
                    D2Component childComp = (D2Component)child;
                    // Children are found by scanning every component for a SuperD2Component equal
                    // to this ID, not through SuperD2ComponentChildren.
                    if (childComp.SuperD2Component == d2Component.ID)
                    {
                        if (childComp.isExtension && childComp.extension == "levelb")
                        {
                            if (childComp.generate)
                            {
                                numberOfExtensions++;
                            }
                        }
                    }
                }
            }
            if (numberOfExtensions > 0)
            {
                JSchema xExtElement = new JSchema();
                xExtElement.Type = JSchemaType.Object;

                string sCompName = d2Component.name;
                xExtElement.Title = "_" + Util.getLCC(sCompName) + "Extension";
                string extensionTypeName = d2Component.package.Namespace.schemaFileName + ".json#/definitions/_" + sCompName + "ExtensionType";
                xExtElement.ExtensionData.Add("$ref", extensionTypeName);
                orderjson columnTO;
                columnTO = new orderjson();
                // 9999 places the property after relations whose order is smaller; a relation with
                // a larger order would follow it.
                columnTO.nr = 9999;
                columnTO.cElem = xExtElement;
                orderSeq.Add(columnTO);
            }
            else
            {
                if (!d2Component.isExtension)
                {
                    JSchema xExtElement = new JSchema();

                    string sCompName = d2Component.name;
                    xExtElement.Title = "_" + Util.getLCC(sCompName) + "Extension";
                    // The shared type lives in extensionTypeNs, chosen in GenerateSchema, so this
                    // reference may point into another namespace's file.
                    string extensionTypeName = extensionTypeNs.schemaFileName + ".json#/definitions/_ExtensionType";
                    xExtElement.ExtensionData.Add("$ref", extensionTypeName);
                    orderjson columnTO;
                    columnTO = new orderjson();
                    columnTO.nr = 9999;
                    columnTO.cElem = xExtElement;
                    orderSeq.Add(columnTO);
                }
            }
        }

        private string CreateExtendedEnumType(JSchema xSchema, D2Enumeration d2Enum)
        {

            // For an extended enumeration, writes _NameExtensionType: a string schema listing the
            // selected literals of every enumeration in extendedChildren. It marks those children
            // and the enumeration itself as generated, and returns the definition name, or an
            // empty string when the enumeration is not extended. No "_extended" marker is added
            // here.
            ArrayList orderSeq1 = new ArrayList();
            if (d2Enum.isExtended)
            {
                orderjson columnTO;
                string name = "_" + d2Enum.name + "ExtensionType";

                JSchema xSimpleType = new JSchema();
                if (showComments)
                    xSimpleType.Title = name;

                xSimpleType.Type = JSchemaType.String;

                orderSeq1.Clear();
                foreach (D2Enumeration d2EnumExt in d2Enum.extendedChildren)
                {
                    foreach (D2Litteral litteral in d2EnumExt.d2Litteral)
                    {
                        if (litteral.generate)
                        {
                            columnTO = new orderjson();
                            JSchema xEnum = new JSchema();
                            if (showComments)
                                xEnum.Title = litteral.name;

                            try
                            {
                                columnTO.nr = litteral.order;
                                columnTO.cElem = xEnum;
                           }
                            catch
                            {
                                columnTO.nr = -1;
                                columnTO.cElem = xEnum;
                                m_log.write("the literal '" + litteral.name + "' in Enumeration '" + d2Enum.name + "' has no value for the order tagged value.", logLevel.Warning);
                            }

                            xSimpleType.Enum.Add(JValue.CreateString(litteral.name));
                            orderSeq1.Add(columnTO);
                        }
                    }

                    // The extending enumerations are marked generated, so doElementRules will not
                    // generate them separately when an attribute uses them.
                    d2EnumExt.isGenerated = true;
                }


                JObject xList = (JObject)xSchema.ExtensionData["definitions"];
                xList.Add((name), xSimpleType);

                d2Enum.isGenerated = true;
                return name;
            }
            else return "";
        }

        /// <summary>
        /// Writes _Name, an open object whose properties are filled by CreateChildOf with
        /// references to every concrete descendant. Relations to this component, and a model root's
        /// top-level $ref, point to this wrapper. For a model root, the version and extension
        /// fields are added to it as well.
        /// </summary>
        private void CreateSuperD2ComponentWrapper(D2Component d2Component, JSchema schema, JObject xList)
        {
            JSchema wrapperComplexType = null;
            string wrapperName = "_" + d2Component.name;
            wrapperComplexType = new JSchema();
            wrapperComplexType.Type =  JSchemaType.Object;
            if (showComments)
                wrapperComplexType.Title = wrapperName;

                wrapperComplexType.AllowAdditionalItems = true;

            if (d2Component is D2ModelRoot)
            {
                CreateVersionAndExtensionAttributes(xList, (D2ModelRoot)d2Component, wrapperComplexType);
            }

            xList.Add(wrapperName, wrapperComplexType);


            CreateChildOf(d2Component, wrapperComplexType);
        }

        /// <summary>
        /// Builds _NameExtensionType and adds it to xList when the first selected level-b extension
        /// child is found. It gets one property per such child, named after the child and referring
        /// to the child's definition in the child's own namespace. Nothing is written when no child
        /// qualifies, which matches the choice CreateExtensionElement makes with the same tests.
        /// </summary>
        private void CreateExtensionType(D2Component d2Component, JSchema schema, ArrayList orderSeq, JObject xList)
        {

            JSchema xExtSeq = null;
            foreach (D2Class child in m_Umlmodel.d2Components.Values)
            {
                if (child is D2Component)
                {
                    D2Component childComp = (D2Component)child;
                    if (childComp.SuperD2Component == d2Component.ID)
                    {
                        if (childComp.isExtension)
                        {
                            if (childComp.extension == "levelb")
                            {
                                if (childComp.generate)
                                {
                                    // The definition is created only once, so later qualifying
                                    // children add properties to the same object.
                                    if (xExtSeq == null)
                                    {
                                        string compName = "_" + d2Component.name + "ExtensionType";
                                        xExtSeq = new JSchema();
                                        xExtSeq.Type =  JSchemaType.Object;
                                        if (showComments)
                                            xExtSeq.Title = compName;

                                        xExtSeq.AllowAdditionalItems = true;

                                        xList.Add(compName, xExtSeq);
                                    }
                                    JSchema childRef = new JSchema();
                                        childRef.Type = JSchemaType.Object;

                                    if (showComments)
                                        childRef.Title = childComp.name;
                                    
                                    // The child is referenced by its plain definition name,
                                    // without a wrapper, even if it has subclasses itself.
                                    string refName = childComp.package.Namespace.schemaFileName + ".json#/definitions/" + childComp.name;
                                    childRef.ExtensionData.Add("$ref", refName );

                                    xExtSeq.Properties.Add(childComp.name, childRef);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds string properties that carry model metadata as defaults: version, modelBaseVersion,
        /// extensionName, extensionVersion, profileName and profileVersion. Only modelBaseVersion
        /// is made required. The last four get a default only when the model value is non-empty,
        /// while version and modelBaseVersion take the model value as it is.
        /// </summary>
        private void CreateVersionAndExtensionAttributes(JObject xlist, D2ModelRoot d2Comp, JSchema schema)
        {
            string version = d2Comp.version;
            JSchema vers1 = new JSchema    ();
            vers1.Type = JSchemaType.String;
            vers1.Default = version;
            
            schema.Properties.Add("version", vers1);


            string modelBaseVersion = d2Comp.modelBaseVersion;


            JSchema versionNode2 = new JSchema    ();
            versionNode2.Type = JSchemaType.String;
            versionNode2.Default = modelBaseVersion;


            schema.Properties.Add("modelBaseVersion", versionNode2);
            schema.Required.Add("modelBaseVersion");

            string extensionName = d2Comp.extensionName;
            JSchema extNamenode = new JSchema();
            extNamenode.Type = JSchemaType.String;
            schema.Properties.Add("extensionName", extNamenode);
            if (!String.IsNullOrEmpty(extensionName))
            {
                extNamenode.Default = extensionName;
            }

            string extensionVersion = d2Comp.extensionVersion;

            JSchema extVNode = new JSchema();
            extVNode.Type = JSchemaType.String;
            schema.Properties.Add("extensionVersion", extVNode);


            if (!String.IsNullOrEmpty(extensionVersion))
            {
                extVNode.Default = extensionVersion;
            }

            string profileNameValue = d2Comp.profileName;
            extVNode = new JSchema();
            extVNode.Type = JSchemaType.String;
            schema.Properties.Add("profileName", extVNode);

            if (!String.IsNullOrEmpty(profileNameValue))
            {
                extVNode.Default = profileNameValue;
            }

            string profileVersionValue = d2Comp.profileVersion;

            extVNode = new JSchema();
            extVNode.Type = JSchemaType.String;
            schema.Properties.Add("profileVersion", extVNode);
            if (!String.IsNullOrEmpty(profileVersionValue))
            {
                extVNode.Default = profileVersionValue;
            }

        }


        /// <summary>
        /// Raises the progress event only when a handler is attached, passing this manager, the
        /// percentage and the state flag.
        /// </summary>
        private void doProgress(int percent, state flag)
        {
            if (RuleSetProgressBarChangedEvent != null)
                RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
        }
    }
}
