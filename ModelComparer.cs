/*
 * Checks a current UmlModel against a base Selection read from XML and reports each difference as
 * a warning through log. DeSerialize builds the Selection from a file, and
 * CompareModelWithBaseSelection matches packages, classes, attributes, relations, enumerations and
 * data types by ID, and literals by name. It returns false once any counted warning is written.
 * Missing elements of namespaces that are gone from the current model as a whole are not reported.
 * Classes found only in the current model pass when IsExtension reaches a component marked as an
 * extension. The log field must be set before either public method is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace D2_Conversion
{
    public class ModelComparer
    {
        /// <summary>
        /// Receives every warning and DeSerialize's read failure; both public methods call it
        /// without a null check.
        /// </summary>
        public Logging log;
        /// <summary>
        /// Comparisons made on the current model with previous semantic model made in base extension. Conditional restrictions are not implemented
        /// </summary>
        /// <param name="currentmodel"></param>
        /// <returns></returns>
        public bool CompareModelWithBaseSelection(UmlModel currentmodel, Selection baseSelection)
        {
            // Starts true and is only ever set to false, so one counted difference makes the whole
            // result false while every later difference is still logged.
            bool returnvalue = true;

            // Namespace names of the current model, taken from each package's Namespace.package;
            // packages whose Namespace.package is null contribute nothing.
            List<string> currentPackageNames = new List<string>();
            foreach (D2Package package in currentmodel.packages)
            {
                if (package.Namespace.package != null)
                {
                    string name = package.Namespace.package.name;
                    if (!currentPackageNames.Contains(name))
                    {
                        currentPackageNames.Add(name);
                    }
                }
            }

            // Namespace names of the base selection: the names of its packages that are
            // D2Namespace.
            List<string> baseSelectionPackageNames = new List<string>();
            foreach (D2Package package in baseSelection.packages)
            {
                if (package is D2Namespace)
                {
                    if (!baseSelectionPackageNames.Contains(package.name))
                    {
                        baseSelectionPackageNames.Add(package.name);
                    }
                }
            }

            // Names kept out of missingnamespaces, so their elements are still reported as missing
            // when absent.
            List<string> toplevelpackages = new List<string> { "D2Payload", "Common", "LocationReferencing", "PayloadPublication" };

            // Base namespaces with no counterpart in the current model. A base package, class or
            // type whose NamespaceName is listed here gives no warning when absent. If it is found
            // by ID, it is still compared. Example: a base namespace X missing from the current
            // model lands here, so an absent base class in X is not reported.
            List<string> missingnamespaces = new List<string>();
            foreach (string packagename in baseSelectionPackageNames)
            {
                if (!currentPackageNames.Contains(packagename))
                {
                    if (!toplevelpackages.Contains(packagename))
                    {
                        missingnamespaces.Add(packagename);
                    }
                }
            }


            // The catch below only rethrows, so any exception, for example from a failed cast,
            // reaches the caller and no result is returned.
            try
            {
                foreach (D2Package package in baseSelection.packages)
                {
                    // Packages are matched by ID, so a renamed package is reported as a name
                    // change, not as missing.
                    D2Package currentpackage = currentmodel.packages.Find(p => p.ID == package.ID);

                    if (currentpackage == null)
                    {
                        if (!missingnamespaces.Contains(package.NamespaceName))
                        {
                            log.write("Level A compliance check: Package " + package.name + " is missing in current model", logLevel.Warning);
                            returnvalue = false;
                        }
                    }
                    else
                    {
                        // Names are compared with the string != operator, which is ordinal and
                        // case-sensitive, so a change in case alone is reported.
                        if (currentpackage.name != package.name)
                        {
                            log.write("Level A compliance check: Package " + package.name + " has different name( " + currentpackage.name + ") in current model", logLevel.Warning);
                            returnvalue = false;
                        }
                        if (currentpackage.definition != package.definition)
                        {
                            log.write("Level A compliance check: Definition on Package " + package.name + " has changed in current model", logLevel.Warning);
                            returnvalue = false;
                        }
                    }
                }


                // Each base class is looked up in the current model by its ID key.
                foreach (D2Class d2Class in baseSelection.d2Components)
                {

                    D2Class currentD2Class = null;
                    if (currentmodel.d2Components.ContainsKey(d2Class.ID))
                    {
                        currentD2Class = currentmodel.d2Components[d2Class.ID];
                    }

                    // A missing class is reported unless its NamespaceName is in
                    // missingnamespaces.
                    if (currentD2Class == null)
                    {
                        if (!missingnamespaces.Contains(d2Class.NamespaceName))
                        {
                            log.write("Level A compliance check: Class " + d2Class.name + " is missing in current model", logLevel.Warning);
                            returnvalue = false;
                        }
                    }
                    else
                    {
                        if (currentD2Class.name != d2Class.name)
                        {
                            log.write("Level A compliance check: Class " + d2Class.name + " has different name( " + currentD2Class.name + ") in current model", logLevel.Warning);
                            returnvalue = false;
                        }
                        // Classes of other kinds get only the name check. The base entry is cast
                        // to D2Component as well, so a base class of another kind with the same ID
                        // throws InvalidCastException.
                        if (currentD2Class is D2Component || currentD2Class is D2ModelRoot)
                        {
                            D2Component currentD2Component = (D2Component)currentD2Class;
                            D2Component d2Component = (D2Component)d2Class;

                            if (currentD2Component.definition != d2Component.definition)
                            {
                                log.write("Level A compliance check: Definition on Class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentD2Component.isAbstract != d2Component.isAbstract)
                            {
                                log.write("Level A compliance check: isAbstract on Class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentD2Component.SuperD2Component != d2Component.SuperD2Component)
                            {
                                log.write("Level A compliance check: Generalization on Class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentD2Component.stereoType != d2Component.stereoType)
                            {
                                log.write("Level A compliance check: Stereotype on Class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }

                            //NB Not sure this is the best way to approach since modelroot can only be the root mref. A warning should be given if there already is a modelroot in the model? Then the attribute comparison isnt relevant
                            if (currentD2Class is D2ModelRoot)
                            {
                                // Only reached when the current class is a root; a base root whose
                                // current class is not a root gets no root-specific warning here,
                                // while a current root whose base is not a root is reported in the
                                // else branch.
                                D2ModelRoot currentModelRoot = (D2ModelRoot)currentD2Class;
                                if (d2Component is D2ModelRoot)
                                {
                                    D2ModelRoot modelRoot = (D2ModelRoot)d2Component;



                                    // Root-specific properties are compared only when both sides
                                    // are roots.
                                    if (currentModelRoot.modelBaseVersion != modelRoot.modelBaseVersion)
                                    {
                                        log.write("Level A compliance check: modelBaseVersion on Class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentModelRoot.rootElement != modelRoot.rootElement)
                                    {
                                        log.write("Level A compliance check: rootElement on Class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                }
                                else
                                {
                                    log.write("Level A compliance check: ModelRoot on " + d2Component.name + " has changed in current model", logLevel.Warning);
                                    returnvalue = false;
                                }

                            }

                            // Attributes are matched by ID in both directions: this loop reports
                            // base attributes that are missing or changed, the next one reports
                            // attributes added in the current model. lowerBound, upperBound and
                            // upperBoundUnlimited are checked separately, so one change in
                            // multiplicity can produce more than one warning.
                            foreach (D2Attribute attribute in d2Component.attributes)
                            {
                                D2Attribute currentAttribute = currentD2Component.attributes.Find(attr => attr.ID == attribute.ID);

                                if (currentAttribute == null)
                                {
                                    log.write("Level A compliance check: Attribute " + attribute.name + " on class " + d2Component.name + " is missing in current model", logLevel.Warning);
                                    returnvalue = false;
                                }
                                else
                                {
                                    if (currentAttribute.name != attribute.name)
                                    {
                                        log.write("Level A compliance check: Attribute " + attribute.name + " on class " + d2Component.name + " has different name( " + currentAttribute.name + ") in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.definition != attribute.definition)
                                    {
                                        log.write("Level A compliance check: Definition on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.lowerBound != attribute.lowerBound)
                                    {
                                        log.write("Level A compliance check: Lower boundary on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.upperBound != attribute.upperBound)
                                    {
                                        log.write("Level A compliance check: Upper boundary on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.upperBoundUnlimited != attribute.upperBoundUnlimited)
                                    {
                                        log.write("Level A compliance check: Upper boundary on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    // Order counts as a difference too, so moving an attribute
                                    // within its class is reported even if nothing else changed.
                                    if (currentAttribute.order != attribute.order)
                                    {
                                        log.write("Level A compliance check: Order on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.attribute != attribute.attribute)
                                    {
                                        log.write("Level A compliance check: Attribute tagged value on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.schemaName != attribute.schemaName)
                                    {
                                        log.write("Level A compliance check: schemaName tagged value on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.targetClass != attribute.targetClass)
                                    {
                                        log.write("Level A compliance check: targetClass tagged value on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentAttribute.type != attribute.type)
                                    {
                                        log.write("Level A compliance check: type tagged value on Attribute " + attribute.name + " on class " + d2Component.name + " has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                }
                            }

                            // Reverse pass: any current attribute without a base attribute of the
                            // same ID counts as added.
                            foreach (D2Attribute currentAttribute in currentD2Component.attributes)
                            {
                                D2Attribute attribute = d2Component.attributes.Find(attr => attr.ID == currentAttribute.ID);
                                if (attribute == null)
                                {
                                    log.write("Level A compliance check: Attribute " + currentAttribute.name + " on class " + currentD2Class.name + " has been added to current model", logLevel.Warning);
                                    returnvalue = false;
                                }
                            }

                            // Relations are matched by ID; the target is looked up in the base
                            // selection only to name it in messages.
                            foreach (D2Relation relation in d2Component.relations)
                            {
                                D2Relation currentRelation = currentD2Component.relations.Find(rel => rel.ID == relation.ID);
                                D2Class target = baseSelection.d2Components.Find(comp => comp.ID == relation.target);
                                // A target missing from the base selection is logged but leaves
                                // the result unchanged, and that relation is not compared further.
                                if (target == null)
                                {
                                    log.write("Level A compliance check: Relation on class " + d2Component.name + " is missing. Problem is in the base model", logLevel.Warning);
                                }
                                else
                                {
                                    if (currentRelation == null)
                                    {
                                        log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is missing in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    else
                                    {
                                        if (currentRelation.target != relation.target)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is missing or has different target in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                        if (currentRelation.order != relation.order)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is wrong Order in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                        if (currentRelation.lowerBound != relation.lowerBound)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is wrong Lower boundary in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                        if (currentRelation.upperBound != relation.upperBound)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is wrong Upper boundary in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                        if (currentRelation.upperBoundUnlimited != relation.upperBoundUnlimited)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is wrong Upper boundary in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                        if (currentRelation.role != relation.role)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is wrong Role in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                        if (currentRelation.qualifier != relation.qualifier)
                                        {
                                            log.write("Level A compliance check: Relation between class " + d2Component.name + " and " + target.name + "  is wrong Qualifier in current model", logLevel.Warning);
                                            returnvalue = false;
                                        }
                                    }
                                }
                            }

                            // Reverse pass: any current relation without a base relation of the
                            // same ID counts as added.
                            foreach (D2Relation currentRelation in currentD2Component.relations)
                            {
                                D2Relation relation = d2Component.relations.Find(rel => rel.ID == currentRelation.ID);
                                if (relation == null)
                                {
                                    // Uses the indexer directly, unlike the ContainsKey check used
                                    // for classes above; a failing lookup propagates to the caller
                                    // through the catch.
                                    D2Class target = currentmodel.d2Components[currentRelation.target];
                                    log.write("Level A compliance check: Relation has been added between class " + currentD2Class.name + " and " + target.name + " in current model", logLevel.Warning);
                                    returnvalue = false;
                                }
                            }
                        }
                    }
                }

                // Classes found only in the current model. One from which IsExtension reaches no
                // extension is reported, and a new D2ModelRoot is reported regardless, so one
                // class can produce two warnings.
                foreach (D2Class currentComponent in currentmodel.d2Components.Values)
                {
                    D2Class component = baseSelection.d2Components.Find(comp => comp.ID == currentComponent.ID);
                    if (component == null)
                    {
                        // A null parent starts the search with no class to skip.
                        if (!IsExtension(currentComponent, null, currentmodel))
                        {

                            log.write("Level A compliance check: A Class " + currentComponent.name + " that does not belong to an extension has been added to current model", logLevel.Warning);
                            returnvalue = false;
                        }

                        if (currentComponent is D2ModelRoot)
                        {
                            log.write("Level A compliance check: A Class " + currentComponent.name + " that is D2ModelRoot has been added, which is not allowed.", logLevel.Warning);
                            returnvalue = false;
                        }
                    }
                }

                //Check d2Types
                foreach (D2Type d2Type in baseSelection.d2Types)
                {
                    // Only enumerations and data types are checked, and only from base to current;
                    // types present only in the current model produce no warning.
                    if (d2Type is D2Enumeration)
                    {
                        var d2Enumeration = (D2Enumeration)d2Type;
                        D2Enumeration currentd2Enumeration = null;
                        D2Type dt = null;
                        // TryGetValue keeps a missing ID from throwing, but the cast throws
                        // InvalidCastException if the ID belongs to a type of another kind.
                        if (currentmodel.d2Types.TryGetValue(d2Enumeration.id, out dt))
                        {
                            currentd2Enumeration = (D2Enumeration)dt;
                        }

                        // A missing enumeration is reported unless its whole namespace is gone
                        // from the current model.
                        if (currentd2Enumeration == null)
                        {
                            if (!missingnamespaces.Contains(d2Type.NamespaceName))
                            {
                                log.write("Level A compliance check: Enumeration " + d2Enumeration.name + " is missing in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                        }
                        else
                        {
                            if (currentd2Enumeration.name != d2Enumeration.name)
                            {
                                log.write("Level A compliance check: Enumeration " + d2Enumeration.name + " has different name( " + currentd2Enumeration.name + ") in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentd2Enumeration.definition != d2Enumeration.definition)
                            {
                                log.write("Level A compliance check: Definition on Enumeration " + d2Enumeration.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            foreach (D2Litteral litteral in d2Enumeration.d2Litteral)
                            {
                                // Literals are matched by name, not ID, so a renamed literal is
                                // reported as missing; literals present only in the current model
                                // are not reported.
                                D2Litteral currentLitteral = currentd2Enumeration.d2Litteral.Find(lit => lit.name == litteral.name);

                                if (currentLitteral == null)
                                {
                                    log.write("Level A compliance check: Literal " + litteral.name + " on Enumeration " + d2Enumeration.name + "  is missing in current model", logLevel.Warning);
                                    returnvalue = false;

                                }
                                else
                                {
                                    if (currentLitteral.definition != litteral.definition)
                                    {
                                        log.write("Level A compliance check: Definition on Literal " + litteral.name + " on Enumeration " + d2Enumeration.name + "  has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                    if (currentLitteral.order != litteral.order)
                                    {
                                        log.write("Level A compliance check: Order on Literal " + litteral.name + " on Enumeration " + d2Enumeration.name + "  has changed in current model", logLevel.Warning);
                                        returnvalue = false;
                                    }
                                }
                            }
                        }

                    }
                    if (d2Type is D2DataType)
                    {
                        var d2DataType = (D2DataType)d2Type;
                        D2DataType currentd2Datatype = null;
                        D2Type dt = null;
                        // Same lookup as for enumerations; the cast throws if the ID belongs to a
                        // type that is not a D2DataType.
                        if (currentmodel.d2Types.TryGetValue(d2DataType.id, out dt))
                        {
                            currentd2Datatype = (D2DataType)dt;
                        }
                        if (currentd2Datatype == null)
                        {
                            if (!missingnamespaces.Contains(d2Type.NamespaceName))
                            {
                                log.write("Level A compliance check: DataType " + d2DataType.name + " is missing in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                        }
                        else
                        {
                            if (currentd2Datatype.name != d2DataType.name)
                            {
                                log.write("Level A compliance check: DataType " + d2DataType.name + " has different name( " + currentd2Datatype.name + ") in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentd2Datatype.definition != d2DataType.definition)
                            {
                                log.write("Level A compliance check: Definition on DataType " + d2DataType.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentd2Datatype.facets != d2DataType.facets)
                            {
                                log.write("Level A compliance check: Facets on DataType " + d2DataType.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentd2Datatype.schemaType != d2DataType.schemaType)
                            {
                                log.write("Level A compliance check: schemaType on DataType " + d2DataType.name + "has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentd2Datatype.schemaTypeInclude != d2DataType.schemaTypeInclude)
                            {
                                log.write("Level A compliance check: schemaTypeInclude on DataType " + d2DataType.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                            if (currentd2Datatype.contentType != d2DataType.contentType)
                            {
                                log.write("Level A compliance check: contentType on DataType " + d2DataType.name + " has changed in current model", logLevel.Warning);
                                returnvalue = false;
                            }
                        }
                    }
                }

            }
            catch
            {
                throw;
            }

            return returnvalue;
        }

        /// <summary>
        /// Returns the Selection read from sFilename, or null after logging if anything fails, such
        /// as a missing file, malformed XML or content that does not map to Selection; callers must
        /// handle null.
        /// </summary>
        public Selection DeSerialize(string sFilename)
        {
            try
            {

                // The file is first parsed into an XmlDocument with no resolver, so external
                // references in it are not fetched and malformed XML fails here, before the
                // serializer opens the file a second time.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sFilename);

                XmlSerializer deserializer = new XmlSerializer(typeof(Selection));

                Selection myObject;
                // FileMode.Open requires the file to exist; the using block closes the stream even
                // if deserialization throws.
                using (FileStream myFileStream = new FileStream(sFilename, FileMode.Open))
                {
                    myObject = (Selection)deserializer.Deserialize(myFileStream);
                }

                return myObject;
            }
            catch (Exception exc)
            {
                // Logged at Info level, and only the exception's message is kept; the exception
                // itself goes no further.
                log.write("the selection file " + sFilename + " could not be read. " + exc.Message, logLevel.Info);
                return null;
            }
        }

        /// <summary>
        /// Depth-first search over relation references and generalizations that is true as soon as
        /// a reachable class is a D2Component with isExtension set. Example: class A has a relation
        /// reference to B, and B is an extension. IsExtension(A) adds A to visited, follows the
        /// reference to B, adds B and returns true.
        /// </summary>
        private bool IsExtension(D2Class d2Class, D2Class parent, UmlModel model, HashSet<D2Class> visited = null)
        {
            //each class is looked at once, so that cycles of relations end
            if (visited == null) visited = new HashSet<D2Class>();
            // The set is shared across branches, so a class reached again by a second path ends
            // that branch with false.
            if (!visited.Add(d2Class)) return false;

            if (d2Class is D2Component)
            {
                D2Component component = (D2Component)d2Class;
                if (component.isExtension)
                    return true;
            }

            //checks if any related object belongs to an extension
            if (d2Class.relationReferences != null)
            {
                foreach (var d2Relation in d2Class.relationReferences)
                {
                    var relatedD2Class = d2Relation.Component;
                    // The class the call came from is skipped; it is already in visited, so this
                    // only saves a call.
                    if (relatedD2Class == parent)
                        continue;

                    if (IsExtension(relatedD2Class, d2Class, model, visited)) //checks the related object for other relations that is an extension
                    {
                        return true;
                    }
                }
            }

            //Checks if generalization is involved in an extension
            if (d2Class.SuperD2ComponentObject != null && d2Class.SuperD2ComponentObject != parent)
            {
                if (IsExtension(d2Class.SuperD2ComponentObject, d2Class, model, visited))
                    return true;
            }

            return false;
        }
    }
}
