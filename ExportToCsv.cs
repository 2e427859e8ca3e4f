/*
 * Turns a UmlModel into six semicolon-separated CSV files written into one directory: packages,
 * classes, attributes, relations, enumerations and literals. Export is the entry point. It stores
 * the path and mode, creates the directory and puts a header row into each StringBuilder. It then
 * fills the builders in passes over one name-sorted class list and writes each builder to its own
 * file. Rows include only elements whose generate flag is set, and the wholeModel flag widens the
 * literal and package output to the entire model. Free text goes through Quote, and display names
 * are built by the public static CreateDesignation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace D2_Conversion
{
    public class ExportToCsv
    {
        UmlModel _model;
        /// <summary>
        /// Target directory of the latest Export call; InitSaveDirectory and every Write method
        /// read it, so Export must set it before they run.
        /// </summary>
        String _path;
        /// <summary>
        /// Joins every field and is one of the characters that makes Quote wrap a value; the header
        /// rows in SetHeaders spell out ';' literally, so a new delimiter has to be changed there
        /// too.
        /// </summary>
        private const string Delimiter = ";";
        private bool _exportWholeModel;
        List<D2Package> _addedPackages = new List<D2Package>();

        /// <summary>
        /// One builder per output file, each starting with its header row. Nothing clears them, so
        /// every Export call on the same instance appends to the text left by earlier calls.
        /// </summary>
        StringBuilder _packages = new StringBuilder();
        StringBuilder _classes = new StringBuilder();
        StringBuilder _attributes = new StringBuilder();
        StringBuilder _relations = new StringBuilder();
        StringBuilder _enumerations = new StringBuilder();
        StringBuilder _litterals = new StringBuilder();

        /// <summary>
        /// Returns true whenever it reaches the end; a failure to create the directory or write a
        /// file surfaces as a System.IO exception instead. The one sorted d2Classes list drives the
        /// class, attribute, relation and partial-model package passes, so rows in those files
        /// follow the comparer's order.
        /// </summary>
        public bool Export(UmlModel model, bool wholeModel, string path)
        {
            _model = model;
            _exportWholeModel = wholeModel;
            _path = path;

            // Header rows must go in before any data row, because each builder is written out as a
            // whole.
            InitSaveDirectory();
            SetHeaders();  

            //Generate CSVdata for each type of modelelement and store in stringbuilder
            List<D2Class> d2Classes = new List<D2Class>(model.d2Components.Values);
            // Copies the dictionary values so sorting leaves the model untouched; entries that are
            // not D2Component stay in the list and are skipped by each pass below.
            d2Classes.Sort(new D2ComponentNamePackageComparer());
            //Find D2Classes
            foreach (D2Class d2Class in d2Classes)
            {
                if (d2Class.generate)
                {
                    if (d2Class is D2Component)
                    {
                        D2Component d2Component = (D2Component)d2Class;
                        // Class row: package name, class name, designation, quoted definition,
                        // stereotype and Yes/No for abstract. A class named roadSection gets the
                        // designation Road section.
                        string d2ClassValues = d2Component.package.name + Delimiter + d2Component.name + Delimiter + CreateDesignation(d2Component.name, d2Component.name) + Delimiter + Quote(d2Component.definition) + Delimiter + d2Component.stereoType + Delimiter + AbstractToString(d2Component.isAbstract);
                        _classes.AppendLine(d2ClassValues);
                    }
                }
            }

            //Find D2Attributes inside the components
            foreach (D2Class d2Class in d2Classes)
            {
                if (d2Class.generate)
                {
                    if (d2Class is D2Component)
                    {

                        D2Component d2Component = (D2Component)d2Class;
                        // Sorted copy, so the component's own attribute list keeps its order.
                        List<D2Attribute> d2Attributes = new List<D2Attribute>(d2Component.attributes);
                        d2Attributes.Sort(new D2AttributeComparer());
                        foreach (D2Attribute d2Attribute in d2Attributes)
                        {
                            if (d2Attribute.generate)
                            {
                               
                                
                                // Type column: if the attribute's type key is found in
                                // model.d2Types, the type's name is written, otherwise the raw
                                // type value; a null type gives an empty field because string
                                // concatenation treats null as empty.
                                string attributeValues =
                                d2Component.name + Delimiter +
                                d2Attribute.name + Delimiter +
                                CreateDesignation(d2Attribute.name, d2Attribute.name) + Delimiter +
                                Quote(d2Attribute.definition) + Delimiter +
                                MultiplicityToString(d2Attribute.lowerBound, d2Attribute.upperBound, d2Attribute.upperBoundUnlimited) + Delimiter +
                                (d2Attribute.type != null && model.d2Types.ContainsKey(d2Attribute.type) ? model.d2Types[d2Attribute.type].name : d2Attribute.type) + Delimiter +
                                d2Attribute.origin + Delimiter +
                                d2Attribute.originalCode; 
                                
                               
                                _attributes.AppendLine(attributeValues);
                            }
                        }

                    }
                }
            }

            //Find D2Relation
            foreach (D2Class d2Class in d2Classes)
            {
                if (d2Class.generate)
                {
                    if (d2Class is D2Component)
                    {
                        D2Component d2Component = (D2Component)d2Class;
                        List<D2Relation> d2Relations = new List<D2Relation>(d2Component.relations);
                        try
                        {
                            // If the comparer throws, the exception is swallowed and the relations
                            // are written in whatever order the list was left in.
                            d2Relations.Sort(new D2RelationComparer());
                        }
                        catch (Exception)
                        {
                        }

                        foreach (D2Relation d2Relation in d2Relations)
                        {
                            if (d2Relation.generate)
                            {
                                // Target column resolves the relation's target key to a component
                                // name through model.d2Components and falls back to the key
                                // itself.
                                string relationValues =
                                d2Component.name + Delimiter +
                                d2Relation.role + Delimiter +
                                CreateDesignation(d2Relation.role, d2Relation.role) + Delimiter +
                                Quote(d2Relation.definition) + Delimiter +
                                MultiplicityToString(d2Relation.lowerBound, d2Relation.upperBound, d2Relation.upperBoundUnlimited) + Delimiter +
                                (model.d2Components.ContainsKey(d2Relation.target) ? model.d2Components[d2Relation.target].name : d2Relation.target);

                                _relations.AppendLine(relationValues);
                            }
                        }

                    }
                }
            }

            //Find Enumerations
            List<D2Enumeration> d2EnumerationsInAttribute = new List<D2Enumeration>();
            // Gathers, without duplicates, every enumeration used as the type of a generated
            // attribute of a generated component, plus the enumerations in its extendedChildren.
            // Only that one level of extendedChildren is added; their own children are not
            // followed.
            foreach (D2Class d2Class in d2Classes)
            {
                if (d2Class.generate)
                {
                    if (d2Class is D2Component)
                    {
                        D2Component d2Component = (D2Component)d2Class;
                        List<D2Attribute> d2Attributes = new List<D2Attribute>(d2Component.attributes);
                        foreach (D2Attribute d2Attribute in d2Attributes)
                        {
                            if (d2Attribute.generate)
                            {
                                if (d2Attribute.type != null && model.d2Types.ContainsKey(d2Attribute.type))
                                {
                                    D2Type type = model.d2Types[d2Attribute.type];
                                    if (type is D2Enumeration)
                                    {
                                        if (!d2EnumerationsInAttribute.Contains((D2Enumeration)type))
                                            d2EnumerationsInAttribute.Add((D2Enumeration)type);

                                        //Add enumerations that extends the parent that is attribute
                                        D2Enumeration parentEnum = (D2Enumeration)type;
                                        foreach (D2Enumeration extensionEnumeration in parentEnum.extendedChildren)
                                        {
                                            if (!d2EnumerationsInAttribute.Contains(extensionEnumeration))
                                                d2EnumerationsInAttribute.Add(extensionEnumeration);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            // Same list instance, not a copy; sorted by name, it feeds enumerations.csv whatever
            // the wholeModel flag.
            List<D2Enumeration> d2Enumerations = d2EnumerationsInAttribute;
            d2Enumerations.Sort(new D2EnumNameComparer());

            //Add enumerations to stringbuilder
            foreach (D2Enumeration d2Enumeration in d2Enumerations)
            {
                string d2EnumerationValues = d2Enumeration.name + Delimiter + Quote(d2Enumeration.definition);
                _enumerations.AppendLine(d2EnumerationValues);
            }

            // Enumerations whose literals go to literals.csv: with wholeModel every D2Enumeration
            // in model.d2Types, otherwise the attribute-based list above.
            List<D2Enumeration> d2Enumerations2 = new List<D2Enumeration>();
            if (wholeModel)
            {
                foreach (D2Type d2Type in model.d2Types.Values)
                {
                    if (d2Type is D2Enumeration)
                    {
                        d2Enumerations2.Add((D2Enumeration)d2Type);
                    }
                }
            }
            else
            {
                // Shares the instance, so the sort below reorders a list that is already sorted.
                d2Enumerations2 = d2Enumerations;
            }


            d2Enumerations2.Sort(new D2EnumNameComparer());
            //Find enumerationliterals
            foreach (D2Enumeration d2Enumeration in d2Enumerations2)
            {
                //Only literals that is used in the extension is to be exported
                List<D2Litteral> d2Litteral = d2Enumeration.d2Litteral;
                // Sorts the enumeration's own literal list in place, so the model keeps this name
                // order after Export returns.
                d2Litteral.Sort(new D2LitteralNameComparer());

                foreach (D2Litteral d2Litteral1 in d2Litteral)
                {
                    if (d2Litteral1.generate)
                    {
                        // Literal row: enumeration name, literal name, designation, quoted
                        // definition, origin and original code.
                        string d2EnumerationLiterals = d2Enumeration.name + Delimiter +
                                                       d2Litteral1.name + Delimiter +
                                                       CreateDesignation(d2Litteral1.name, d2Litteral1.name) + Delimiter +
                                                       Quote(d2Litteral1.definition) + Delimiter +
                                                       d2Litteral1.origin + Delimiter +
                                                       d2Litteral1.originalCode;
                        _litterals.AppendLine(d2EnumerationLiterals);
                    }
                }

                
            }

            //Find packages
            List<D2Package> d2Packages;
            // With wholeModel, a copy of every model package; otherwise each distinct package of a
            // generated class, including classes that are not D2Component.
            if (wholeModel)
            {
                d2Packages = new List<D2Package>(model.packages);
            }
            else
            {
                d2Packages = new List<D2Package>();
                foreach (D2Class d2Class in d2Classes)
                {
                    if (d2Class.generate)
                    {
                        if (!d2Packages.Contains(d2Class.package))
                        {
                            d2Packages.Add(d2Class.package);
                        }
                    }
                }
            }
            d2Packages.Sort(new D2PackageNameComparer());
            foreach (D2Package d2Package in d2Packages)
            {
                string d2PackageValues = d2Package.name + Delimiter + Quote(d2Package.definition);
                _packages.AppendLine(d2PackageValues);
            }

            //Write CSVdata stringbuilders to file
            WritePackages();
            WriteClasses();
            WriteAttributes();
            WriteRelations();
            WriteEnumerations();
            WriteLitterals();


            return true;
        }


        /// <summary>
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void InitSaveDirectory()
        {
            //Make sure directory exists
            if (!Directory.Exists(_path))
                Directory.CreateDirectory(_path);
        }

        /// <summary>
        /// Header columns follow the order in which Export concatenates each row; changing one side
        /// means changing the other.
        /// </summary>
        private void SetHeaders()
        {
            _packages.AppendLine("Package name;Definition");
            _classes.AppendLine("Package name;Class name;Designation;Definition;Stereotype;Abstract");
            _attributes.AppendLine("Class name;Attribute name;Designation;Definition;Multiplicity;Type;Origin;Original code");
            _relations.AppendLine("Class name;Association end;Designation;Definition;Multiplicity;Target");
            _enumerations.AppendLine("Enumeration name;Definition");
            _litterals.AppendLine("Enumeration name;Enumeration literal;Designation;Definition;Origin;Original code");
        }

        /// <summary>
        /// Length counts the header row too, so a file holding only its header is still written.
        /// WriteLine adds one more line break after the builder's final AppendLine, leaving an
        /// empty last line.
        /// </summary>
        private void WritePackages()
        {
            if (_packages.Length != 0)
            {
                string path = Path.Combine(_path, "packages.csv");
                using (StreamWriter outfile = new StreamWriter(path))
                {
                    outfile.WriteLine(_packages);
                }
            }
        }

        private void WriteClasses()
        {
            if (_classes.Length != 0)
            {
                string path = Path.Combine(_path, "classes.csv");
                using (StreamWriter outfile = new StreamWriter(path))
                {
                    outfile.WriteLine(_classes);
                }
            }
        }

        private void WriteAttributes()
        {
            if (_attributes.Length != 0)
            {
                string path = Path.Combine(_path, "attributes.csv");
                using (StreamWriter outfile = new StreamWriter(path))
                {
                    outfile.WriteLine(_attributes);
                }
            }
        }

        private void WriteRelations()
        {
            if (_relations.Length != 0)
            {
                string path = Path.Combine(_path, "relations.csv");
                using (StreamWriter outfile = new StreamWriter(path))
                {
                    outfile.WriteLine(_relations);
                }
            }
        }

        private void WriteEnumerations()
        {
            if (_enumerations.Length != 0)
            {
                string path = Path.Combine(_path, "enumerations.csv");
                using (StreamWriter outfile = new StreamWriter(path))
                {
                    outfile.WriteLine(_enumerations);
                }
            }
        }

        private void WriteLitterals()
        {
            if (_litterals.Length != 0)
            {
                string path = Path.Combine(_path, "literals.csv");
                using (StreamWriter outfile = new StreamWriter(path))
                {
                    outfile.WriteLine(_litterals);
                }
            }
        }

        /// <summary>
        /// Yes/No text for the Abstract column of classes.csv.
        /// </summary>
        private string AbstractToString(bool value)
        {
            if (value)
                return "Yes";
                    else 
                return "No";
        }

        //a text with the delimiter, a quote or a line break is quoted, its quotes doubled
        private string Quote(string value)
        {
            // Null stays null and ends up as an empty field. Examples: a;b becomes "a;b", and say
            // "hi" becomes "say ""hi""".
            if (value == null || value.IndexOfAny((Delimiter + "\"\r\n").ToCharArray()) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Lower and upper bound joined by two dots, with * for an unlimited upper bound: 0, 1,
        /// false gives 0..1, and 1 with true gives 1..*.
        /// </summary>
        private string MultiplicityToString(int lowerBound, int upperBound, bool upperBoundUnlimited)
        {
            if (upperBoundUnlimited)
                return lowerBound + "..*";
            else
                return lowerBound + ".." + upperBound;
        }

        /// <summary>
        /// Splits a camel-case name into words. The first character is upper-cased, and each later
        /// capital becomes a space plus its lower-case form. A fixed list of substring replacements
        /// then restores known abbreviations. Example: alertCLocation gives Alert c location, which
        /// the replacements turn into ALERT-C location.
        /// </summary>
        public static string CreateDesignation(string input, string source)
        {
            //If name null quit
            if (String.IsNullOrEmpty(input))
            {
                // Null or empty input gives an empty designation, never null.
                return "";
            }

            StringBuilder newText = new StringBuilder();

            for (int i = 0; i < input.Length; i++)
            {
                char character = input[i];

                // Reset for every character, so consecutive capitals are each split: TPEGLocation
                // becomes T p e g location, which the replacements below join back into TPEG
                // location.
                bool isUpper = false;
                //If char is to be followed by space
                //If character uppercase and not first letter
                if (i > 0)
                {
                    if (char.IsUpper(character) && !isUpper)
                    {
                        newText.Append(' ');
                        character = Char.ToLower(character);
                        isUpper = true;
                    }
                    else
                    {
                        isUpper = false;
                    }
                }
                //If first letter - upper
                else
                {
                    character = Char.ToUpper(character);
                }
                newText.Append(character);
            }
            //Create first alert-c character and tpeg
            newText.Replace("Alert c ", "ALERT-C ");
            newText.Replace("T p e g ", "TPEG ");
            newText.Replace("Tpeg ", "TPEG ");

            newText.Replace("alert c ", "ALERT-C ");

            //Create abbreviations
            newText.Replace("Vms ", "VMS ");
            newText.Replace("vms ", "VMS ");
            newText.Replace(" vms", " VMS");
            newText.Replace("Url ", "URL ");
            newText.Replace("url ", "URL ");
            newText.Replace("Undg ", "UNDG ");

            newText.Replace("De icing ", "De-icing ");
            newText.Replace("Jackknifed ", "Jack-knifed ");
            newText.Replace(" vip", " VIP");
            newText.Replace(" uturns", " U-turns");
            newText.Replace("Lpg", "LPG");
            newText.Replace("Rss", "RSS");
            newText.Replace("Iata ", "IATA ");
            newText.Replace(" icao", " ICAO");
            newText.Replace("Imo ", "IMO ");
            newText.Replace(" imdg", " IMDG");
            newText.Replace(" t v ", " TV ");
            newText.Replace(" pdf", " PDF");
            newText.Replace("Html", "HTML");
            newText.Replace(" ilc ", " ILC ");

            string text = newText.ToString();
            // Compared against the whole text, so ADR is restored only when the loop produced
            // exactly Adr, e.g. from adr or Adr.
            if (text == "Adr")
                newText.Replace("Adr", "ADR");
            return newText.ToString();
        }


    }
}
