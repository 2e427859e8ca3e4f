/*
 * Runs a set of separate validation checks over a parsed UmlModel. Each rule violation goes to a
 * shared Logging instance, and each failed check shows one summary dialog through the injected
 * IDialogService. Most checks walk the model's components, types, packages or namespaces and set a
 * local found flag on each violation. They then either log an Info pass message and return true,
 * or show the dialog and return false. HoldOnError is the shared state most checks read: it raises
 * each finding from Warning to Error and changes the dialog's icon and wording, but never the
 * return value. CheckModelExtensionLevel computes a level instead of checking, and
 * CheckPackageDefinitions and CheckModelVersion only log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace D2_Conversion
{
    /// <summary>
    /// Holds the settings the checks share: severity mode, log target, allowed simple types,
    /// configuration and dialog service. Checks from CheckFacetsOnAttribute onward send their
    /// output through LogFinding and Result. The earlier checks write the same if/else and the same
    /// dialog texts inline, so both forms give identical log levels, dialogs and return values. The
    /// checks do not depend on each other's results and can run in any order, as long as the fields
    /// they read are set first.
    /// </summary>
    public class RulesManager
    {
        #region Attributes

        /// <summary>
        /// Chooses the severity of findings. When true, findings are logged as Error and the
        /// dialogs say conversion will be stopped. When false, findings are logged as Warning and
        /// the dialogs say conversion continues. The bool each check returns is the same in both
        /// modes.
        /// </summary>
        private bool holdOnError;
        /// <summary>
        /// Target of every log write in this class. No check creates it or tests it for null, so it
        /// has to be assigned through Log before the first check runs.
        /// </summary>
        private Logging m_log;
        /// <summary>
        /// Allowed values for a datatype's schemaType tagged value. CheckSimpleTypes matches
        /// against it with List.Contains, which compares strings case-sensitively. It is never
        /// assigned inside this class, so the caller has to fill it before that check runs.
        /// </summary>
        public List<string> simpleTypes;
        /// <summary>
        /// Read only by CheckLevelCNamespaceAndSchema, and there only when the model is at level C.
        /// It is never assigned inside this class.
        /// </summary>
        public Configuration config;
        /// <summary>
        /// Used for every dialog this class shows, so no check opens a message box directly. It is
        /// set only by the constructor.
        /// </summary>
        private IDialogService m_dialogService;

        #endregion

        /// <summary>
        /// Stores only the dialog service. Log, HoldOnError, simpleTypes and config keep their
        /// defaults (null, false, null and null) until the caller sets them.
        /// </summary>
        public RulesManager(IDialogService dialogService)
        {
            m_dialogService = dialogService;
        }

        #region Properties
    
        public Logging Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        /// <summary>
        /// Defaults to false, so findings are logged as warnings and dialogs announce that
        /// conversion continues unless the caller turns this on.
        /// </summary>
        public bool HoldOnError
        {
            get { return holdOnError; }
            set { holdOnError = value; }
        }
    
        #endregion
        #region Methods

        /// <summary>
        /// Derives the highest extension level used by any D2Component. The result is LevalA when
        /// no component is flagged as an extension, and LevelB when at least one has extension
        /// "levelb". It becomes LevelC as soon as any has "levelc", and a later levelb component
        /// cannot lower it again. Example: extensions levelb, levelc, levelb in that order give
        /// LevelB, then LevelC, then LevelC again. Any other extension value leaves the level
        /// unchanged; CheckExtensions is where such values are reported.
        /// </summary>
        public ExtensionLevel CheckModelExtensionLevel(UmlModel model)
        {
            ExtensionLevel tmpLevel = ExtensionLevel.LevalA;

            // OfType keeps only values that are D2Component instances, so other entries in
            // d2Components are skipped instead of cast.
            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                if (curComp.isExtension)
                {
                    if (curComp.extension == "levelc")
                    {
                        tmpLevel = ExtensionLevel.LevelC;
                    }

                    // The LevelC test stops a levelb component met after a levelc one from
                    // overwriting the higher level.
                    if (curComp.extension == "levelb" && tmpLevel != ExtensionLevel.LevelC)
                    {
                        tmpLevel = ExtensionLevel.LevelB;
                    }

                }
            }
            return tmpLevel;
        }

        /// <summary>
        /// Reports every root datatype, meaning one without a superD2Type, that carries both the
        /// schemaType and the schemaTypeInclude tagged value, since only one of them may be set.
        /// Types that are not D2DataType are not examined. Each offending datatype is logged on its
        /// own line, and then a single pass message or dialog sums up the check. Returns true only
        /// when no datatype had both values.
        /// </summary>
        public bool CheckSchemaType(UmlModel model)
        {
            bool tmp = false;
            string message;
            D2DataType tmpDatatype = null;
            string stmp;

            foreach (D2Type curType in model.d2Types.Values)
            {


                if (curType is D2DataType)
                {
                    tmpDatatype = (D2DataType)curType;

                    // Only root datatypes are examined; a specialisation is skipped even when it
                    // sets both tagged values.
                    if (tmpDatatype.superD2Type == null)
                    {
                        if (tmpDatatype.schemaType != null && tmpDatatype.schemaTypeInclude != null)
                        {
                            stmp = "Found that both schemaType and schemaTypeInclude tagged value on datatype : " +
                                tmpDatatype.name + " this is not allowed. ";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }

                            // The flag only ever goes from false to true, so after the first
                            // finding it stays set. At the end it decides between the pass message
                            // and the dialog.
                            if (tmp == false)
                                tmp = true;
                        }
                    }
                }
            }
            // Reached after all types have been seen, so at most one dialog appears per check
            // however many findings were logged.
            if (tmp == false)
            {
                m_log.write("the model has no schemaType and schemaTypeInclude tagged values on the same datatype. ", logLevel.Info);
                return true ;
            }
            else
            {
                // Both branches return false; holdOnError only changes the icon and the wording of
                // the dialog.
                if (holdOnError)
                {
                    message = "A violation of schemaType or shcemaTypeInclude tagged values was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "SchemaType or schemaTypeInclude tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of schemaType  or shcemaTypeInclude tagged values was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "SchemaType or schemaTypeInclude tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
        }

        /// <summary>
        /// Each root datatype without schemaTypeInclude needs a schemaType whose value is in
        /// simpleTypes. Example: with simpleTypes holding "string" and "int", schemaType "String"
        /// is reported because the lookup is case-sensitive. A datatype with neither tagged value
        /// is reported as missing both. Datatypes with schemaTypeInclude set are not examined at
        /// all; the case where both values are set belongs to CheckSchemaType.
        /// </summary>
        public bool CheckSimpleTypes(UmlModel model)
        {
            bool tmp = false;
            string message;
            D2DataType tmpDatatype = null;

            string stmp;

            foreach (D2Type curType in model.d2Types.Values)
            {


                if (curType is D2DataType)
                {
                    tmpDatatype = (D2DataType)curType;

                    if (tmpDatatype.superD2Type == null)
                    {
                        // A schemaTypeInclude value takes the datatype out of this check entirely,
                        // whatever its schemaType holds.
                        if (tmpDatatype.schemaTypeInclude == null)
                        {
                            if (tmpDatatype.schemaType != null)
                            {
                                // simpleTypes is dereferenced here without a null test, so a null
                                // list throws on the first datatype that reaches this line.
                                if (!simpleTypes.Contains(tmpDatatype.schemaType))
                                {
                                    stmp = "Found that schemaType tagged value on datatype : " +
                                        tmpDatatype.name + " has an value that is not in the predefined list of allowed XSD simpleTypes. ";
                                    if (holdOnError)
                                    { m_log.write(stmp, logLevel.Error); }
                                    else
                                    { m_log.write(stmp, logLevel.Warning); }
                                    if (tmp == false)
                                        tmp = true;
                                }
                            }
                            else
                            {
                                // A root datatype without either tagged value also counts as a
                                // violation; the log text keeps it apart from a disallowed value.
                                stmp = "Found that datatype: " + tmpDatatype.name + " neither has schemaType nor schemaTypeInclude tagged values set. And it's not a specialization";
                                if (holdOnError)
                                { m_log.write(stmp, logLevel.Error); }
                                else
                                { m_log.write(stmp, logLevel.Warning); }

                                if (tmp == false)
                                    tmp = true;

                            }
                        }
                    }
                }

            }
            if (tmp == false)
            {
                m_log.write("the model has no schemaType tagged values that are not allowed.", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of schemaType tagged values was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "SchemaType tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of schemaType tagged values was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "SchemaType tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
        }

        /// <summary>
        /// Every D2Component needs a definition tagged value; null and empty string are both
        /// reported. Each component without one is logged by name, and one dialog follows if any
        /// were found.
        /// </summary>
        public bool CheckClassDefinitions(UmlModel model)
        {
            bool tmp = false;
            string message;

            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                if (curComp.definition == "" || curComp.definition == null)
                {
                    stmp = "Found that tagged value definition on class " + curComp.name + " is empty or missing";
                    if (holdOnError)
                    { m_log.write(stmp, logLevel.Error); }
                    else
                    { m_log.write(stmp, logLevel.Warning); }
                    if (tmp == false)
                        tmp = true;
                }
            }


            if (tmp == false)
            {
                m_log.write("the model has no missing definitions on classes.", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of definition tagged values was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Definition tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of definition tagged values was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Definition tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
        }

        /// <summary>
        /// Logs a Warning for each package whose definition is null or empty. Unlike the other
        /// definition checks, it ignores holdOnError, shows no dialog and returns nothing, so its
        /// findings appear only in the log.
        /// </summary>
        public void CheckPackageDefinitions(UmlModel model)
        {
            string message;

            string stmp;

            foreach (D2Package curPackage in model.packages)
            {
                if (curPackage.definition == "" || curPackage.definition == null)
                {
                    stmp= "Found that tagged value definition on package " + curPackage.name + " is empty or missing";
                    m_log.write(stmp,logLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Applies the definition rule of CheckClassDefinitions to every entry in d2Types. No type
        /// test is made, so datatypes and enumerations are covered alike, as is any other kind of
        /// type stored there.
        /// </summary>
        public bool CheckEnumAndDatatypeDefinitions(UmlModel model )
        {
            bool tmp = false;
            string message;

            string stmp;

            foreach (D2Type  curType in model.d2Types.Values)
            {
                if (curType.definition == "" || curType.definition == null)
                {
                    stmp = "Found that tagged value definition on type " + curType.name + " is empty or missing";
                    if (holdOnError)
                    { m_log.write(stmp, logLevel.Error); }
                    else
                    { m_log.write(stmp, logLevel.Warning); }
                    if (tmp == false)
                        tmp = true;
                }
            }
                
            if (tmp == false)
            {
                m_log.write("the model has no missing definitions on datatypes or enumerations.", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of definition tagged values was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Definition tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of definition tagged values was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Definition tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
                }
            }
        }

        /// <summary>
        /// For every attribute with a non-empty targetClass, looks for a D2Component whose name
        /// equals it exactly. Names are compared, not IDs or dictionary keys. Example: targetClass
        /// "Location" passes only if some component is named "Location"; "location" is reported.
        /// The inner scan runs over all components for each such attribute, so the work grows with
        /// attributes times components.
        /// </summary>
        public bool CheckTargetClass(UmlModel model) 
        {
        
            bool tmp = false;
            string message;
            bool isInModel;
            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (curAttribute.targetClass != "" && curAttribute.targetClass != null)
                    {
                        // Reset per attribute. A match sets it true and nothing sets it back, so
                        // the scan runs to the end without changing the result.
                        isInModel = false;
                        foreach (D2Component testedComp in model.d2Components.Values.OfType<D2Component>())
                        {
                            if (testedComp.name == curAttribute.targetClass)
                            {
                                isInModel = true;
                            }
                        }
                        if (isInModel == false)
                        {
                            stmp = "Found that tagged value targetClass on attribute " + curAttribute.name;
                            stmp += " on class " + curComp.name + " points to a class that does not exists in the model.";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;


                        }
                    }
                }
            }



            if (tmp == false)
            {
                m_log.write("the model has no tagetClass tagged value pointing to a nonexisting class.", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of tagetClass tagged values was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "targetClass tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of targetClass tagged values was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "targetClass tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }       
        }


        /// <summary>
        /// Reports each attribute, in each D2Component, whose definition is null or empty; the log
        /// line names both the attribute and its class.
        /// </summary>
        public bool CheckAttributeDefinitions(UmlModel model) 
        {
        
            bool tmp = false;
            string message;

            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (curAttribute.definition == "" || curAttribute.definition == null)
                    {
                        stmp = "Found that tagged value definition on attribute " + curAttribute.name;
                        stmp += " on class " + curComp.name + " is empty or missing";
                        if (holdOnError)
                        { m_log.write(stmp, logLevel.Error); }
                        else
                        { m_log.write(stmp, logLevel.Warning); }
                        if (tmp == false)
                            tmp = true;
                    }
                }
            }



            if (tmp == false)
            {
                m_log.write("the model has no missing definitions on attributes.", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of definition tagged values was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Definition tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of definition tagged values was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Definition tagged value violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }       
        }

        /// <summary>
        /// Within one class, when two or more relations point to the same target, each of them with
        /// a non-empty role needs a definition. The first relation met for a target is stored in
        /// tmpList, and each later one with that target checks itself and then that first relation
        /// again. Example: three relations to X with roles a, b and c and no definitions log b and
        /// a, then c and a, so the first one can be reported more than once. Only a null definition
        /// counts as missing here.
        /// </summary>
        public bool CheckRolesForDefinitions(UmlModel model) 
        {
        
            bool tmp = false;
            string message;
            SortedList<string,D2Relation> tmpList;

            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                // A new list per class, so relations in different classes that share a target
                // never affect each other.
                tmpList = new SortedList<string,D2Relation>();
                
                foreach (D2Relation curRelation in curComp.relations)
                {
                    // SortedList keys are the relation targets, compared with the default string
                    // comparer. A null target would make ContainsKey or Add throw.
                    if (tmpList.ContainsKey(curRelation.target))
                    {
                        if (curRelation.role != "" && curRelation.definition == null)
                        {

                            stmp = "Found that role : " + curRelation.role;
                            stmp += " on class : " + curComp.name ;
                            stmp += " is missing definition. Definition is requiered when two roles point two the same target ";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;
                        }
                        // tmpEnd is always the first relation stored for this target, never a
                        // later duplicate, because Add runs only in the else branch.
                        D2Relation tmpEnd = tmpList[curRelation.target];

                        if(tmpEnd.role != "" && tmpEnd.definition ==null)
                        {

                            stmp = "Found that role : " + tmpEnd.role;
                            stmp += " on class : " + curComp.name ;
                            stmp += " is missing definition. Definition is requiered when two roles point two the same target ";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;
                        }

                    }
                    else
                    {
                        tmpList.Add(curRelation.target, curRelation);
                    }
                }
            }



            if (tmp == false)
            {
                m_log.write("the model has no roles without definitions that point to the same target.", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of roles without definitions was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Role definition violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of roles without definitions was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Role definition violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }       
        }

        /// <summary>
        /// Each attribute must name a type, and that name must be a key of model.d2Types. A null
        /// type is reported as having no type, and a name missing from the keys is reported as
        /// undefined. Keys are matched exactly, so the attribute's type value has to use the same
        /// form as the d2Types keys.
        /// </summary>
        public bool CheckAttributeValidDataType(UmlModel model) 
        {
        
            bool tmp = false;
            string message;

            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (curAttribute.type != null)
                    {
                        // ContainsKey is reached only with a non-null type, which the outer test
                        // guarantees.
                        if (!model.d2Types.ContainsKey(curAttribute.type))
                        {
                            stmp = "Found that attribute : " + curAttribute.name;
                            stmp += " on class : " + curComp.name ;
                            stmp += " has a type that is not defined " ;
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;

                        }
                    }
                    else
                    {
                        stmp = "Found that attribute : " + curAttribute.name;
                        stmp += " on class : " + curComp.name ;
                        stmp += " does not have a type ";
                        if (holdOnError)
                        { m_log.write(stmp, logLevel.Error); }
                        else
                        { m_log.write(stmp, logLevel.Warning); }
                        if (tmp == false)
                            tmp = true;

                    }
                }
            }



            if (tmp == false)
            {
                m_log.write("the model has no attributes that have a missing data type", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of attribute data type was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Attribute data type violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of attribute data type was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Attribute data type violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }       
        }

        /// <summary>
        /// Flags attributes whose attribute tagged value is true while their upper multiplicity is
        /// unbounded. Either condition on its own passes.
        /// </summary>
        public bool CheckAttributeAttribute(UmlModel model) 
        {
        
            bool tmp = false;
            string message;

            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (curAttribute.attribute)
                    {
                        if (curAttribute.upperBoundUnlimited)
                        {
                            stmp = "Found that attribute : " + curAttribute.name;
                            stmp += " on class : " + curComp.name ;
                            stmp += " has a tagged value attribute = true and multiplicity unbounded this is illegal.";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;
                        }
                    }
                }
            }



            if (tmp == false)
            {
                m_log.write("the model has no attributes with attribute tagged value set to yes and upper multiplicity unbounded", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of attribute multiplicity was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Attribute multiplicity violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of attribute multiplicity was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Attribute multiplicity violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }       
        }

        /// <summary>
        /// Checks order numbers in three scopes: the attributes of a class, the relations of a
        /// class and the literals of an enumeration. In each scope, a negative order is reported as
        /// missing or illegal, and a value already seen in the same scope is reported as not
        /// unique. Attributes and relations use separate lists, so attribute order 1 and relation
        /// order 1 in the same class are both accepted. Example: attribute orders 0, 2, 2 report
        /// only the third attribute, because the first 2 was recorded when it appeared.
        /// </summary>
        public bool CheckOrderNumbers(UmlModel model)
        {
            bool tmp = false;
            string message;

            List<int> numbers;

            string stmp;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                // A new list per class, so equal order numbers in different classes are fine.
                numbers = new List<int>();
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    // Any negative value is reported as missing or illegal; zero and all positive
                    // values are accepted.
                    if (curAttribute.order < 0)
                    {
                        stmp = "Found that order number on attribute : " + curAttribute.name;
                        stmp += " on class : " + curComp.name ;
                        stmp += " is missing or has illegal value";
                        if (holdOnError)
                        { m_log.write(stmp, logLevel.Error); }
                        else
                        { m_log.write(stmp, logLevel.Warning); }
                        if (tmp == false)
                            tmp = true;
                        
                    }
                    else
                    {
                        if (!numbers.Contains(curAttribute.order))
                        {
                            numbers.Add(curAttribute.order);
                        }
                        else
                        {
                            stmp = "Found that order number on attribute : " + curAttribute.name;
                            stmp += " on class : " + curComp.name ;
                            stmp += " is not unique within the class ";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;

                        }
                    }
                }
                // A new list for the relations of the same class, so relation numbers are compared
                // only with each other.
                numbers = new List<int>();
                foreach (D2Relation curRelation in curComp.relations)
                {
                    if (curRelation.order < 0)
                    {
                        // The target is looked up only to put its name into the message. If the
                        // lookup or cast throws, the raw target value is used instead and target
                        // stays null, so the second message is skipped. If the lookup yields a
                        // component, the second message names it.
                        D2Component target = null;
                        try
                        {
                            target = (D2Component)model.d2Components[curRelation.target];
                        }
                        catch (Exception)
                        {
                            stmp = "Found that order number on association between class : " + curComp.name;
                            stmp += " and class: " + curRelation.target;
                            stmp += " is missing or has illegal value "; 
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;
                        }
                        if (target != null)
                        {
                         stmp = "Found that order number on association between class : " + curComp.name;
                         stmp += " and class: " + target.name;
                         stmp += " is missing or has illegal value "; 
                         if (holdOnError)
                         { m_log.write(stmp, logLevel.Error); }
                         else
                         { m_log.write(stmp, logLevel.Warning); }
                         if (tmp == false)
                             tmp = true;
                        }

                    }
                    else
                    {
                        if (!numbers.Contains(curRelation.order))
                        {
                            numbers.Add(curRelation.order);
                        }
                        else
                        {
                            // The target is fetched here only to name it in the message about the
                            // repeated order number.
                            D2Component target = (D2Component)model.d2Components[curRelation.target];
                            stmp = "Found that order number on association between class : " + curComp.name;
                            stmp += " and class: " + target.name;
                            stmp += " is not unique within the class ";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;

                        }
                    }
                }
            }
            // Enumeration literals are checked after all classes. Each D2Enumeration gets its own
            // list at the start of its loop, so literals are compared only within their own
            // enumeration.
            numbers = new List<int>();
            D2Enumeration tmpEnum = null;
            foreach (D2Type curType in model.d2Types.Values)
            {
                if (curType is D2Enumeration)
                {
                    tmpEnum = (D2Enumeration)curType;
                    numbers = new List<int>();
                    foreach (D2Litteral curLitteral in tmpEnum.d2Litteral)
                    {
                        if (curLitteral.order < 0)
                        {
                            stmp = "Found that order number on enumeation litteral "+curLitteral.name;
                            stmp += " on enumeration " + tmpEnum.name;
                            stmp += " is missing or has illegal value ";
                            if (holdOnError)
                            { m_log.write(stmp, logLevel.Error); }
                            else
                            { m_log.write(stmp, logLevel.Warning); }
                            if (tmp == false)
                                tmp = true;
                        }
                        else
                        {
                            if (!numbers.Contains(curLitteral.order))
                            {
                                numbers.Add(curLitteral.order);
                            }
                            else
                            {
                                stmp = "Found that order number on enumeation litteral ";
                                stmp += curLitteral.name + " on enumeration ";
                                stmp += tmpEnum.name;
                                stmp += " is not unique within the enumeration ";
                                if (holdOnError)
                                { m_log.write(stmp, logLevel.Error); }
                                else
                                { m_log.write(stmp, logLevel.Warning); }
                                if (tmp == false)
                                    tmp = true;
                            }
                        }
                    }
                }

            }
            
            if (tmp == false)
            {
                m_log.write("the model has no illegal order numbers", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of order numbers was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Order number connection violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of order numbers was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Order number connection violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

        }

        /// <summary>
        /// Treats attributes with the same name anywhere in the model as one concept, so all of
        /// them must share both definition and type. The first attribute met with a given name is
        /// compared with every attribute of that name in all classes, its own class included. Later
        /// attributes with that name are skipped through tested. Example: speed of type Float on A
        /// and of type Integer on B gives one "different types" finding when A's speed is
        /// processed, and nothing when B's is reached. If any two attributes of a name differ, at
        /// least one of them differs from the first, so every inconsistent name produces a finding.
        /// </summary>
        public bool CheckAttributeScope(UmlModel model)
        {
            bool tmp = false;
            string message;
            // Names already handled, so each attribute name is compared once and the same pair is
            // not reported again from the other side.
            List<string> tested = new List<string>();
            string stmp;


            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (!tested.Contains(curAttribute.name))
                    {
                        foreach (D2Component testedComp in model.d2Components.Values.OfType<D2Component>())
                        {
                            foreach (D2Attribute testedAttribute in testedComp.attributes)
                            {
                                if (curAttribute.name == testedAttribute.name)
                                {
                                    // The reference test keeps the first attribute from being
                                    // compared with itself for its definition. The type test below
                                    // has no such guard, but for the same object the types are
                                    // equal and it does not fire.
                                    if (!(curAttribute == testedAttribute))
                                        if (curAttribute.definition != testedAttribute.definition)
                                        {
                                            stmp = "Found an attribute scope problem on attribute : " + curAttribute.name;
                                            stmp += " on class : " + curComp.name ;
                                            stmp += " and on class : " + testedComp.name ;
                                            stmp += " has different definitions ";
                                            if (holdOnError)
                                            { m_log.write(stmp, logLevel.Error); }
                                            else
                                            { m_log.write(stmp, logLevel.Warning); }
                                            if (tmp == false)
                                                tmp = true;
                                        }
                                    if (curAttribute.type != testedAttribute.type)
                                    {
                                        stmp = "Found an attribute scope problem on attribute : " + curAttribute.name;
                                        stmp += " on class : " + curComp.name ;
                                        stmp += " and on class : " + testedComp.name ;
                                        stmp += " has different types ";
                                        if (holdOnError)
                                        { m_log.write(stmp, logLevel.Error); }
                                        else
                                        { m_log.write(stmp, logLevel.Warning); }
                                        if (tmp == false)
                                            tmp = true;
                                    }
                                }

                            }
                        }
                        // Added only after the full scan, so the first occurrence of a name stays
                        // the reference for all comparisons of that name.
                        tested.Add(curAttribute.name);
                    }
                }


            }
            if (tmp == false)
            {
                m_log.write("the model has no attribute scope violations", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of attribute scope was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Attribute scope violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of attribute scope was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Attribute scope violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
        }





        

        /// <summary>
        /// Accepts only levelb and levelc as the extension value of a component flagged as an
        /// extension, and logs an Info line for each accepted one. The comparison is exact, so
        /// "LevelB" is illegal. At the first other value the method logs it, shows the dialog and
        /// returns false at once. Later components are then neither checked nor logged, so at most
        /// one illegal value is reported per call. Components not flagged as extensions pass
        /// whatever their extension field holds, and a clean model returns true without a summary
        /// log line.
        /// </summary>
        public bool CheckExtensions(UmlModel model)
        {
            string message;
            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                if (curComp.isExtension)
                {
                    if(curComp.extension != "levelb" && curComp.extension != "levelc")
                    {
                        message = "Found ilegal extension value on class : " + curComp.name;
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                    
                        message = "This DATEX II model contains ilegal extension values.";
                        message += " The value must be levelb or levelc.";
                        if (holdOnError)
                        {
                            message += "\nTherefor the conversion can not be performed!";
                            m_dialogService.ShowMessageBox(message, "Ilegal extension values found",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            message += "\nConversion will continue.";
                            m_dialogService.ShowMessageBox(message, "Ilegal extension value found",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        return false;
                    }
                    
                    if (curComp.extension == "levelb")
                    {
                        m_log.write("Found levelB extension : "+curComp.name,logLevel.Info);
                    }
                    if (curComp.extension == "levelc")
                    {
                        m_log.write("Found levelC extension : " + curComp.name, logLevel.Info);
                    }
                }
            }

            return true;
            
        }

        /// <summary>
        /// Counts relations whose target equals the ID of the component that owns them, that is, a
        /// class related directly to itself, and logs each one. Only the owning class is compared
        /// with each relation's target. The count goes into the dialog text; two such relations
        /// give "contains 2 cyclic loops".
        /// </summary>
        public bool checkCycles(UmlModel umlModel)
        {
            string message ;
            int count = 0;
            bool tmp = false;
            foreach (D2Component curComp in umlModel.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Relation curRelation in curComp.relations)
                {
                    // The target is compared with the component's ID here, whereas
                    // CheckTargetClass matches attribute targetClass values against component
                    // names.
                    if (curComp.ID == curRelation.target)
                    {
                        count ++; ;
                        message = "an forbidden cyclic loop found relating class '" + curComp.name + "'";
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                        if (!tmp)
                            tmp = true;
                    }
                }
            }
            if (tmp)
            {
                message = "This DATEX II model contains " + count.ToString();
                message += " cyclic loops which are not allowed.";
                if (holdOnError)
                {
                    message += "\nTherefor the conversion can not be performed!";
                    m_dialogService.ShowMessageBox(message, "Cyclic loop found",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message += "\nConversion will continue.";
                    m_dialogService.ShowMessageBox(message, "Cyclic loop found",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            else
            {
                m_log.write("the model does not contain forbidden cycles.", logLevel.Info);
                return true;
            }
        }

        /// <summary>
        /// Applies the naming rules one after another and does not stop at a finding, so one call
        /// reports every violation. Packages, classes, datatypes and enumerations need upper-camel
        /// names. Attributes, qualifiers, roles and enumeration literals need names that start with
        /// a lowercase letter or with at least two capitals. Uniqueness is checked for package
        /// names, for class and datatype names together, for enumeration names, and
        /// case-insensitively for member names within each class. The result is a single pass
        /// message or dialog for the whole set.
        /// </summary>
        public bool checkNamingConventions(UmlModel umlModel)
        {
            bool tmp = false;
            string message = null;
            // Match finds the first occurrence anywhere in the name, so comparing it with the
            // whole name works as a full-string test. Example: "RoadSection" matches entirely and
            // passes. "roadSection" first matches "Section" and "Road_Section" first matches
            // "Road", so both are reported.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("[A-Z][0-9a-zA-Z]*");

            // check package regexp
            foreach(D2Package curPack in umlModel.packages)
            {
                if (r.Match(curPack.name).ToString() != curPack.name)
                {
                    message = "the name of the package '"+curPack.name + "' is a violation of the naming convention!";
                    if (holdOnError)
                    { m_log.write(message, logLevel.Error); }
                    else
                    { m_log.write(message, logLevel.Warning); }
                    tmp = true;
                }
            }
            // Package names are compared exactly and case-sensitively. The first occurrence of a
            // name is accepted, and each later one is reported.
            List<string> tmpList = new List<string>();
            
            // check if package names are only used once
            foreach (D2Package curPack in umlModel.packages)
            {
                if (tmpList.Contains(curPack.name))
                {
                    message = "the package name '"+curPack.name ;
                    message += "' appears several times within the model.";
                    if (holdOnError)
                    { m_log.write(message, logLevel.Error); }
                    else
                    { m_log.write(message, logLevel.Warning); }

                    tmp = true;
                }
                else
                {
                    tmpList.Add(curPack.name);
                }
            }

            // Class names follow the same upper-camel rule as package names.
            r = new System.Text.RegularExpressions.Regex("[A-Z][0-9a-zA-Z]*");
            
            // check class name conventions
            foreach (D2Component curClass in umlModel.d2Components.Values.OfType<D2Component>())
            {
                if (r.Match(curClass.name).ToString() != curClass.name)
                {
                    message = "the name of the class '" + curClass.name + "' is a violation of the naming convention!";
                    if (holdOnError)
                    { m_log.write(message, logLevel.Error); }
                    else
                    { m_log.write(message, logLevel.Warning); }
                    tmp = true;
                }
            }
            // This list is not reset before the datatype loop further down, so datatype names are
            // checked against class names and against each other. Example: a class and a datatype
            // both named Speed report the datatype, with the same "appears several times" text
            // used for classes.
            tmpList = new List<string>();
            
            // check for multiple use of class names
            foreach (D2Component curClass in umlModel.d2Components.Values.OfType<D2Component>())
            {
                // An exact, case-sensitive comparison; the lowercase comparison applies only to
                // member names inside a class.
                if (tmpList.Contains(curClass.name))
                {
                    message = "the class name '"+curClass.name ;
                    message += "' appears several times within the model.";
                    if (holdOnError)
                    { m_log.write(message, logLevel.Error); }
                    else
                    { m_log.write(message, logLevel.Warning); }
                    
                    tmp = true;
                }
                else
                {
                    tmpList.Add(curClass.name);
                }
            }

            // check for datatype names that are used several times or clash with class names
            foreach (D2Type curType in umlModel.d2Types.Values)
            {
                if (curType is D2DataType)
                {
                    if (tmpList.Contains(curType.name))
                    {
                        message = "the class name '" + curType.name;
                        message += "' appears several times within the model.";
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                        tmp = true;
                    }
                    else
                    {
                        tmpList.Add(curType.name);
                    }
                }
            }

            // Names must start with a lowercase letter or with two or more capitals. Example:
            // "speed" passes. "ABCValue" passes through the capital branch, as "ABCV" followed by
            // "alue". "Speed" is reported because its first match is "peed".
            r = new System.Text.RegularExpressions.Regex("([a-z]|[A-Z]{2,})[0-9a-zA-Z]*");

            // check names of attributes
            foreach (D2Component curComp in umlModel.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (r.Match(curAttribute.name).ToString() != curAttribute.name)
                    {
                        message = "the name of the attribute '" + curAttribute.name + "' ";
                        message += "in class '" + curComp.name + "' ";
                        message += "is a violation of the naming convention!";
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                        tmp = true;
                    }
                }
            }

            r = new System.Text.RegularExpressions.Regex("([a-z]|[A-Z]{2,})[0-9a-zA-Z]*");

            // check names of association ends (qualifiers)
            foreach (D2Component curComp in umlModel.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Relation curRelation in curComp.relations)
                {
                    // Qualifiers are optional: null or empty ones are skipped, and only a given
                    // name must follow the rule.
                    if (curRelation.qualifier != null && curRelation.qualifier != "")
                    {
                        if (r.Match(curRelation.qualifier).ToString() != curRelation.qualifier)
                        {
                            message = "the name of the qualifier '" + curRelation.qualifier + "' ";
                            message += "on class '" + curComp.name + "' ";
                            message += "is a violation of the naming convention!";
                            if (holdOnError)
                            { m_log.write(message, logLevel.Error); }
                            else
                            { m_log.write(message, logLevel.Warning); }
                            tmp = true;
                        }
                    }
                }
            }

            r = new System.Text.RegularExpressions.Regex("([a-z]|[A-Z]{2,})[0-9a-zA-Z]*");
            // check names of association ends (roles)
            foreach (D2Component curComp in umlModel.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Relation curRelation in curComp.relations)
                {
                    // Roles are treated like qualifiers: only a non-empty role is checked against
                    // the pattern.
                    if (curRelation.role != null && curRelation.role != "")
                    {
                        if (r.Match(curRelation.role).ToString() != curRelation.role)
                        {
                            message = "the name of the role '" + curRelation.role + "' ";
                            message += "on class '" + curComp.name + "' ";
                            message += "is a violation of the naming convention!";
                            if (holdOnError)
                            { m_log.write(message, logLevel.Error); }
                            else
                            { m_log.write(message, logLevel.Warning); }
                            tmp = true;
                        }
                    }
                }
            }

            // check each class for single use of names (attributes, roles and qualifiers)
            foreach (D2Component curComp in umlModel.d2Components.Values.OfType<D2Component>())
            {
                // One list per class holds the lowercased attribute names, schemaNames, qualifiers
                // and roles, so any two of them that differ only in case collide. Example:
                // attribute "speed" and role "Speed" in one class report the role. Entries are
                // added as they are met, attributes first and then relations in order, so the
                // later of two clashing names is the one reported.
                tmpList = new List<string>();
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (tmpList.Contains(curAttribute.name.ToLower()))
                    {
                        message = "attribute '" + curAttribute.name;
                        message += "' in class '" + curComp.name;
                        message += "' is similar or equal to another attribute or role name.'";
                        if (holdOnError)
                        {
                        	m_log.write(message, logLevel.Error);
                        }
                        else
                        {
                                m_log.write(message, logLevel.Warning);
                        }
                        tmp = true;
                    }
                    else
                    {
                        tmpList.Add(curAttribute.name.ToLower());
                    }
                    // A schemaName shares the list with the names. It is reported when it equals,
                    // ignoring case, any earlier name, including the name of its own attribute.
                    if (curAttribute.schemaName != null)
                    {
                        if (tmpList.Contains(curAttribute.schemaName.ToLower()))
                        {
                            message = "schemaName '" + curAttribute.schemaName;
                            message += "' in class '" + curComp.name;
                            message += "' is similar or equal to another attribute or role name.'";
                            if (holdOnError)
                            {
                                m_log.write(message, logLevel.Error);
                            }
                            else
                            {
                                m_log.write(message, logLevel.Warning);
                            }
                            tmp = true;
                        }
                        else
                        {
                            tmpList.Add(curAttribute.schemaName.ToLower());
                        }
                    }

                }

                foreach (D2Relation curRelation in curComp.relations)
                {
                    if (curRelation.qualifier != null && curRelation.qualifier != "")
                    {
                        if (tmpList.Contains(curRelation.qualifier.ToLower()))
                        {
                            message = "qualifier '" + curRelation.qualifier;
                            message += "' in class '" + curComp.name;
                            message += "' is similar or equal to another attribute, qualifier or role name.'";
                            if (holdOnError)
                            {
                              m_log.write(message, logLevel.Error);
                            }
                            else
                            {
                                m_log.write(message, logLevel.Warning);
                            }
                            tmp = true;
                        }
                        else
                        {
                            tmpList.Add(curRelation.qualifier.ToLower());
                        }
                    }
                    if (curRelation.role != null && curRelation.role != "")
                    {
                        if (tmpList.Contains(curRelation.role.ToLower()))
                        {
                            message = "role '" + curRelation.role;
                            message += "' in class '" + curComp.name;
                            message += "' is similar or equal to another attribute, qualifier or role name.'";
                            if (holdOnError)
                            {
                              m_log.write(message, logLevel.Error);
                            }
                            else
                            {
                                m_log.write(message, logLevel.Warning);
                            }
                            tmp = true;
                        }
                        else
                        {
                            tmpList.Add(curRelation.role.ToLower());
                        }
                    }
                    else
                    {
                        // A relation without a role uses its target class name as the generated
                        // role, and that name enters the list in lowercase. Example: an attribute
                        // "location" and a role-less relation to class "Location" collide. The
                        // target is looked up in d2Components by the relation's target value and
                        // cast to D2Component to read its name.
                        D2Component target = (D2Component)umlModel.d2Components[curRelation.target];
                        if (tmpList.Contains(target.name.ToLower()))
                        {
                            message = "role (generated from class name) '" + target.name;
                            message += "' in class '" + curComp.name;
                            message += "' is similar or equal to another attribute, qualifier or role name.'";
                            if (holdOnError)
                            {
                              m_log.write(message, logLevel.Error);
                            }
                            else
                            {
                                m_log.write(message, logLevel.Warning);
                            }
                            tmp = true;
                        }
                        else
                        {
                            tmpList.Add(target.name.ToLower());
                        }
                    }
                }
            }
            // Datatypes and enumerations share the upper-camel rule, and the type tests below only
            // pick the wording. A type that is neither a D2DataType nor a D2Enumeration is not
            // reported even when its name fails.
            r = new System.Text.RegularExpressions.Regex("[A-Z][0-9a-zA-Z]*");

            // check naming of data types and enumerations
            foreach (D2Type curType in umlModel.d2Types.Values)
            {
                if (r.Match(curType.name).ToString() != curType.name)
                {
                    if (curType is D2DataType)
                    {
                        message = "the name of the datatype '" + curType.name + "' is a violation of the naming convention!";
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                        tmp = true;
                    }
                    if (curType is D2Enumeration)
                    {
                        message = "the name of the enemuration '" + curType.name + "' is a violation of the naming convention!";
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                        tmp = true;
                    }
                }
            }

            // A new list for enumerations, so their names are compared only with each other, not
            // with class or datatype names.
            tmpList = new List<string>();
            // check for multiple enumeration names
            foreach (D2Type curType in umlModel.d2Types.Values)
            {
                if (curType is D2Enumeration)
                {
                    if (tmpList.Contains(curType.name))
                    {
                        message = "the enumeration name '" + curType.name;
                        message += "' appears several times within the model.";
                        if (holdOnError)
                        { m_log.write(message, logLevel.Error); }
                        else
                        { m_log.write(message, logLevel.Warning); }
                        tmp = true;
                    }
                    else
                    {
                        tmpList.Add(curType.name);
                    }
                }
            }

            // Enumeration literals follow the same rule as attributes: a lowercase first letter or
            // at least two leading capitals.
            r = new System.Text.RegularExpressions.Regex("([a-z]|[A-Z]{2,})[0-9a-zA-Z]*");
            // check naming of enumeration literals
            foreach (D2Type curType in umlModel.d2Types.Values)
            {
                if (curType is D2Enumeration)
                {
                    D2Enumeration tmp1 = (D2Enumeration)curType;

                    foreach (D2Litteral curLit in tmp1.d2Litteral)
                    {
                        if (r.Match(curLit.name).ToString() != curLit.name)
                        {
                            message = "the name of the litteral '" + curLit.name + "' ";
                            message += "in enemuration '" + tmp1.name + "' ";
                            message += "is a violation of the naming convention!";
                            if (holdOnError)
                            { m_log.write(message, logLevel.Error); }
                            else
                            { m_log.write(message, logLevel.Warning); }
                            tmp = true;
                        }
                    }
                }
            }




            if (tmp == false)
            {
                m_log.write("the model is according to the naming convention", logLevel.Info);
                return true;
            }
            else
            {
                if (holdOnError)
                {
                    message = "A violation of the naming convention was discovered.\n";
                    message += "The check will continue but conversion will be stopped!\n";

                    m_dialogService.ShowMessageBox(message, "Naming convention violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    message = "A violation of the naming convention was discovered. Conversion will continue!\n";

                    m_dialogService.ShowMessageBox(message, "Naming convention violation",
                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
        }

        /// <summary>
        /// Only logs. The XMI version and the model version go out at Info, and modelBaseVersion at
        /// Info when present or as a Warning when null or empty. It ignores holdOnError, shows no
        /// dialog and returns nothing.
        /// </summary>
        public void CheckModelVersion(UmlModel model)
        {
            m_log.write("XMI version of the model: " + model.XMIVersion, logLevel.Info);
            m_log.write("version of the model: " + model.Version, logLevel.Info);
            if (model.modelBaseVersion == null || model.modelBaseVersion == "")
            {
                m_log.write("Found that the model has no modelBaseVersion", logLevel.Warning);
            }
            else
            {
                m_log.write("modelBaseVersion of the model: " + model.modelBaseVersion, logLevel.Info);
            }
        }

        /// <summary>
        /// Examines only attributes that carry facets and checks each one for four separate
        /// problems. These are an xs element that does not end in '&gt;', the attribute tagged
        /// value being set, a targetClass being set, and the MultilingualString datatype. Each
        /// problem is logged on its own line through LogFinding, so one attribute can produce
        /// several findings. Result then gives the single pass message or dialog.
        /// </summary>
        public bool CheckFacetsOnAttribute(UmlModel model)
        {
            bool tmp = false;

            foreach (D2Component curComp in model.d2Components.Values.OfType<D2Component>())
            {
                foreach (D2Attribute curAttribute in curComp.attributes)
                {
                    if (curAttribute.facets == null || curAttribute.facets == "") continue;

                    string stmp = "Found facets on attribute : " + curAttribute.name + " on class : " + curComp.name;
                    // Example: '<xs:maxLength value="5"/>' ends with '>' and passes, while
                    // '<xs:maxLength value="5"' is reported as not closed. Facets that do not
                    // contain '<xs:' are never reported by this test.
                    if (curAttribute.facets.Contains("<xs:") && !curAttribute.facets.EndsWith("/>") && !curAttribute.facets.EndsWith(">"))
                    {
                        LogFinding(stmp + " that are not closed");
                        tmp = true;
                    }
                    if (curAttribute.attribute)
                    {
                        LogFinding(stmp + " where tagged value attribute = yes, this is not allowed");
                        tmp = true;
                    }
                    if (curAttribute.targetClass != null && curAttribute.targetClass != "")
                    {
                        LogFinding(stmp + " where tagged value targetClass is used, this is not allowed");
                        tmp = true;
                    }
                    D2Type dataType = null;
                    // When the key is missing, TryGetValue leaves dataType null and && stops
                    // before dataType.name is read. An undefined type is therefore not reported
                    // here; CheckAttributeValidDataType covers that. The datatype is recognised by
                    // its name, not by its key.
                    if (curAttribute.type != null && model.d2Types.TryGetValue(curAttribute.type, out dataType) && dataType.name == "MultilingualString")
                    {
                        LogFinding(stmp + " of datatype MultilingualString, this is not allowed");
                        tmp = true;
                    }
                }
            }
            return Result(tmp, "the model has no illegal facets on attributes.", "facets on attributes", "Facets violation");
        }

        /// <summary>
        /// Class names must be unique within a namespace, keyed as NamespaceName + ":" + name.
        /// Example: Road in namespaces Ns1 and Ns2 gives Ns1:Road and Ns2:Road, and both pass; a
        /// second Ns1:Road is reported. Unlike the OfType filtering used elsewhere, this foreach
        /// casts every value of d2Components to D2Class.
        /// </summary>
        public bool CheckClassNameScope(UmlModel model)
        {
            bool tmp = false;
            List<string> tmpList = new List<string>();

            foreach (D2Class curClass in model.d2Components.Values)
            {
                // The comparison is case-sensitive, so Road and ROAD in one namespace are both
                // accepted here.
                string scopedName = curClass.NamespaceName + ":" + curClass.name;
                if (tmpList.Contains(scopedName))
                {
                    LogFinding("the class name '" + curClass.name + "' appears several times within the namespace '" + curClass.NamespaceName + "'.");
                    tmp = true;
                }
                else
                {
                    tmpList.Add(scopedName);
                }
            }
            return Result(tmp, "the model has no class names that appear several times within a namespace.", "class names within a namespace", "Class name scope violation");
        }

        /// <summary>
        /// First records the scoped name of every class without testing it. Then each type is
        /// checked against those classes and against earlier types in the same namespace. Example:
        /// class Ns1:Speed and datatype Ns1:Speed report the datatype, and two datatypes Ns1:Unit
        /// report the second. Duplicate classes are left to CheckClassNameScope, since the first
        /// loop adds them without a test.
        /// </summary>
        public bool CheckTypeNameScope(UmlModel model)
        {
            bool tmp = false;
            List<string> tmpList = new List<string>();

            foreach (D2Class curClass in model.d2Components.Values)
            {
                tmpList.Add(curClass.NamespaceName + ":" + curClass.name);
            }
            foreach (D2Type curType in model.d2Types.Values)
            {
                string scopedName = curType.NamespaceName + ":" + curType.name;
                if (tmpList.Contains(scopedName))
                {
                    LogFinding("the type name '" + curType.name + "' appears several times as class or type name within the namespace '" + curType.NamespaceName + "'.");
                    tmp = true;
                }
                else
                {
                    tmpList.Add(scopedName);
                }
            }
            return Result(tmp, "the model has no type names that appear several times within a namespace.", "type names within a namespace", "Type name scope violation");
        }

        /// <summary>
        /// Enforces two uniqueness rules. The first covers names of packages that are D2Namespace
        /// or D2ExternalNamespace; the second covers schemaFileName values across model.namespaces.
        /// Other packages are skipped here, so an ordinary package can share a name with a
        /// namespace in this check. checkNamingConventions compares all package names.
        /// </summary>
        public bool CheckNamespaceNameScope(UmlModel model)
        {
            bool tmp = false;
            List<string> tmpList = new List<string>();

            foreach (D2Package curPackage in model.packages)
            {
                if (!(curPackage is D2Namespace) && !(curPackage is D2ExternalNamespace)) continue;

                if (tmpList.Contains(curPackage.name))
                {
                    LogFinding("the namespace name '" + curPackage.name + "' appears several times within the model.");
                    tmp = true;
                }
                else
                {
                    tmpList.Add(curPackage.name);
                }
            }
            // Reset because schema file names form a separate set from namespace names and must
            // not clash with them.
            tmpList = new List<string>();
            foreach (Namespace curNamespace in model.namespaces.Values)
            {
                // List.Contains accepts null, so two namespaces without a schemaFileName are also
                // reported as sharing one.
                if (tmpList.Contains(curNamespace.schemaFileName))
                {
                    LogFinding("the schema name '" + curNamespace.schemaFileName + "' is used by several namespaces.");
                    tmp = true;
                }
                else
                {
                    tmpList.Add(curNamespace.schemaFileName);
                }
            }
            return Result(tmp, "the model has no namespace or schema names that appear several times.", "namespace names", "Namespace name violation");
        }

        /// <summary>
        /// Each entry in model.namespaces needs a non-empty nsPrefix not used by an earlier
        /// namespace. A missing prefix is reported and not recorded, so several namespaces without
        /// one each get the "has no prefix" finding, not a duplicate finding. Example: prefixes d2,
        /// ext, d2 report the third namespace, identified in the log by its namespacedef.
        /// </summary>
        public bool CheckNamespacePrefix(UmlModel model)
        {
            bool tmp = false;
            List<string> tmpList = new List<string>();

            foreach (Namespace curNamespace in model.namespaces.Values)
            {
                if (curNamespace.nsPrefix == null || curNamespace.nsPrefix == "")
                {
                    LogFinding("Found that the namespace '" + curNamespace.namespacedef + "' has no prefix");
                    tmp = true;
                }
                else if (tmpList.Contains(curNamespace.nsPrefix))
                {
                    LogFinding("the prefix '" + curNamespace.nsPrefix + "' of the namespace '" + curNamespace.namespacedef + "' is used by another namespace.");
                    tmp = true;
                }
                else
                {
                    tmpList.Add(curNamespace.nsPrefix);
                }
            }
            return Result(tmp, "the model has a unique prefix on each namespace.", "namespace prefixes", "Namespace prefix violation");
        }

        /// <summary>
        /// Each D2ExternalNamespace package must set namespaceUri, schemaLocation and prefix. Each
        /// missing or empty value is its own finding, so one namespace can produce three. Packages
        /// of other kinds are filtered out by OfType.
        /// </summary>
        public bool CheckExternalNamespace(UmlModel model)
        {
            bool tmp = false;

            foreach (D2ExternalNamespace curNamespace in model.packages.OfType<D2ExternalNamespace>())
            {
                if (curNamespace.nameSpaceURI == null || curNamespace.nameSpaceURI == "")
                {
                    LogFinding("Found that tagged value namespaceUri on external namespace " + curNamespace.name + " is empty or missing");
                    tmp = true;
                }
                if (curNamespace.schemaLocation == null || curNamespace.schemaLocation == "")
                {
                    LogFinding("Found that tagged value schemaLocation on external namespace " + curNamespace.name + " is empty or missing");
                    tmp = true;
                }
                if (curNamespace.prefix == null || curNamespace.prefix == "")
                {
                    LogFinding("Found that tagged value prefix on external namespace " + curNamespace.name + " is empty or missing");
                    tmp = true;
                }
            }
            return Result(tmp, "the model has no external namespaces with missing tagged values.", "external namespace tagged values", "External namespace violation");
        }

        /// <summary>
        /// External classes and external types each need a non-empty schemaName and must sit in a
        /// package that is a D2ExternalNamespace. A null package fails the is test and is reported
        /// as not being in an external namespace. Both problems are logged separately for the same
        /// element.
        /// </summary>
        public bool CheckExternalComponents(UmlModel model)
        {
            bool tmp = false;

            foreach (D2ExternalComponent curComp in model.d2Components.Values.OfType<D2ExternalComponent>())
            {
                if (curComp.schemaName == null || curComp.schemaName == "")
                {
                    LogFinding("Found that tagged value schemaName on external class " + curComp.name + " is empty or missing");
                    tmp = true;
                }
                if (!(curComp.package is D2ExternalNamespace))
                {
                    LogFinding("Found that external class " + curComp.name + " is not in an external namespace");
                    tmp = true;
                }
            }
            foreach (D2ExternalType curType in model.d2Types.Values.OfType<D2ExternalType>())
            {
                if (curType.schemaName == null || curType.schemaName == "")
                {
                    LogFinding("Found that tagged value schemaName on external type " + curType.name + " is empty or missing");
                    tmp = true;
                }
                if (!(curType.package is D2ExternalNamespace))
                {
                    LogFinding("Found that external type " + curType.name + " is not in an external namespace");
                    tmp = true;
                }
            }
            return Result(tmp, "the model has no external classes or types with missing tagged values.", "external classes or types", "External class violation");
        }

        /// <summary>
        /// Runs its tests only when the model's extensionLevel is LevelC; otherwise tmp stays false
        /// and Result logs the pass message. At level C, the configured first parts of the
        /// namespace and the schema file name must be non-empty and must differ exactly from the
        /// DATEX II ones. config is read only inside this branch, so it can be unset for models
        /// below level C.
        /// </summary>
        public bool CheckLevelCNamespaceAndSchema(UmlModel model)
        {
            bool tmp = false;

            if (model.extensionLevel == ExtensionLevel.LevelC)
            {
                if (config.LevelCNamespaceFirstpart == null || config.LevelCNamespaceFirstpart == "" || config.LevelCNamespaceFirstpart == config.DATEXIINamespaceFirstPart)
                {
                    LogFinding("Found that the level C namespace '" + config.LevelCNamespaceFirstpart + "' of the configuration is empty or the DATEX II namespace");
                    tmp = true;
                }
                if (config.LevelCSchemaFileNameFirstpart == null || config.LevelCSchemaFileNameFirstpart == "" || config.LevelCSchemaFileNameFirstpart == config.DATEXIISchemaFileNameFirstPart)
                {
                    LogFinding("Found that the level C schema name '" + config.LevelCSchemaFileNameFirstpart + "' of the configuration is empty or the DATEX II schema name");
                    tmp = true;
                }
            }
            return Result(tmp, "the model has a valid level C namespace and schema name.", "the level C namespace and schema name", "Level C namespace violation");
        }

        /// <summary>
        /// The shared severity switch: Error when holdOnError is set, Warning otherwise. The checks
        /// before CheckFacetsOnAttribute write the same if/else inline.
        /// </summary>
        private void LogFinding(string message)
        {
            if (holdOnError)
            { m_log.write(message, logLevel.Error); }
            else
            { m_log.write(message, logLevel.Warning); }
        }

        /// <summary>
        /// Turns a check's found flag into its outcome. With no finding it logs the passed text at
        /// Info and returns true. With findings it shows one dialog built from the violation text
        /// and the caption, and returns false in both holdOnError modes. Example: violation
        /// "namespace prefixes" gives "A violation of namespace prefixes was discovered.", followed
        /// by the stop or continue line.
        /// </summary>
        private bool Result(bool found, string passed, string violation, string caption)
        {
            string message;
            if (found == false)
            {
                m_log.write(passed, logLevel.Info);
                return true;
            }
            if (holdOnError)
            {
                message = "A violation of " + violation + " was discovered.\n";
                message += "The check will continue but conversion will be stopped!\n";
                m_dialogService.ShowMessageBox(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                message = "A violation of " + violation + " was discovered. Conversion will continue!\n";
                m_dialogService.ShowMessageBox(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }
        #endregion
    }
}
