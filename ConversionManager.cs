/*
 * Loads a UML model from an XMI file, links its classes, types, relations and packages into a
 * cross-referenced graph, and assigns XML namespaces to packages. It then checks the model against
 * a fixed sequence of rules and hands it to an XML Schema or JSON schema generator. LoadModel must
 * run first, because it builds both m_Umlmodel and the parser manager that CheckModel and
 * GeneratePSM use later. The instance also holds the user-editable namespace list m_nsList and the
 * step/max counters that doProgress turns into progress events. The selection methods copy
 * per-element generate flags between a Selection and the loaded model, or serialize the model as a
 * Selection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace D2_Conversion
{
	/// <summary>
	/// Holds at most one loaded model at a time, and LoadModel replaces it. The namespace list
	/// outlives reloads, because only the constructor and the NsList setter create or replace it.
	/// </summary>
	public class ConversionManager
	{
        #region Delegates

        /// <summary>
        /// Signature of RuleSetProgressBarChangedEvent. The private handlers below share this
        /// parameter list so they can be attached to the parser's and generators' progress events.
        /// </summary>
        public delegate void progressAction(object sender, RuleSetEventArgs e);
		#endregion

		#region private variables

		/// <summary>
		/// Created anew by each LoadModel call. CheckModel calls checkDeadLinks, checkConstraints
		/// and checkDiagramForPackages on it, so CheckModel needs LoadModel to have run first.
		/// </summary>
		XMIParserManager m_xmiParserManager;
		/// <summary>
		/// LoadModel creates a bare instance. CheckModel replaces it with one that has HoldOnError,
		/// Log, simpleTypes and config set.
		/// </summary>
		RulesManager m_rulesManager;
		/// <summary>
		/// Not set by the constructor. It has to be assigned through Log before LoadModel, because
		/// the parser gets it and the linking steps write warnings to it.
		/// </summary>
		Logging m_log;
		string m_XMIFile;
        UmlModel m_Umlmodel;
        /// <summary>
        /// Progress counter. CheckModel reports step/max*100 after each check, with max set to the
        /// number of checks.
        /// </summary>
        int step;
        int max;
        /// <summary>
        /// Holds ns entries that map a package name to a prefix, schema file name and namespace
        /// URI. GetNamespace reads it in order, and editNamespace and resetFileNames write changed
        /// entries back by index.
        /// </summary>
        ArrayList m_nsList;
		#endregion

		#region constructor

		/// <summary>
		/// Starts from config.ShowComments and is passed on to whichever schema generator
		/// GeneratePSM creates.
		/// </summary>
		public bool showComments;
        /// <summary>
        /// Output folder handed to the schema generator. It is not read anywhere else in this
        /// class.
        /// </summary>
        string m_targetPath;
        /// <summary>
        /// LoadModel resets this to false. When it is true, GeneratePSM prunes unused classes
        /// before generating, and the generator receives the flag as well.
        /// </summary>
        public bool selectionFeature;
        /// <summary>
        /// Passed to every parser, rules and generator manager this class creates.
        /// </summary>
        IDialogService dialogService;
        /// <summary>
        /// Held by reference, so the HoldOnError setter and any other holder of the same
        /// Configuration object see each other's changes.
        /// </summary>
        Configuration config;
        /// <summary>
        /// Only stores its inputs and creates an empty namespace list. XMIFile and Log must be set
        /// before LoadModel is called.
        /// </summary>
        public ConversionManager(Configuration configinput,IDialogService dialogService)
		{
            this.dialogService = dialogService;
            m_nsList = new ArrayList();
            this.config = configinput;
			showComments = config.ShowComments;
		}
		#endregion

		#region Public property
        public string TargetPath
        {
            get{ return m_targetPath;}
            set { m_targetPath = value; }
        }
		/// <summary>
		/// Returns the live list rather than a copy. Replacing it changes what GetNamespace and the
		/// namespace-editing methods work on.
		/// </summary>
		public ArrayList NsList
        {
            get { return m_nsList; }
            set { m_nsList = value; }
        }



		/// <summary>
		/// Writes straight through to config, so the new value applies to every later LoadModel and
		/// CheckModel.
		/// </summary>
		public bool HoldOnError
		{
			get{ return config.HoldOnError; }
			set{ config.HoldOnError = value;}
		}

		#endregion

		#region events

        /// <summary>
        /// Fired by doProgress. Its percentage is the parser's load percentage while loading,
        /// step/max during checks, and the generator's conversion percentage during generation.
        /// </summary>
        public event progressAction RuleSetProgressBarChangedEvent;		      // Progress change event

		#endregion

		#region public Property

        /// <summary>
        /// Normally set by LoadModel. Assigning a model here skips the linking steps, so
        /// relationReferences, superclass objects and namespaces are not filled in.
        /// </summary>
        public UmlModel Umlmodel
		{
			get{ return m_Umlmodel; }
		set{ m_Umlmodel = value; }
		}

		public string XMIFile
		{
			get{ return m_XMIFile; }
			set{ m_XMIFile = value; }
		}

		public Logging Log
		{
			get{ return m_log; }
			set{ m_log = value; }
		}

		public Configuration Config
		{
			get{ return config; }
		}

		#endregion

		#region Internal Property
		internal XMIParserManager XMIParserManager
		{
			get{ return m_xmiParserManager; }
			set{ m_xmiParserManager = value; }
		}

		internal RulesManager RulesManager
		{
			get{ return m_rulesManager; }
			set{ m_rulesManager = value; }
		}
		#endregion
		
		#region public methods

		#region Load methods
		/// <summary>
		/// Parses the XMI file, then links the model in a set order. Relations get their owner and
		/// back-references, superclass IDs become objects and child lists, packages get namespaces,
		/// cross-namespace references are collected, and enumeration extensions are linked. The
		/// extension level is decided last, and namespaces are rebuilt if that level is C.
		/// </summary>
		public void LoadModel()
        {
            step = 0;
            max = 8;
            this.m_xmiParserManager = new XMIParserManager(dialogService);
            // Forwards the parser's load progress to this class's event while LoadXMIData runs.
            m_xmiParserManager.RuleSetProgressBarChangedEvent += new XMIParserManager.progressAction(m_xmiParserManager_ProgressBarChangedEvent);

            m_xmiParserManager.Log = m_log;
            m_xmiParserManager.HoldOnError = config.HoldOnError;
            // Replaces any previously loaded model. Every later step works on this new object.
            m_Umlmodel = m_xmiParserManager.LoadXMIData(m_XMIFile);
            CreateReferenceRelations(m_Umlmodel);
            CreateSuperD2ComponentObject(m_Umlmodel);
            CreateSuperD2ComponentChildren(m_Umlmodel);
            // Runs before the extension level is decided below. Packages without an entry in
            // m_nsList therefore get default URIs based on whatever extensionLevel the parser left
            // in the model.
            SetupNamespaces(m_nsList, m_Umlmodel);   
            // Needs the Namespace objects set by SetupNamespaces, because it compares each
            // component's package namespace with each namespace.
            CreateReferenceNamespaces(m_Umlmodel);
            SetEnumValues(m_Umlmodel);
            selectionFeature = false;
            // A bare rules manager; CheckModel replaces it before running any rule.
            m_rulesManager = new RulesManager(dialogService);
            //if check model complience
            if(config.CheckLevelACompliance)
            {
                // Called only with true here. The level becomes LevalA or LevelB when the Level A
                // comparison succeeds, and LevelC when it fails or the base file is missing.
                m_Umlmodel.extensionLevel = CheckModelExtensionLevel(m_Umlmodel, config.CheckLevelACompliance);
            }
            else
            {
				// Without the compliance check, the model is treated as an unextended Level A
				// model.
				m_Umlmodel.extensionLevel = ExtensionLevel.LevalA;
            }

            if(m_Umlmodel.extensionLevel == ExtensionLevel.LevelC)
            {
                // Level C takes its URI and file-name prefixes from different config values.
                // SetupNamespaces clears the dictionary and creates new Namespace objects, so the
                // reference lists are collected again on the next line.
                SetupNamespaces(m_nsList, m_Umlmodel);
                CreateReferenceNamespaces(m_Umlmodel);
            }
        }

        /// <summary>
        /// Clears model.namespaces and calls SetNamespaces for each entry of model.packages;
        /// SetNamespaces then recurses into child packages. Namespaces are rebuilt from scratch on
        /// every call, so edits to m_nsList take effect here.
        /// </summary>
        private void SetupNamespaces(ArrayList nsList, UmlModel model)
        {
			// Reset namespaces
			model.namespaces.Clear();
            // Start setting namespaces from root
            foreach (D2Package package in model.packages)
            {
                SetNamespaces(nsList, package, model);
            }
        }
        /// <summary>
        /// Resolves one package's namespace, copies its name to the package's classes, and recurses
        /// into child packages. A package named in m_nsList gets the configured URI and file name.
        /// A D2Namespace or D2ExternalNamespace package gets a default URI built from config and
        /// the extension level. Any other package inherits its parent's Namespace. Namespaces are
        /// keyed by URI, so packages that map to the same URI share one Namespace, and its package
        /// is the first one seen.
        /// </summary>
        private void SetNamespaces(ArrayList nsList, D2Package package, UmlModel model)
        {

            // First try to find namespace from m_nsList
            ns nsTemp = GetNamespace(package.name);

            //if namespaces found
            if (nsTemp.name != null)
            {
                // Replaces the [modelBaseVersion] placeholder in the configured values. For
                // example, "ns/[modelBaseVersion]/core" with modelBaseVersion "3" becomes
                // "ns/3/core".
                string namespacename = nsTemp.namespacename.Replace("[modelBaseVersion]", model.modelBaseVersion);
                string schemafilename = nsTemp.filename.Replace("[modelBaseVersion]", model.modelBaseVersion);
                
                // The URI is already registered, so the existing Namespace is reused.
                // NamespaceName is then the name of the package that first created it, not this
                // package's own name.
                if (model.namespaces.ContainsKey(namespacename))
                {
                    package.Namespace = model.namespaces[namespacename];
                    package.NamespaceName = package.Namespace.package.name;
                }
                else
                {
                    // This package becomes the owner of the new Namespace.
                    // CreateReferenceNamespaces later walks this package's subtree to find child
                    // namespaces.
                    Namespace ns = new Namespace();
                    ns = new Namespace();
                    ns.nsPrefix = nsTemp.prefix;
                    ns.namespacedef = namespacename;
                    ns.schemaFileName = schemafilename;
                    ns.package = package;
                    model.namespaces.Add(namespacename, ns);
                    package.Namespace = ns;
                    package.NamespaceName = package.Namespace.package.name;                    
                }
            }
            else
            {
                // We have a generic package in the model
                string tempNsName="";
                string tempschemaFileName="";
                // Create a default namespace
                switch (model.extensionLevel)
                {
                    case ExtensionLevel.LevalA:
                        // Levels A and B share the same prefixes. For example, a namespace prefix
                        // "P", a file prefix "F" and version "3" give the URI start "P3/" and the
                        // file start "F_3_".
                        tempNsName = this.config.DATEXIINamespaceFirstPart + model.modelBaseVersion + "/";
                        tempschemaFileName = this.config.DATEXIISchemaFileNameFirstPart + "_" +model.modelBaseVersion +"_";
                        break;
                    case ExtensionLevel.LevelB:
                        tempNsName = this.config.DATEXIINamespaceFirstPart + model.modelBaseVersion + "/";
                        tempschemaFileName = this.config.DATEXIISchemaFileNameFirstPart + "_" + model.modelBaseVersion + "_";
                        break;
                    case ExtensionLevel.LevelC:
                         // Level C uses its own config prefixes. Any other level leaves both parts
                         // empty, so the URI is just the converted package name.
                         tempNsName = this.config.LevelCNamespaceFirstpart + model.modelBaseVersion + "/";
                         tempschemaFileName = this.config.LevelCSchemaFileNameFirstpart + "_" + model.modelBaseVersion + "_";
                        break;
                    default:
                        tempNsName="";
                        tempschemaFileName = "";
                        break;
                }
                // First check if we have a new namespace
                if(package is D2Namespace)
                {
                    var tempns= (D2Namespace)package;
                    // Only the URI goes through Util.getLCC; the schema file name appends the
                    // package name unchanged.
                    string newNs = tempNsName + Util.getLCC(package.name);
                    string newSchemaFilename = tempschemaFileName + package.name;
                    
                    
                    if (model.namespaces.ContainsKey(newNs))
                    {
                        package.Namespace = model.namespaces[newNs];
                        package.NamespaceName = package.Namespace.package.name;                        
                    }
                    else
                    {
                        Namespace ns = new Namespace();
                        // Unlike a configured entry, the prefix comes from the D2Namespace package
                        // itself.
                        ns.nsPrefix = tempns.prefix;
                        ns.namespacedef = newNs;
                        ns.schemaFileName = newSchemaFilename;
                        ns.package = package;
                        model.namespaces.Add(newNs, ns);
                        package.Namespace = ns;
                        package.NamespaceName = package.Namespace.package.name;                        
                    }
                }
                // Same handling as above for external namespaces. The prefix is read from the
                // D2ExternalNamespace package.
                if(package is D2ExternalNamespace)
                {
                    var tempns = (D2ExternalNamespace)package;
                    string newNs = tempNsName + Util.getLCC(package.name);
                    string newSchemaFilename = tempschemaFileName + package.name;


                    if (model.namespaces.ContainsKey(newNs))
                    {
                        package.Namespace = model.namespaces[newNs];
                        package.NamespaceName = package.Namespace.package.name;
                    }
                    else
                    {
                        Namespace ns = new Namespace();
                        ns.nsPrefix = tempns.prefix;
                        ns.namespacedef = newNs;
                        ns.schemaFileName = newSchemaFilename;
                        ns.package = package;
                        model.namespaces.Add(newNs, ns);
                        package.Namespace = ns;
                        package.NamespaceName = package.Namespace.package.name;
                    }
                }
                // Not a new namespace then.
                if(!(package is D2Namespace) && !(package is D2ExternalNamespace))
				{
					// A plain package takes its parent's Namespace. This works because recursion
					// handles a parent before its children. A plain root package keeps whatever
					// Namespace value it already had.
					if(package.parent != null) {
	                    package.Namespace = package.parent.Namespace;
	                    package.NamespaceName = package.Namespace.package.name;											

					}
                }
            }
            // Classes copy their package's namespace name, which is what the generators read.
            foreach (D2Class component in package.classes)
            {
                component.NamespaceName = package.NamespaceName;
            }           
            // Children are visited after the parent has its Namespace, so inheriting from the
            // parent works.
            foreach (D2Package childPackage in package.packages)
            {
                SetNamespaces(nsList, childPackage, model);
            }
			if(package.parent == null)
			{
				// This is a root package element so we need to populate the co types
                foreach (D2Type t in model.d2Types.Values)
                {
					// Runs when each root's subtree is finished and touches every type each time.
					// The run after the last root sees every package's final name.
					t.NamespaceName = t.package.NamespaceName;
                }
			}

        }
        /// <summary>
        /// Get the string representation of a namespace from its name
        /// </summary>
        private ns GetNamespace(string package)
        {
            // Linear search by exact package name where the first match wins, so a later duplicate
            // entry is never found.
            ns temp = new ns();
                for (int i = 0; i < m_nsList.Count; i++)
                {
                    temp = (ns)m_nsList[i];
                    if (temp.name == package)
                    {
                        return temp;
                    }
                }
            return new ns();
        }


        /// <summary>
        /// Walks the whole subtree below package and adds every distinct child namespace other than
        /// ns itself. Children with no Namespace are skipped, but their own children are still
        /// visited.
        /// </summary>
        private void AddChildNamespaces(D2Package package,Namespace ns)
        {
            foreach(var childPackage in package.packages)
            {
				if(childPackage.Namespace != null)
				{
	                if (childPackage.Namespace != ns)
	                {
	                    if (!ns.ReferenceNamespaces.Contains(childPackage.Namespace))
	                        ns.ReferenceNamespaces.Add(childPackage.Namespace);
	                }
				}
                AddChildNamespaces(childPackage, ns);
            }
        }

        /// <summary>
        /// For each namespace, collects the other namespaces its content depends on without
        /// duplicates. These come from child packages, relation targets, attribute types and
        /// non-extension supertypes. For extensions and for a D2ModelRoot, the dependency is
        /// recorded in the other direction. Every component is scanned once for each namespace.
        /// </summary>
        private void CreateReferenceNamespaces(UmlModel model)
        {
            foreach (var ns in model.namespaces.Values)
            {
                // Add child namespaces
                if (ns.package != null)
                {
                    AddChildNamespaces(ns.package, ns);              
                }
                // finde all d2 components that belong to the namespace
                foreach (var component in model.d2Components.Values)
                {
                    if (component.package.Namespace == ns)
                    {
                        if (component is D2Component)
                        {
                            D2Component d2component = (D2Component)component;

                            foreach (D2Relation relation in d2component.relations)
                            {
                                // An unknown relation target is logged as a warning and adds no
                                // reference.
                                if(this.m_Umlmodel.d2Components.ContainsKey(relation.target))
                                {

                                    D2Class class2 = this.m_Umlmodel.d2Components[relation.target];
                                    if(class2.package.Namespace != ns)
                                    {
                                        if (!ns.ReferenceNamespaces.Contains(class2.package.Namespace))
                                            ns.ReferenceNamespaces.Add(class2.package.Namespace);
                                    }
                                }
                                else
                                {
                                    m_log.write("Found association on class " + d2component.name + " that points to a target that does not exist", logLevel.Warning);
                                }
                            }
                            foreach (D2Attribute attrib in d2component.attributes)
                            {
                                D2Type tempType = null;
                                // A null or unknown attribute type is logged as a warning and adds
                                // no reference.
                                if ((attrib.type != null) && (model.d2Types.TryGetValue(attrib.type, out tempType)))
                                {
                                    if (tempType.package.Namespace != ns)
                                    {
                                        if (!ns.ReferenceNamespaces.Contains(tempType.package.Namespace))
                                            ns.ReferenceNamespaces.Add(tempType.package.Namespace);
                                    }
                                }
                                else
                                {
                                    m_log.write("Found unknown type on attribute " + attrib.name + " on class;" + d2component.name, logLevel.Warning);
                                }
                            }                    
                            if (d2component.SuperD2ComponentObject != null)
                            {
                                // For an extension, the supertype's namespace gets the reference
                                // to this namespace, not the other way round.
                                if (d2component.isExtension)
                                {
                                    if (d2component.SuperD2ComponentObject.package.Namespace != ns)
                                    {
                                        if(!d2component.SuperD2ComponentObject.package.Namespace.ReferenceNamespaces.Contains(ns))
                                            d2component.SuperD2ComponentObject.package.Namespace.ReferenceNamespaces.Add(ns);
                                    }
                                }
                                else
                                {
                                    if (d2component.SuperD2ComponentObject.package.Namespace != ns)
                                    {
                                        if (!ns.ReferenceNamespaces.Contains(d2component.SuperD2ComponentObject.package.Namespace))
                                            ns.ReferenceNamespaces.Add(d2component.SuperD2ComponentObject.package.Namespace);
                                    }

                                }
                            }
                            // A model root declared outside the root package's namespace makes the
                            // root namespace reference this one.
                            if (component is D2ModelRoot)
                            {
								if (component.package.Namespace != m_Umlmodel.rootPackage.Namespace)
                                {
                                    if (!m_Umlmodel.rootPackage.Namespace.ReferenceNamespaces.Contains(ns))
                                        m_Umlmodel.rootPackage.Namespace.ReferenceNamespaces.Add(ns);   
                                }
                            }
                        }                                         
                    }
                }
            }
        }

        /// <summary>
        /// Sets each relation's owning component, then gives every class, including those that are
        /// not a D2Component, the list of relations that point at it. UncheckUnusedTypes later uses
        /// relationReferences.Count to decide whether a class is referenced.
        /// </summary>
        private void CreateReferenceRelations(UmlModel p_model)
        {
            //Run through all components
            foreach (var component in p_model.d2Components.Values)
            {
                //if component return component
                if (component is D2Component)
                {
                    D2Component myComponent = (D2Component)component;

                    foreach(D2Relation relation in myComponent.relations)
                    {
                        // Back-pointer from the relation to its owner.
                        relation.Component = myComponent;
                    }
                }

                //check if other components has association to the component
                List<D2Relation> referenceRelations = FindAllReferenceRelations(p_model, component);

                //insert referencerelations and suppressed referencerelations in component
                foreach (D2Relation relation in referenceRelations)
                {
                    // Skips relations already present, so a class never lists the same incoming
                    // relation twice.
                    if (!component.relationReferences.Contains(relation))
                        component.relationReferences.Add(relation);
                }
            }
        }

        /// <summary>
        /// Turns each D2Component's SuperD2Component ID into the superclass object. If the ID is
        /// not in the model, a warning is logged and SuperD2ComponentObject stays as it was.
        /// </summary>
        private void CreateSuperD2ComponentObject(UmlModel p_model)
        {
            //Run through all components
            foreach (var component in p_model.d2Components.Values)
            {
                //if component return component
                if (component is D2Component)
                {
                    D2Component myComponent = (D2Component)component;
                    if (myComponent.SuperD2Component != null)
                    {
                        if (p_model.d2Components.ContainsKey(myComponent.SuperD2Component))
                        {
                            myComponent.SuperD2ComponentObject = p_model.d2Components[myComponent.SuperD2Component];
                        }
                        else
                        {
                            m_log.write("Found unknown generalization on class " + myComponent.name, logLevel.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each enumeration marked as an extension, links it to the enumeration named by
        /// SuperD2Enum. It marks that parent as extended and adds the child to the parent's
        /// extendedChildren. An unknown parent is logged and that enumeration is skipped.
        /// </summary>
        private void SetEnumValues(UmlModel p_model)
        {
            //Run through all components
            foreach (var Type in p_model.d2Types.Values)
            {
                //if component return component
                if (Type is D2Enumeration)
                {
                    D2Enumeration myEnumeration = (D2Enumeration)Type;
                    if (myEnumeration.isExtension) {
                        if (!p_model.d2Types.ContainsKey(myEnumeration.SuperD2Enum))
                        {
                            m_log.write("Found unknown generalization on enumeration " + myEnumeration.name, logLevel.Warning);
                            continue;
                        }
                        D2Enumeration parent = (D2Enumeration)p_model.d2Types[myEnumeration.SuperD2Enum];
                        myEnumeration.superD2EnumObject = parent;
                        parent.isExtended = true;
                        // Each extending enumeration is added once per call. The model is new on
                        // each load, so the list starts from what the parser set.
                        parent.extendedChildren.Add(myEnumeration);
                    }
                }
            }
        }

        /// <summary>
        /// Compares every class with every other class, so its cost grows with the square of the
        /// class count. Any class whose ID equals a D2Component's SuperD2Component gets that
        /// component as a child. It matches raw IDs, so it does not depend on
        /// CreateSuperD2ComponentObject having succeeded.
        /// </summary>
        private void CreateSuperD2ComponentChildren(UmlModel p_model)
        {
            //Run through all Components
            foreach (var parent in p_model.d2Components.Values)
            {
                foreach (var child in p_model.d2Components.Values)
                {
                    if(parent.ID == child.SuperD2Component)
                    {
                        if(child is D2Component)
                        {
                            D2Component tempChild = (D2Component)child;
                            parent.SuperD2ComponentChildren.Add(tempChild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans every relation of every D2Component and returns the distinct relations whose
        /// target equals the given class's ID. The result is empty when nothing points at the
        /// class.
        /// </summary>
        private List<D2Relation> FindAllReferenceRelations(UmlModel p_model, D2Class p_D2Component)
        {
            List<D2Relation> referenceRelations = new List<D2Relation>();
            //Run through all components
            foreach (var component in p_model.d2Components.Values)
            {
                //if component return component
                if (component is D2Component)
                {
                    D2Component myComponent = (D2Component)component;
                    
                    //find association realations on all components
                    foreach (D2Relation relation in myComponent.relations)
                    {
						//add all association relations
							if (relation.target.CompareTo(p_D2Component.ID) == 0)
							{
								if (!referenceRelations.Contains(relation))
									referenceRelations.Add(relation);
							}
                    }
                }                    
            }
            return referenceRelations;
        }

        /// <summary>
        /// event to timer in schemaGenerationManager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_schemaGenerationManager_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
        {
            // The generators report their progress as PercentConv.
            doProgress(e.PercentConv, e.CurrState);
        }

        /// <summary>
        /// event to progresbar during read src filr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_xmiParserManager_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
        {
            // The parser reports its progress as PercentLoad.
            doProgress(e.PercentLoad, e.CurrState);
        }
		#endregion

        #region Level C methods
        /// <summary>
        /// Decides the level from the parameter, not from config. With true, a compliant model is
        /// LevelB if any component or enumeration is an extension, LevalA otherwise, and LevelC if
        /// it is not compliant. With false, the result is always LevelC.
        /// </summary>
        public ExtensionLevel CheckModelExtensionLevel(UmlModel model, bool checkLevelACompliance)
        {
			ExtensionLevel modelExtensionLevel = ExtensionLevel.LevalA;

                if (checkLevelACompliance)
                {
                    //check basemodel comliance here
                    bool complianceWithLevelA = CheckComplianceLevelA();

                    if (complianceWithLevelA)
                    {
                        //compliant with level a. Check if it is extended. I so set to level b, else level a
                        if (IsModelExtended())
                            modelExtensionLevel = ExtensionLevel.LevelB;
                        else
							modelExtensionLevel = ExtensionLevel.LevalA;
                    }
                    else
                    {
						modelExtensionLevel = ExtensionLevel.LevelC;
                    }
                }
                else
                    modelExtensionLevel = ExtensionLevel.LevelC;



                return modelExtensionLevel;
        }

        /// <summary>
        /// Reads the loaded model field rather than a parameter. It returns true at the first
        /// D2Component or D2Enumeration with isExtension set, and false when none exists.
        /// </summary>
        public bool IsModelExtended()
        {
            //Run through all components
            foreach (var component in m_Umlmodel.d2Components.Values)
            {
                //if component return component
                if (component is D2Component)
                {
                    D2Component myComponent = (D2Component)component;
                    if (myComponent.isExtension)
                        return true;
                }
            }
            foreach (var type in m_Umlmodel.d2Types.Values)
            {
                if (type is D2Enumeration)
                {
                    D2Enumeration myEnumeration = (D2Enumeration)type;
                    if (myEnumeration.isExtension)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the loaded model with a saved Level A selection file. It returns true only when
        /// the file can be read and the comparison succeeds. A missing file, a failed comparison or
        /// any exception all give false, each with its own log message.
        /// </summary>
        public bool CheckComplianceLevelA()
        {
            ModelComparer comparer = new ModelComparer();
            comparer.log = m_log;
            
            bool baseModelCompliance = false;

            //read basemodel from file
			string baseSelectionFile = "LevelAModel"+ m_Umlmodel.modelBaseVersion + ".sbm";
			// Without a configured base path, the file name stays relative to the process's
			// current directory.
			if (!string.IsNullOrEmpty(config.BaseFilePath))
			{
				baseSelectionFile = Path.Combine(config.BaseFilePath, baseSelectionFile);
			}
			
            //compare with source model

			try
			{
				Selection baseSelection= comparer.DeSerialize(baseSelectionFile);

                // The comparer's DeSerialize returns null when the file cannot be loaded, which is
                // logged as information rather than as an error.
                if (baseSelection == null)
                {
                    m_log.write("Could not check compliance with Level A. Expected file " + baseSelectionFile + " was not found", logLevel.Info);
                }
                else
                {
                    m_log.write("Start checking compliance with Level A", logLevel.Info);
                    bool aBaseModelCompliance = comparer.CompareModelWithBaseSelection(m_Umlmodel, baseSelection);

                    if (aBaseModelCompliance)
                    {
                        m_log.write("Model is compliant with Level A", logLevel.Info);
                        baseModelCompliance = true;
                    }
                    else
                    {
                        m_log.write("Model is NOT compliant with Level A", logLevel.Warning);
                    }
                }				
			}
			catch
			{
				m_log.write("Exception was thrown during compliance check. Cannot determine if model is  compliant with Level A", logLevel.Info);
			}

            return baseModelCompliance;
        }
        #endregion

		#region Check_Source_methods
		/// <summary>
		/// Runs 27 checks in a fixed order. A failed check sets error but does not stop the run, so
		/// every problem is logged in one pass. Only check 27 stops at once, whatever HoldOnError
		/// is set to. At the end, HoldOnError decides whether the errors block conversion.
		/// </summary>
		public bool CheckModel()
		{
			bool error, complianceWithLevelA;
			error = false; 
           
            
            // Runs the Level A comparison again, which writes its outcome to the log.
            if (config.CheckLevelACompliance)
            {
                //check compliance with lavel A. Does not matter if model is extended or not
                complianceWithLevelA = CheckComplianceLevelA();
            }			

			// A freshly configured rules manager is built on every call, so settings changed since
			// the last run are picked up.
			m_rulesManager = new RulesManager(dialogService);
			m_rulesManager.HoldOnError = config.HoldOnError;
			m_rulesManager.Log = m_log;
			m_rulesManager.simpleTypes = config.simpleTypes;
			m_rulesManager.config = config;
			m_log.write("Start checking the constrains", logLevel.Info);

		    step = 0;
            // Equal to the number of checks, so the final progress update reports 100.
            max = 27;
            

			//1
			if (!m_xmiParserManager.checkDeadLinks())
				error = true;
			step++;
			// The percent is truncated; after check 5, for example, 5/27*100 = 18.5, which becomes
			// 18.
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//2
			if (!m_xmiParserManager.checkConstraints())
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//3
			m_rulesManager.CheckModelVersion(m_Umlmodel);
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//4
			m_rulesManager.CheckPackageDefinitions(m_Umlmodel);
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//5
			if (!m_rulesManager.CheckExtensions(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//6
			if (!m_rulesManager.CheckAttributeScope(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//7
			if (!m_rulesManager.CheckOrderNumbers(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//8 check existens of valids datatypes
			if (!m_rulesManager.CheckAttributeValidDataType(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//9 check attributes of attributes
			if (!m_rulesManager.CheckAttributeAttribute(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//10
			if (!m_rulesManager.CheckRolesForDefinitions(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//11 check cycles
			if (!m_rulesManager.checkCycles(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

			//12 check DATEX simpleTypes
			if (!m_rulesManager.CheckSimpleTypes(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 13
			if (!m_rulesManager.checkNamingConventions(m_Umlmodel))
				error = true;
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 14
            if (!m_rulesManager.CheckClassDefinitions(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 15
            if (!m_rulesManager.CheckAttributeDefinitions(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 16
            if (!m_rulesManager.CheckEnumAndDatatypeDefinitions(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 17
            if (!m_rulesManager.CheckSchemaType(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 18
            if (!m_rulesManager.CheckTargetClass(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 19
            if (!m_rulesManager.CheckFacetsOnAttribute(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 20
            if (!m_rulesManager.CheckClassNameScope(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 21
            if (!m_rulesManager.CheckTypeNameScope(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 22
            if (!m_rulesManager.CheckNamespaceNameScope(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 23
            if (!m_rulesManager.CheckExternalNamespace(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            // 24
            if (!m_rulesManager.CheckExternalComponents(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            //25
            if (!m_rulesManager.CheckLevelCNamespaceAndSchema(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

            //26
            if (!m_rulesManager.CheckNamespacePrefix(m_Umlmodel))
                error = true;
            step++;
            doProgress((int)(((float)step / (float)max) * 100), state.check);

			//27
			if (!m_xmiParserManager.checkDiagramForPackages())
			{
				m_log.write("checking of the constrains finished with errors and conversion will be stopped", logLevel.Info);
				// Returns before the last progress update, so the bar stops at 26/27, about 96
				// percent.
				return false;
			}
			step++;
			doProgress((int)(((float)step / (float)max) * 100), state.check);


			// With HoldOnError on, any earlier failure stops conversion; with it off, the same
			// errors are only logged.
			if(config.HoldOnError)
			{
				if(error)
				{
					m_log.write("checking of the constrains finished with errors and conversion will be stopped", logLevel.Info);
					return false;
				}
				else
				{
					m_log.write("checking the constrains successful finished", logLevel.Info);
				}
			}
			else 
			{
				if(error)
				{
					m_log.write("checking of the constrains finished with errors, but conversion continued", logLevel.Info);
				}
				else
				{
					m_log.write("checking the constrains successful finished", logLevel.Info);
				}
			}
			// Also reached when errors occurred and HoldOnError is off, so true does not mean the
			// model passed every check.
			return true;

    

		}

        #endregion
		#region Generate_methods

		/// <summary>
		/// Generation always starts by re-running every check, and returns false if they stop
		/// conversion. Generated flags are reset and, with selectionFeature on, unused classes are
		/// pruned. The matching generator then gets the shared model and namespace list.
		/// </summary>
		public bool GeneratePSM(PSM psm)
		{			
			if (!CheckModel())
				return false;
			// Resets isGenerated, so no flag from a previous run carries into this one.
			ClearIsGenerated();

            if (selectionFeature)
            {
                // Runs after the user's selection has been applied to the generate flags, because
                // it reads and can overwrite them.
                UncheckUnusedTypes(m_Umlmodel);
            }
            
			switch(psm)
			{
				case PSM.XMLSchema:
				{
					m_log.write("Start generating schema.. ", logLevel.Info);
					// Gets the same model object and namespace list by reference, not copies, and
					// its progress is forwarded through this class's event.
					SchemaGenerationManager s = new SchemaGenerationManager(dialogService, config);
					s.selectionFeature = this.selectionFeature;
					s.Log = m_log;
					s.RuleSetProgressBarChangedEvent += new SchemaGenerationManager.progressAction(m_schemaGenerationManager_ProgressBarChangedEvent);
					s.Umlmodel = m_Umlmodel;
					s.NsList = this.m_nsList;
					s.showComments = this.showComments;
					s.TargetPath = this.m_targetPath;
					return s.GenerateSchema();
				}
				case PSM.JSON:
				{
					m_log.write("Start generating schema.. ", logLevel.Info);
					JsonSchemaGenerationManager s = new JsonSchemaGenerationManager(dialogService, config);
					s.selectionFeature = this.selectionFeature;
					s.Log = m_log;
					s.RuleSetProgressBarChangedEvent += new JsonSchemaGenerationManager.progressAction(m_schemaGenerationManager_ProgressBarChangedEvent);
					s.Umlmodel = m_Umlmodel;
					s.NsList = this.m_nsList;
					s.showComments = this.showComments;
					s.TargetPath = this.m_targetPath;
					return s.GenerateSchema();
				}
			
			}
			// Reached only for a PSM value other than XMLSchema and JSON, which returns true
			// without generating anything.
			return true;
		}


		/// <summary>
		/// Recomputes generate for classes with subclasses, and for their superclass, from whether
		/// any subclass or own relation is generated. It then switches off classes nothing uses.
		/// The dictionary order affects results, because a parent's flag can be read before or
		/// after its children are recomputed.
		/// </summary>
		private void UncheckUnusedTypes(UmlModel model)
		{
			foreach (D2Class _component in model.d2Components.Values)
			{
			    if(_component.SuperD2ComponentChildren.Count > 0)
                {
                    _component.generate = CheckRecursiveIfClassIsUsed(_component);

                    if(_component.SuperD2Component != null && model.d2Components.ContainsKey(_component.SuperD2Component))
                    {
                        D2Class parent = model.d2Components[_component.SuperD2Component];
                        parent.generate = CheckRecursiveIfClassIsUsed(parent);
                    }
                }

			    // A class is dropped only when all of these hold: no incoming relations, no
			    // subclasses, no resolved superclass, not a D2ModelRoot, and no rootElement. This
			    // can override a generate flag that the selection set to true.
			    if ((_component.relationReferences.Count == 0) && (_component.SuperD2ComponentChildren.Count == 0) && (_component.SuperD2ComponentObject == null) && (!(_component is D2ModelRoot))
			        && !(_component is D2Component && ((D2Component)_component).rootElement != null))
			    {
			        _component.generate = false;
			    }
			}
			
		}

        /// <summary>
        /// Returns true when a direct subclass has generate set or has a used descendant itself, or
        /// when any of the class's own relations has generate set. Subclasses are found by matching
        /// their SuperD2Component against the class ID.
        /// </summary>
        private bool CheckRecursiveIfClassIsUsed(D2Class component)
        {
            bool usedChild = false;
            foreach (D2Class _child in m_Umlmodel.d2Components.Values)
            {
                if(component.ID == _child.SuperD2Component)
                {
                    if(_child.generate)
                    {
                        usedChild = true;
                    }
                    else
                    {
                        bool check = CheckRecursiveIfClassIsUsed(_child);
                        if(check)
                        {
                            usedChild = true;
                        }
                    }
                }
                    //Check for associations if the component is a D2Component
                if(!usedChild)
                {
                    if(component is D2Component)
                    { 
                        foreach(D2Relation _relation in ((D2Component)component).relations)
                        {
                            if(_relation.generate)
                            {
                                usedChild = true;// Relation found
                            }
                        }
                    }
                }
            }
            return usedChild;
        }

		/// <summary>
		/// Clears isGenerated on every class and type so each generation run starts from an
		/// unmarked model.
		/// </summary>
		private void ClearIsGenerated()
		{
			foreach(D2Class component in m_Umlmodel.d2Components.Values)
			{
				component.isGenerated = false;
			}
			foreach(D2Type type in m_Umlmodel.d2Types.Values)
			{
				type.isGenerated = false;
			}		
		}

        /// <summary>
        /// set all packages, all components, all attributes and all relations in the model to generate
        /// </summary>
        public void SetGenerate()
        {
            //set all packages to generate
            foreach (D2Package _package in m_Umlmodel.packages)
            {
                // Turns on every selectable element; ClearGenerate below is its exact inverse.
                // Attributes and relations are reached only through D2Component, since other class
                // kinds have no such lists here.
                _package.generate = true;
            }

            //set all components and all attributes to generate
            foreach (D2Class _component in m_Umlmodel.d2Components.Values)
            {
                _component.generate = true;

                if (_component is D2Component)
                {
                    D2Component myComponent = (D2Component)_component;
                    foreach (D2Attribute _attribute in myComponent.attributes)
                    {
                        _attribute.generate = true;
                    }
                    foreach (D2Relation _relation in myComponent.relations)
                    {
                        _relation.generate = true;
                    }
                }
            }

            //set all enum literals to generate
            foreach (D2Type _type in m_Umlmodel.d2Types.Values)
            {
                if (_type is D2Enumeration)
                {
                    D2Enumeration myEnum = (D2Enumeration)_type;
                    foreach (D2Litteral _litteral in myEnum.d2Litteral)
                    {
                        _litteral.generate = true;
                    }
                }
            }
        }

        /// <summary>
        /// clear all generate property on all packages, all components, all attributes and all relations in the model.
        /// </summary>
        public void ClearGenerate()
        {
            //clear all generates on all packages
            foreach (D2Package _package in m_Umlmodel.packages)
            {
                // Everything starts switched off, and UpdateModelWithSelection then turns on only
                // what the selection carries.
                _package.generate = false;
            }

            //clear all generates on all components and all attributes
            foreach (D2Class _component in m_Umlmodel.d2Components.Values)
            {
                _component.generate = false;

                if (_component is D2Component)
                {
                    D2Component myComponent = (D2Component)_component;
                    foreach (D2Attribute _attribute in myComponent.attributes)
                    {
                        _attribute.generate = false;
                    }
                    foreach (D2Relation _relation in myComponent.relations)
                    {
                        _relation.generate = false;
                    }
                }
            }

            //clear all enum literals generates
            foreach (D2Type _type in m_Umlmodel.d2Types.Values)
            {
                if (_type is D2Enumeration)
                {
                    D2Enumeration myEnum = (D2Enumeration)_type;
                    foreach (D2Litteral _litteral in myEnum.d2Litteral)
                    {
                        _litteral.generate = false;
                    }
                }
            }
        }
		#endregion

		#region Namespace_methods
		/// <summary>
		/// Does nothing when no handler is attached, so the checks and loading also run without a
		/// progress display.
		/// </summary>
		private void doProgress(int percent, state flag)
		{
            if (RuleSetProgressBarChangedEvent != null)
			{
                RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
			}
		}

		/// <summary>
		/// Short form: the schema file name defaults to the package name, and namespacename stays
		/// at its default.
		/// </summary>
		public void addNamespace(string name, string pref)
		{
			ns temp;
			temp = new ns();
			temp.name = name;
			temp.prefix = pref;
			temp.filename = name;
			m_nsList.Add(temp);
		}
		/// <summary>
		/// Full form: later calls for the same name append another entry, but GetNamespace only
		/// ever finds the first one.
		/// </summary>
		public void addNamespace(string name, string pref, string filename, string namespacename)
		{
			ns temp;
			temp = new ns();
			temp.name = name;
			temp.prefix = pref;
			temp.filename = filename;
			temp.namespacename = namespacename;
			m_nsList.Add(temp);
		}
		/// <summary>
		/// Entry i of files overwrites filename, namespacename and prefix of entry i in the list;
		/// the package name is kept. The edit is skipped if the lengths differ, but the namespaces
		/// of a loaded model are still rebuilt either way.
		/// </summary>
		public void editNamespace(Array files)
		{
			if (m_nsList.Count == files.Length)
			{
				ns newNs, temp;
				for (int i = 0; i < files.Length; i++)
				{
					newNs = (ns)files.GetValue(i);
					temp = (ns)m_nsList[i];

					temp.filename = newNs.filename;
					temp.namespacename = newNs.namespacename;
					temp.prefix = newNs.prefix;
						
					m_nsList[i] = temp;
				}
			}
			// the loaded model gets the namespaces and schema names as edited
			if (m_Umlmodel != null)
			{
				SetupNamespaces(m_nsList, m_Umlmodel);
				CreateReferenceNamespaces(m_Umlmodel);
			}
		}
		/// <summary>
		/// A snapshot array in list order, which is the order editNamespace expects when the edited
		/// array comes back.
		/// </summary>
		public Array getNamespaceFiles()
		{
			ns temp;
			Array nsFiles = new ns[m_nsList.Count];
			for (int i = 0; i < m_nsList.Count; i++)
			{
				temp = (ns)m_nsList[i];
				nsFiles.SetValue(temp, i);
			}
			return nsFiles;
		}
		/// <summary>
		/// Sets every file name back to the package name, as the short addNamespace does. The
		/// namespaces of the loaded model are not rebuilt here.
		/// </summary>
		public void resetFileNames()
		{
			ns temp;
			for (int i = 0; i < m_nsList.Count; i++)
			{
				temp = (ns)m_nsList[i];
				temp.filename = temp.name;
				m_nsList[i] = temp;
			}
		}
		/// <summary>
		/// Exact, case-sensitive match on the package name.
		/// </summary>
		public bool checkNamespace(string pName)
		{
			ns temp;
			for (int i = 0; i < m_nsList.Count; i++)
			{
				temp = (ns)m_nsList[i];
				if (temp.name == pName)
					return true;
			}
			return false;
		}
		public int getLengthNamespace()
		{
			return m_nsList.Count;
		}
		#endregion

		/// <summary>
		/// Starts with every flag off and then copies flags from the selection by matching names.
		/// Packages, classes and attributes match by name, enumeration literals by type and literal
		/// name, and relations by ID. Anything the selection does not mention stays off, except
		/// that all literals are switched on when the selection carries no types.
		/// </summary>
		public void UpdateModelWithSelection(Selection selection)
		{
			ClearGenerate();
            //check selected packages
            foreach (var sp in selection.packages)
            {
                foreach (var mp in m_Umlmodel.packages)
                {
                    if (sp.name == mp.name)
                    {
                        mp.generate = sp.generate;
                    }
                }
            }

            // Handle all the enumeration literals
			if(selection.d2Types.Count == 0)  // No texting, keeping all
			{
                //enabled all enumliterals
				foreach (var type in m_Umlmodel.d2Types.Values)
				{
					if (type is D2Enumeration)
					{
						D2Enumeration enume = (D2Enumeration)type;
						foreach (var litteral in enume.d2Litteral)
						{
							litteral.generate = true;
						}
					}
				}
			}
            
            // Only enumerations in the selection are applied; other selected types change nothing.
            foreach (var type in selection.d2Types)
            {
                if (type is D2Enumeration)
                {
                    D2Enumeration myEnum1 = (D2Enumeration)type;
                    foreach (var modelType in m_Umlmodel.d2Types.Values)
                    {
                        if (type.name == modelType.name)
                        {
                            D2Enumeration myEnum2 = (D2Enumeration)modelType;
                            foreach (D2Litteral l1 in myEnum1.d2Litteral)
                            {
                                foreach (D2Litteral l2 in myEnum2.d2Litteral)
                                {
                                    if (l1.name == l2.name)
                                    {
                                        l2.generate = l1.generate;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //set status on all components
            foreach (var component in selection.d2Components)
            {
                foreach (var myComponent in m_Umlmodel.d2Components.Values)
                {
                    if (myComponent.name == component.name)
                    {
                        // Copies the selection's flag for this class; the attributes and relations
                        // below are applied only when both sides are D2Component.
                        myComponent.generate = component.generate;
                        if ((myComponent is D2Component)&&(component is D2Component))
                        {
                            D2Component myComp1 = (D2Component)myComponent;
                            D2Component myComp2 = (D2Component)component;
                            foreach (var attribute1 in myComp2.attributes)
                            {
                                foreach (var attribute2 in myComp1.attributes)
                                {
                                    if (attribute1.name == attribute2.name)
                                    {
                                        attribute2.generate = attribute1.generate;
                                        // A bound of -1 in the selection means "keep the model's
                                        // value". For example, a newLowerBound of 0 sets the bound
                                        // to 0, while -1 leaves it unchanged.
                                        if (attribute1.newLowerBound > -1)
                                        {
                                            attribute2.newLowerBound = attribute1.newLowerBound;
                                        }
                                        if (attribute1.newUpperBound > -1)
                                        {
                                            attribute2.newUpperBound = attribute1.newUpperBound;
                                        }
                                        // Facets are replaced whole, not merged, whenever the
                                        // selection carries any.
                                        if (attribute1.facets != null)
                                        {
                                            attribute2.facets = attribute1.facets;
                                        }
                                    }
                                }
                            }
                            // Relations are matched by ID rather than by name, unlike attributes.
                            foreach (var relation1 in myComp2.relations)
                            {
                                foreach (var relation2 in myComp1.relations)
                                {
                                    if (relation1.ID == relation2.ID)
                                    {
                                        relation2.generate = relation1.generate;
                                        if (relation1.newLowerBound > -1)
                                        {
                                            relation2.newLowerBound = relation1.newLowerBound;
                                        }
                                        if (relation1.newUpperBound > -1)
                                        {
                                            relation2.newUpperBound = relation1.newUpperBound;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
		}

		#region Selection Handling

		/// <summary>
		/// Builds a Selection that shares the model's packages list and holds new lists of its
		/// classes and types. It serializes that with XmlSerializer into memory and loads the
		/// result as an XmlDocument. Any exception is logged as an error and gives null.
		/// </summary>
		public System.Xml.XmlDocument SerializeUmlModelAsSelection(UmlModel model)
        {
            try
            {
                Selection s = new Selection();
                s.packages = model.packages;

				s.d2Components = new List<D2Class>(model.d2Components.Values);
				s.d2Types = new List<D2Type>(model.d2Types.Values);
				
                XmlDocument dom = new XmlDocument();
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Selection));
                System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Declares the xsi prefix so type attributes written by the serializer use it.
                ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");

                MemoryStream memoryStream =  new MemoryStream();
                xmlSerializer.Serialize(memoryStream, s, ns);
                memoryStream.Flush();
                // The stream must be rewound after writing, or Load would start reading at its
                // end.
                memoryStream.Position = 0;
                dom.Load(memoryStream);
                return dom;
            }
            catch (Exception exc)
            {
                Log.write(exc.ToString(), logLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Reads a Selection back from a file, and returns null after logging on any failure,
        /// including a missing or malformed file. The file is first loaded as an XmlDocument with
        /// XmlResolver set to null, so no external resources are fetched and malformed XML fails
        /// there. It is then deserialized from a second FileStream.
        /// </summary>
        public Selection DeSerialize(string sFilename)
        {
            try
            {
                Selection tempClass;
                XmlDocument dom = new XmlDocument();
                dom.XmlResolver = null;
                dom.Load(sFilename);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Selection));
                // The using block closes the file even when Deserialize throws.
                using (FileStream fs = new FileStream(sFilename, FileMode.Open))
                {
                    tempClass = (Selection)serializer.Deserialize(fs);
                }

                dom = null;
                serializer = null;
                return tempClass;
            }
            catch (Exception exc)
            {
                Log.write(exc.ToString(), logLevel.Error);
                return null;
            }
        }
        #endregion

        #endregion
    }
}
